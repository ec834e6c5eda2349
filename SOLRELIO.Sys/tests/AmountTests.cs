using SOLRELIO.Sys.Special;

namespace SOLRELIO.Sys.Tests;

public class AmountTests
{
    [Fact]
    public void Constructor_ComputesBothSidesFromVatRate()
    {
        // An HT value of 100 at rate 21 gives a TC of 121, and a TC of 121 gives back an HT of
        // 100.
        var fromHT = new Amount(100m, false, 21m);
        Assert.Equal(100m, fromHT.HT);
        Assert.Equal(121m, fromHT.TC);
        var fromTC = new Amount(121m, true, 21m);
        Assert.Equal(100m, fromTC.HT);
        Assert.Equal(121m, fromTC.TC);
        Assert.True(new Amount(null, true, 21m).IsNull);
        // Compute(false, 6m) keeps HT 100 and derives TC again at rate 6, and doubling gives HT
        // 200.
        Assert.Equal(new Amount(200m, false, 6m), fromHT.Compute(false, 6m) * 2);
    }

    [Fact]
    public void Constructor_RejectsRateOutOfRange()
    {
        // Rates above 100 or below 0 throw, even when the value is null.
        Assert.Throws<ArgumentOutOfRangeException>(() => new Amount(null, false, 101m));
        Assert.Throws<ArgumentOutOfRangeException>(() => new Amount(10m, false, -1m));
    }

    [Fact]
    public void Round_RoundsEachSideAwayFromZero()
    {
        // A TC of 10 at rate 21 gives an HT of 8.2644..., which rounds to 8.26, and TC stays 10.
        var rounded = new Amount(10m, true, 21m).Round(2);
        Assert.Equal(8.26m, rounded.HT);
        Assert.Equal(10m, rounded.TC);
        // Halves round away from zero, not to even: 0.125 gives 0.13 and -0.125 gives -0.13.
        Assert.Equal(new Amount(0.13m, -0.13m), new Amount(0.125m, -0.125m).Round(2));
    }

    [Fact]
    public void Arithmetic_KeepsNullSides()
    {
        var sum = new Amount(1m, null) + new Amount(2m, 3m);
        Assert.Equal(3m, sum.HT);
        Assert.Null(sum.TC);
        var diff = new Amount(5m, 6m) - new Amount(2m, 3m);
        Assert.Equal(new Amount(3m, 3m), diff);
        Assert.Equal(new Amount(1m, null), new Amount(2m, null) / 2);
        // This is true although TC 1 is greater than 0, so the ordering here follows HT.
        Assert.True(new Amount(1m, 1m) < new Amount(2m, 0m));
        Assert.False(Amount.Null < Amount.Zero);
        // Null counts for IsNullOrZero but not for IsZero.
        Assert.True(Amount.Null.IsNullOrZero);
        Assert.False(Amount.Null.IsZero);
    }

    [Fact]
    public void ToFormula_WritesInvariantText()
    {
        // true writes TC and false writes HT, with a dot as separator, and Null writes an empty
        // string.
        Assert.Equal("2.5", new Amount(1.5m, 2.5m).ToFormula(true));
        Assert.Equal("1.5", new Amount(1.5m, 2.5m).ToFormula(false));
        Assert.Equal("0", Amount.Zero.ToFormula(true));
        Assert.Equal(string.Empty, Amount.Null.ToFormula(true));
    }
}
