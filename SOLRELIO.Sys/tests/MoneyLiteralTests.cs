/*
 * Tests for spelling money amounts in words in the current culture: Belgian French forms, the
 * gender of one, cents and negatives, and one sample number each in Dutch, German and English.
 */
using System.Globalization;

namespace SOLRELIO.Sys.Tests;

public class MoneyLiteralTests
{
    /// <summary>
    /// Sets both current cultures for a single call and restores them in finally, so a failed
    /// assertion doesn't leave another culture for later tests on the thread.
    /// </summary>
    static string Literal(string culture, decimal amount, Gender gender = Gender.Male)
    {
        var (current, currentUI) = (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture);
        try
        {
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo(culture);
            var money = new MoneyLiteral
            {
                CurGender = gender, CurSubRank = 2,
                CurUnit = "euro", CurUnits = "euros", CurSubUnit = "cent", CurSubUnits = "cents"
            };
            return money.ToLiteral(amount);
        }
        finally
        {
            CultureInfo.CurrentCulture = current;
            CultureInfo.CurrentUICulture = currentUI;
        }
    }

    /// <summary>
    /// Belgian French uses septante but keeps quatre-vingts, elides d' after million, and 0 and 1
    /// take the singular unit.
    /// </summary>
    [Theory]
    [InlineData(1973, "mille neuf cent septante-trois euros")]
    [InlineData(3000000, "trois millions d'euros")]
    [InlineData(1000000, "un million d'euros")]
    [InlineData(200, "deux cents euros")]
    [InlineData(71, "septante-et-un euros")]
    [InlineData(80, "quatre-vingts euros")]
    [InlineData(81, "quatre-vingt-un euros")]
    [InlineData(2016, "deux mille seize euros")]
    [InlineData(1, "un euro")]
    [InlineData(0, "zéro euro")]
    [InlineData(12.5, "douze euros cinquante cents")]
    [InlineData(0.01, "zéro euro un cent")]
    [InlineData(-1.8, "moins un euro quatre-vingts cents")]
    [InlineData(-0.001, "zéro euro")]
    public void ToLiteral_WritesFrenchAmounts(decimal amount, string expected)
    {
        // With CurSubRank 2 the fraction counts hundredths: 12.5 gives fifty cents, and −0.001
        // falls below one cent and reads as zero euro.
        Assert.Equal(expected, Literal("fr-BE", amount));
    }

    [Fact]
    public void ToLiteral_UsesGenderForOne()
    {
        Assert.Equal("une euro", Literal("fr-BE", 1, Gender.Female));
    }

    [Theory]
    [InlineData("nl-BE", "drieënzeventig euros")]
    [InlineData("de-DE", "dreiundsiebzig euros")]
    [InlineData("en-GB", "seventy-three euros")]
    public void ToLiteral_WritesOtherLanguages(string culture, string expected)
    {
        Assert.Equal(expected, Literal(culture, 73));
    }
}
