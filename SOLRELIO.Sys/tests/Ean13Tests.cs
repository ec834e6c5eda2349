/*
 * Tests for the Ean13 value type: building it from 12 or 13 digits or from a country and data
 * pair, parsing without exceptions, stepping to the next code, font glyphs and comparison
 * operators.
 */
using SOLRELIO.Sys.Special;

namespace SOLRELIO.Sys.Tests;

public class Ean13Tests
{
    [Fact]
    public void Constructor_ComputesOrChecksTheCheckDigit()
    {
        // Twelve digits get a computed check digit: 4,0,3,1,3,9 in odd places sum to 20, and
        // 0,6,8,3,3,3 in even places sum to 23, times 3 is 69, so the total is 89 and the check
        // digit is 10 − 9 = 1.
        var ean = new Ean13("400638133393");
        Assert.Equal("40", ean.Country);
        Assert.Equal("0638133393", ean.Data);
        Assert.Equal("1", ean.CheckDigit);
        Assert.Equal("4006381333931", ean.ToString());
        Assert.Equal(ean, new Ean13("4006381333931"));
        Assert.Equal(ean, new Ean13("40", "0638133393"));
        Assert.Equal("0", new Ean13("000000000000").CheckDigit);
        // A thirteenth digit that disagrees with the computed one is rejected, as are country or
        // data parts of the wrong length.
        Assert.Throws<ArgumentException>(() => new Ean13("4006381333932"));
        Assert.Throws<ArgumentException>(() => new Ean13("4", "0638133393"));
        Assert.Throws<ArgumentException>(() => new Ean13("40", "063813339"));
    }

    [Fact]
    public void TryParse_GivesEmptyOnInvalidText()
    {
        Assert.True(Ean13.TryParse("4006381333931", out var ean));
        Assert.Equal("4006381333931", ean.Codebar);
        Assert.False(Ean13.TryParse("4006381333932", out var bad));
        Assert.True(bad.IsEmpty());
        Assert.False(Ean13.TryParse("12345", out _));
        Assert.False(Ean13.TryParse("40063813339A", out _));
        Assert.True(new Ean13("").IsEmpty());
    }

    [Fact]
    public void GetNext_IncrementsDataAndComputesNewCheckDigit()
    {
        // Data 0000000099 plus one carries into 0000000100, and the check digit is recomputed so
        // the code stays valid; all-nines data has no successor, and an empty code cannot be
        // incremented.
        var next = new Ean13("400000000099").GetNext();
        Assert.Equal("0000000100", next.Data);
        Assert.True(Ean13.IsValidEan13(next.Codebar));
        Assert.Throws<OverflowException>(() => new Ean13("409999999999").GetNext());
        Assert.Throws<FormatException>(() => Ean13.Empty.GetNext());
    }

    [Fact]
    public void Glyphs_EncodesTheBarcodeFont()
    {
        Assert.Equal("%`@63HA|SSSYSq", new Ean13("4006381333931").Glyphs);
    }

    [Fact]
    public void Comparisons_IgnoreTheCheckDigit()
    {
        var first = new Ean13("400638133393");
        var second = first.GetNext();
        Assert.True(first < second);
        Assert.True(second >= first);
        Assert.False(first > second);
        Assert.True(first <= new Ean13("4006381333931"));
        Assert.True(first != second);
        Assert.True(first == new Ean13("4006381333931"));
    }
}
