/*
 * Tests for the infix expression solver and its tokenizer: evaluation of operators, functions and
 * variables, rejection of malformed text with exact French messages, postfix conversion and token
 * walking. Variable values come from a small ISolverData whose lookups give null for unknown
 * names.
 */
using SOLRELIO.Sys.Expressions;

namespace SOLRELIO.Sys.Tests;

public class ExpressionTests
{
    /// <summary>
    /// Supplies a = 2 and pa = 60; any other name gives null, and the whole result is then null.
    /// </summary>
    class Data : ISolverData
    {
        public double? GetValue(string name) => name switch { "a" => 2, "pa" => 60, _ => null };
    }

    /// <summary>
    /// 10-4-3 = 3 shows left-to-right subtraction; fix truncates toward zero while int floors (−2.5
    /// gives −3); round sends halves away from zero (2.5 gives 3); iif treats 0 as false and a = 2
    /// as true; function names ignore case.
    /// </summary>
    [Theory]
    [InlineData("2+3*4", 14)]
    [InlineData("(2+3)*4", 20)]
    [InlineData("10-4-3", 3)]
    [InlineData("-5+2", -3)]
    [InlineData("5-(-3)", 8)]
    [InlineData("max(1, -3)", 1)]
    [InlineData("7%3", 1)]
    [InlineData("a*3", 6)]
    [InlineData("fix(-2.7)", -2)]
    [InlineData("iif(0, 1, 2)", 2)]
    [InlineData("iif(a, 1, 2)", 1)]
    [InlineData("int(-2.5)", -3)]
    [InlineData("mb(40)", 100)]
    [InlineData("max(1, 5, 3)", 5)]
    [InlineData("MIN(4, 2, 8)", 2)]
    [InlineData("round(1.25, 1)", 1.3)]
    [InlineData("round(2.5, 0)", 3)]
    public void Eval_ComputesOperatorsAndFunctions(string expression, double expected)
    {
        // Compared to ten decimal places, so 1.3 from round(1.25, 1) passes despite binary
        // rounding of doubles.
        Assert.Equal(expected, new InfixSolver(new Data()).Eval(expression)!.Value, 10);
    }

    [Fact]
    public void Eval_UnknownVariableOrNullGivesNull()
    {
        var solver = new InfixSolver(new Data());
        Assert.Null(solver.Eval("inconnu + 1"));
        Assert.Null(solver.Eval("null"));
        Assert.Null(solver.Eval(""));
    }

    /// <summary>
    /// The messages are compared word for word, so changing their text breaks these cases.
    /// </summary>
    [Theory]
    [InlineData("1/0", "Division par 0.")]
    [InlineData("5%0", "Division par 0.")]
    [InlineData("(1+2", ") manquante.")]
    [InlineData("1+2)", ") excédentaire.")]
    [InlineData("foo(1)", "Fonction inconnue: 'foo'.")]
    [InlineData("fix(1, 2)", "fix() ne prend pas 2 arguments.")]
    [InlineData("round(1)", "round() ne prend pas 1 argument.")]
    [InlineData("max(1)", "max() prend au moins 2 arguments.")]
    [InlineData("mb(100)", "Le % de marge bénéficiaire doit être < 100.")]
    [InlineData("(1)(2)", "Trop de valeurs pour le nombre d'opérateurs")]
    [InlineData("2*", "Il n'y a pas assez de valeurs ou trop d'opérateurs")]
    [InlineData("#2", "Caractère invalide: '#2'.")]
    public void Eval_RejectsBadExpressions(string expression, string message)
    {
        var ex = Assert.ThrowsAny<Exception>(() => new InfixSolver(new Data()).Eval(expression));
        Assert.Equal(message, ex.Message);
    }

    [Fact]
    public void PostFix_ListsTokensInPostfixOrder()
    {
        var solver = new InfixSolver();
        Assert.Equal("1 2 3 * +", solver.PostFix("1+2*3"));
        // Functions appear after their operands as name(argument count), here max(2);
        // PostFixTokens keeps the tokens of the last conversion.
        Assert.Equal("a b - c max(2)", solver.PostFix("max(a-b, c)"));
        Assert.Equal(new[] { "a", "b", "-", "c", "max(2)" }, solver.PostFixTokens);
    }

    [Fact]
    public void Tokenizer_SplitsAndWalksTokens()
    {
        var tokenizer = new Tokenizer(" a + b*(c) ", '+', '*', '(', ')');
        Assert.Equal(new[] { "a", "+", "b", "*", "(", "c", ")" }, tokenizer.Tokens);
        Assert.Equal("a", tokenizer.Peek());
        Assert.Equal("a", tokenizer.Get());
        Assert.Equal("+", tokenizer.Get());
        while (!tokenizer.Eos) tokenizer.Get();
        // Get past the end gives an empty string rather than throwing, and Rewind makes the stream
        // readable again from its first token.
        Assert.Equal(string.Empty, tokenizer.Get());
        tokenizer.Rewind();
        Assert.False(tokenizer.Eos);
        Assert.Equal("a", tokenizer.Peek());
    }
}
