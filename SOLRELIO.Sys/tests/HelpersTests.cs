/*
 * Tests for string, decimal and int extension helpers: conversions with fallbacks, text cleanup,
 * wildcard matching and rounding rules. The cases pin down behaviour on null, empty and
 * out-of-range input.
 */
using System.Globalization;

namespace SOLRELIO.Sys.Tests;

public class HelpersTests
{
    [Fact]
    public void StringEx_ConvertsAndCleansText()
    {
        Assert.Null("".NullIf());
        Assert.Equal("x", "".GetValueOrDefault("x"));
        Assert.Equal("y", ((string?)null).GetValueOrText("y"));
        Assert.Equal(string.Empty, ((string?)null).GetValueOrEmpty());
        Assert.Equal(string.Empty, ((string?)null).ToUpperOrEmpty());
        // An empty string counts as true, while null and "0" count as false.
        Assert.True("".ToBool());
        Assert.False("0".ToBool());
        Assert.False(((string?)null).ToBool());
        Assert.Equal(1234.5m, "1,234.5".ToDecimal());
        Assert.Null("abc".ToDecimal());
        Assert.Equal("a_b_c.pdf", "a/b:c".ToFileName("pdf"));
        Assert.Equal("a-b.pdf", "a*b".ToFileName(".pdf", '-'));
        // Initials of the first two words when there are several, else the first two letters,
        // upper-cased either way.
        Assert.Equal("JD", " jean  dupont ".TwoLettersCode());
        Assert.Equal("PA", "paris".TwoLettersCode());
        Assert.Equal("AB", "ab".TwoLettersCode());
        // The pattern is anchored at the start with * as a wildcard; a blank pattern matches
        // anything.
        Assert.True("abc".Like("ab*"));
        Assert.False("xabc".Like("ab*"));
        Assert.True("abc".Like(" "));
        Assert.Equal("abc", "abcdef".Truncate(3));
        Assert.Equal("ab", "ab".Truncate(3));
        Assert.Equal("eac", StringEx.RemoveDiacritics("éàç"));
        Assert.Equal("a_b_c", "a#b-c".ReplaceSymbols('_'));
        Assert.True("été".StartsWithVowel());
        Assert.False("hiver".StartsWithVowel());
    }

    [Fact]
    public void DecimalEx_RoundsAndParses()
    {
        // StdRound sends halves away from zero on both signs, and negative decimals round to tens
        // or hundreds: 1250 at −2 gives 1300.
        Assert.Equal(2.35m, 2.345m.StdRound(2));
        Assert.Equal(-2.35m, (-2.345m).StdRound(2));
        Assert.Equal(1300m, 1250m.StdRound(-2));
        Assert.Equal(5m, ((decimal?)null).StdRound(2, 5m));
        // RoundSup rounds toward positive infinity, so −1.239 goes to −1.23 and 1201 at −2 goes to
        // 1300.
        Assert.Equal(1.24m, DecimalEx.RoundSup(1.231m, 2));
        Assert.Equal(-1.23m, DecimalEx.RoundSup(-1.239m, 2));
        Assert.Equal(1300m, DecimalEx.RoundSup(1201m, -2));
        Assert.Null(DecimalEx.RoundSup(null, 2));
        Assert.Equal(7m, DecimalEx.RoundSupOrDefault(null, 2, 7m));
        Assert.Equal(0.01m, DecimalEx.AtomicValue(2));
        // Empty input gives null, but unreadable text gives the default.
        Assert.Null(DecimalEx.ParseOrDefault("", 5m));
        Assert.Equal(5m, DecimalEx.ParseOrDefault("x", 5m));
        Assert.Equal(1.5m, DecimalEx.ParseOrDefault("1.5", NumberStyles.Number, CultureInfo.InvariantCulture));
        Assert.Equal(1m, ((decimal?)null).NullOrZeroAsOne());
        Assert.Equal(3m, 0m.ZeroAs(3m));
        Assert.Null(((decimal?)2m).NullIf(2m));
    }

    [Fact]
    public void IntEx_ParsesWithDefaults()
    {
        Assert.Equal(12, IntEx.ParseOrDefault("12"));
        Assert.Equal(3, IntEx.ParseOrDefault("x", 3));
        Assert.Null(IntEx.ParseOrDefault("", 3));
        // Eleven nines exceed int.MaxValue, so the default 4 comes back instead of an overflow.
        Assert.Equal(4, IntEx.ParseOrDefault("99999999999", NumberStyles.Integer, CultureInfo.InvariantCulture, 4));
        Assert.Equal(1, ((int?)null).NullOrZeroAsOne());
        Assert.Equal(9, 9.NullOrZeroAs(1));
        Assert.Equal(5, 0.ZeroAs(5));
        Assert.Null(((int?)7).NullIf(7));
        Assert.Equal(8, 8.NullIf(7));
    }
}
