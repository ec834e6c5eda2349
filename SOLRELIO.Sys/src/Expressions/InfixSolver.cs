/*
 * Turns an infix expression into postfix text or straight into a number in one shunting-yard pass.
 * SplitExpression fills the input tokens. Solve then walks them left to right, parking operators,
 * parentheses and function names on a verb stack and one argument counter per open call on a
 * second stack. The toPostfix flag decides whether each released item is appended to the postfix
 * list or applied at once to the value stack. All of this lives in fields, so each public call
 * splits before it solves, and calls on one instance share that state.
 */
using System.Globalization;
using System.Text;

namespace SOLRELIO.Sys.Expressions
{
    public class InfixSolver : Solver
    {
        /// <summary>
        /// Loop position of Solve, kept in a field so that CurrentToken, NextToken and
        /// NextNextToken can read relative to it.
        /// </summary>
        int _currentTokenIndex = 0;
        List<string> _postfixTokens = new List<string>();
        string[] _inputTokens = Array.Empty<string>();
        /// <summary>
        /// Operands in evaluation mode; NaN stands for a missing value and spreads through
        /// arithmetic.
        /// </summary>
        Stack<double> _pendingValues = new Stack<double>();
        /// <summary>
        /// Operators, "(" and function names waiting for their operands or their closing
        /// parenthesis.
        /// </summary>
        Stack<string> _pendingVerbs = new Stack<string>();
        /// <summary>
        /// One counter per function call still open, with the innermost call on top.
        /// </summary>
        Stack<int> _pendingArgsCount = new Stack<int>();

        public string[] PostFixTokens { get { return _postfixTokens.ToArray(); } }
        public string Expression { get; private set; } = string.Empty;

        public InfixSolver() { }
        /// <summary>
        /// The data supplies variable values; without it, any variable or mb() in Eval throws from
        /// the base GetValue, while PostFix never reads values and works either way.
        /// </summary>
        public InfixSolver(ISolverData data) : base(data) { }
        /// <summary>
        /// Functions carry their argument count, so "max(a,2)+1" gives "a 2 max(2) 1 +".
        /// </summary>
        public string PostFix(string expression)
        {
            SplitExpression(expression);
            Solve(true);
            return BuildPostFix();
        }

        /// <summary>
        /// An empty or blank expression yields no tokens and so no value, which returns null, as
        /// does a NaN result.
        /// </summary>
        public override double? Eval(string expression)
        {
            SplitExpression(expression);
            Solve(false);
            switch (PendingValueCount)
            {
                case 0:
                    return null;
                case 1:
                    double value = PopValue();
                    return double.IsNaN(value) ? null : value;
                // Values left over mean operands with no operator between them, as in "(2)(3)",
                // which leaves 2 and 3.
                default:
                    throw new Exception("Trop de valeurs pour le nombre d'opérateurs");
            }
        }

        private void Solve(bool toPostfix)
        {
            InitStacks();
            // parcours des tokens textes d'entrée de gauche à droite
            for (_currentTokenIndex = 0; _currentTokenIndex < InputTokenCount; _currentTokenIndex++)
            {
                // token en cours
                string token = CurrentToken();
                if (IsNumber(token))
                {
                    // si le token courant est un nombre
                    HandleNumber(token, toPostfix);
                }
                else if (IsName(token))
                {
                    // si le token courant est un nom
                    if (NextToken() == "(")
                    {
                        // si le nom est une fonction
                        PushVerb(token);
                        // The counter starts at 0 for an empty call such as "f()" and at 1
                        // otherwise; each comma then adds one, so max(1,2,3) ends with 3.
                        PushArgCount((NextNextToken() == ")") ? 0 : 1);
                    }
                    else if (token.Equals("null", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // variable = null
                        HandleNull(token, toPostfix);
                    }
                    else
                    {
                        // variable
                        HandleIdent(token, toPostfix);
                    }
                }
                else if (OperatorUtility.IsOperator(token))
                {
                    // si le token courant est un opérateur
                    // A minus that opens a parenthesis or an argument is a sign change, computed as
                    // 0 - x so that it never takes an operand from outside.
                    if (token == "-" && _currentTokenIndex > 0 && _inputTokens[_currentTokenIndex - 1] is "(" or ",")
                        HandleNumber("0", toPostfix);
                    // Releases every waiting operator of equal or higher rank, which makes
                    // operators left-associative: in "8-3-2" the first "-" runs when the second
                    // arrives, giving (8-3)-2 = 3. "(" ranks 0 and is never released here.
                    while (LastPendingVerbExecutesBefore(token))
                    {
                        HandleOperator(PopVerb(), toPostfix);
                    }
                    PushVerb(token);
                }
                else if (token == "(")
                {
                    // si le token courant est une parenthèse ouvrante
                    PushVerb(token);
                }
                else if (token == ")")
                {
                    // si le token courant est une parenthèse fermante
                    while (ThereArePendingVerbs && LastPendingVerb() != "(")
                    {
                        HandleOperator(PopVerb(), toPostfix);
                    }
                    // The stack emptied without meeting a "(", so this ")" has no partner.
                    if (!ThereArePendingVerbs)
                        throw new Exception(") excédentaire.");
                    // Drops the matching "("; a function name right under it means the call is
                    // complete, and its counter is popped with it.
                    PopVerb();
                    if (LastPendingVerbIsName())
                        HandleFunction(PopVerb(), PopArgCount(), toPostfix);
                }
                else if (token == ",")
                {
                    // si le token courant est une virgule
                    while (ThereArePendingVerbs && LastPendingVerb() != "(")
                    {
                        HandleOperator(PopVerb(), toPostfix);
                    }
                    if (LastPendingVerb() != "(")
                        throw new Exception(") excédentaire.");

                    // incrémente le nombre d'arguments de la fonction
                    IncrementLastArgCount();
                }
                else
                {
                    //caractère invalide
                    throw new Exception("Caractère invalide: '" + token + "'.");
                }
            }
            // il ne reste plus de token
            while (ThereArePendingVerbs)
            {
                // opérateurs ou parenthèses en attente
                string token = PopVerb();
                // A "(" still waiting after the last token was never closed.
                if (token == "(")
                    throw new Exception(") manquante.");
                HandleOperator(token, toPostfix);
            }
        }
        /// <summary>
        /// Resets everything but the input tokens, which SplitExpression has just replaced, so one
        /// instance can serve many calls.
        /// </summary>
        private void InitStacks()
        {
            _pendingValues = new Stack<double>();
            _pendingVerbs = new Stack<string>();
            _pendingArgsCount = new Stack<int>();
            _postfixTokens = new List<string>();
        }

        /// <summary>
        /// Parsed with the invariant culture, so the decimal mark is "."; a comma can never be one,
        /// since the tokenizer splits on it.
        /// </summary>
        private void HandleNumber(string token, bool toPostfix)
        {
            if (toPostfix)
                OutPostfixToken(token);
            else
                PushValue(double.Parse(token, NumberStyles.Float, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The literal null becomes NaN, which carries through arithmetic until Eval turns it into
        /// a null result.
        /// </summary>
        private void HandleNull(string token, bool toPostfix)
        {
            if (toPostfix)
                OutPostfixToken(token);
            else
                PushValue(double.NaN);
        }
        /// <summary>
        /// A name the data has no value for also becomes NaN.
        /// </summary>
        private void HandleIdent(string token, bool toPostfix)
        {
            if (toPostfix)
                OutPostfixToken(token);
            else
                PushValue(GetValue(token) ?? double.NaN);
        }

        private void HandleOperator(string oper, bool toPostfix)
        {
            if (toPostfix)
                OutPostfixToken(oper);
            else
                ComputeOperator(oper);
        }
        private void HandleFunction(string functionName, int argCount, bool toPostfix)
        {
            if (toPostfix)
                OutPostfixToken($"{functionName}({argCount})");
            else
                ComputeFunction(functionName, argCount);
        }
        /// <summary>
        /// Names are matched case-insensitively; each Perform method pops its own arguments and the
        /// result is pushed back as one value.
        /// </summary>
        private void ComputeFunction(string functionName, int argCount)
        {
            double value = functionName.ToLower() switch
            {
                "fix" => PerformFix(argCount),
                "iif" => PerformIif(argCount),
                "int" => PerformInt(argCount),
                "mb" => PerformMB(argCount),
                "max" => PerformMax(argCount),
                "min" => PerformMin(argCount),
                "round" => PerformRound(argCount),
                _ => throw new Exception("Fonction inconnue: '" + functionName + "'.")
            };
            PushValue(value);
        }
        /// <summary>
        /// Comparisons push 1 for true and 0 for false; with a NaN operand every comparison gives 0
        /// except "&lt;&gt;", which gives 1.
        /// </summary>
        private void ComputeOperator(string oper)
        {
            double value = oper switch
            {
                "+" => PerformPlus(),
                "-" => PerformMinus(),
                "*" => PerformMult(),
                "/" => PerformDiv(),
                "%" => PerformIntdiv(),
                "=" => PerformEquals() ? 1 : 0,
                "<>" => PerformNotEquals() ? 1 : 0,
                "<" => PerformLess() ? 1 : 0,
                ">" => PerformGreater() ? 1 : 0,
                "<=" => PerformLessOrEquals() ? 1 : 0,
                ">=" => PerformGreaterOrEquals() ? 1 : 0,
                _ => throw new Exception("Opérateur inconnu: '" + oper + "'.")
            };
            PushValue(value);
        }

        private double PerformPlus()
        {
            CheckThereIsEnoughPendingValue(2);
            double values2 = PopValue();
            double values1 = PopValue();
            return values1 + values2;
        }
        /// <summary>
        /// Acts as negation when only one value is left on the whole stack: "-3" pops 3, finds the
        /// stack empty and returns -3. The count covers the whole stack, not only this
        /// subexpression.
        /// </summary>
        private double PerformMinus()
        {
            CheckThereIsEnoughPendingValue(1);
            double values2 = PopValue();
            if (PendingValueCount > 0)
            {
                // soustraction
                double values1 = PopValue();
                return values1 - values2;
            }
            else
            {
                // opposé
                return -values2;
            }
        }
        private double PerformMult()
        {
            CheckThereIsEnoughPendingValue(2);
            double values2 = PopValue();
            double values1 = PopValue();
            return values1 * values2;
        }
        /// <summary>
        /// A zero divisor throws rather than producing infinity.
        /// </summary>
        private double PerformDiv()
        {
            CheckThereIsEnoughPendingValue(2);
            double values2 = PopValue();
            double values1 = PopValue();
            if (values2 == 0)
                throw new ArgumentException("Division par 0.");
            return values1 / values2;
        }
        /// <summary>
        /// Floating remainder with the sign of the dividend: 7 % 3 = 1, -7 % 3 = -1, 7.5 % 2 = 1.5;
        /// a zero divisor throws.
        /// </summary>
        private double PerformIntdiv()
        {
            CheckThereIsEnoughPendingValue(2);
            double values2 = PopValue();
            double values1 = PopValue();
            if (values2 == 0)
                throw new ArgumentException("Division par 0.");
            return values1 % values2;
        }
        private bool PerformEquals()
        {
            CheckThereIsEnoughPendingValue(2);
            double values2 = PopValue();
            double values1 = PopValue();
            return values1 == values2;
        }
        private bool PerformNotEquals()
        {
            CheckThereIsEnoughPendingValue(2);
            double values2 = PopValue();
            double values1 = PopValue();
            return values1 != values2;
        }
        private bool PerformLess()
        {
            CheckThereIsEnoughPendingValue(2);
            double values2 = PopValue();
            double values1 = PopValue();
            return values1 < values2;
        }
        private bool PerformGreater()
        {
            CheckThereIsEnoughPendingValue(2);
            double values2 = PopValue();
            double values1 = PopValue();
            return values1 > values2;
        }
        private bool PerformLessOrEquals()
        {
            CheckThereIsEnoughPendingValue(2);
            double values2 = PopValue();
            double values1 = PopValue();
            return values1 <= values2;
        }
        private bool PerformGreaterOrEquals()
        {
            CheckThereIsEnoughPendingValue(2);
            double values2 = PopValue();
            double values1 = PopValue();
            return values1 >= values2;
        }
        /// <summary>
        /// Truncates toward zero: fix(-2.5) = -2, whereas int() floors and gives -3.
        /// </summary>
        private double PerformFix(int argCount)
        {
            CheckArgumentCount("fix()", 1, argCount);
            double values = PopValue();
            return Math.Truncate(values);
        }
        /// <summary>
        /// Arguments come off in reverse order; the first is the condition, zero selects the third
        /// and any other value, NaN included, selects the second: iif(0,5,6) = 6.
        /// </summary>
        private double PerformIif(int argCount)
        {
            CheckArgumentCount("iif()", 3, argCount);
            double values3 = PopValue();
            double values2 = PopValue();
            double values1 = PopValue();
            return values1 == 0 ? values3 : values2;
        }
        private double PerformInt(int argCount)
        {
            CheckArgumentCount("int()", 1, argCount);
            double values = PopValue();
            return Math.Floor(values);
        }
        /// <summary>
        /// Divides the purchase price "pa", read from the data, by one minus the rate in percent:
        /// pa = 80 with mb(20) gives 80 / 0.8 = 100. The rate must lie in [0, 100); a missing pa
        /// gives NaN.
        /// </summary>
        private double PerformMB(int argCount)
        {
            CheckArgumentCount("mb()", 1, argCount);
            double taux = PopValue();
            double prixAchat = GetValue("pa") ?? double.NaN;
            if (taux >= 100)
                throw new ArgumentException("Le % de marge bénéficiaire doit être < 100.");
            else if (taux < 0)
                throw new ArgumentException("Le % de marge bénéficiaire doit être >= 0.");
            return prixAchat / (1 - taux / 100);
        }
        /// <summary>
        /// Starts from the most negative finite double; NaN never compares greater, so NaN
        /// arguments are skipped, and all-NaN arguments return double.MinValue.
        /// </summary>
        private double PerformMax(int argCount)
        {
            CheckMinArgumentCount("max()", 2, argCount);
            double value = double.MinValue;
            for (int i = 0; i < argCount; i++)
            {
                double values = PopValue();
                if (values > value)
                    value = values;
            }
            return value;
        }
        /// <summary>
        /// Mirror of PerformMax starting from double.MaxValue; NaN arguments are likewise skipped.
        /// </summary>
        private double PerformMin(int argCount)
        {
            CheckMinArgumentCount("min()", 2, argCount);
            double value = double.MaxValue;
            for (int i = 0; i < argCount; i++)
            {
                double values = PopValue();
                if (values < value)
                    value = values;
            }
            return value;
        }
        /// <summary>
        /// The second argument is the digit count, cast to int; midpoints go away from zero, so
        /// round(2.5,0) = 3 and round(-2.5,0) = -3. Math.Round throws for a digit count outside 0
        /// to 15.
        /// </summary>
        private double PerformRound(int argCount)
        {
            CheckArgumentCount("round()", 2, argCount);
            double digits = PopValue();
            double values = PopValue();
            return Math.Round(values, (int)digits, MidpointRounding.AwayFromZero);
        }
        /// <summary>
        /// Requires the exact count, with singular wording when one argument was parsed, then
        /// checks that the stack really holds that many values.
        /// </summary>
        private void CheckArgumentCount(string functionName, int functionArgCount, int parseArgCount)
        {
            if (parseArgCount != functionArgCount)
            {
                throw new ArgumentException(parseArgCount == 1 ?
                    $"{functionName} ne prend pas {parseArgCount} argument." : $"{functionName} ne prend pas {parseArgCount} arguments.");
            }
            CheckThereIsEnoughPendingValue(parseArgCount);
        }
        /// <summary>
        /// Accepts any count from the minimum up, then checks the stack for the full parsed count.
        /// </summary>
        private void CheckMinArgumentCount(string functionName, int minArgCount, int parseArgCount)
        {
            if (parseArgCount < minArgCount)
            {
                throw new ArgumentException(minArgCount == 1 ?
                    $"{functionName} prend au moins {minArgCount} argument." : $"{functionName} prend au moins {minArgCount} arguments.");
            }
            CheckThereIsEnoughPendingValue(parseArgCount);
        }

        /// <summary>
        /// Counts the whole value stack, so operands of an enclosing expression can satisfy it.
        /// </summary>
        private void CheckThereIsEnoughPendingValue(int minCount)
        {
            if (PendingValueCount < minCount)
                throw new ArgumentException("Il n'y a pas assez de valeurs ou trop d'opérateurs");
        }
        /// <summary>
        /// Must run before Solve; replaces the previous input tokens.
        /// </summary>
        private void SplitExpression(string expression)
        {
            #region Expression
            Tokenizer expr = new Tokenizer(expression, OperatorUtility.Separators);
            _inputTokens = expr.Tokens;
            #endregion Expression
        }

        private string CurrentToken()
        {
            return _inputTokens[_currentTokenIndex];
        }
        /// <summary>
        /// Returns an empty string past the end, so looking ahead from the last tokens never
        /// throws.
        /// </summary>
        private string NextToken()
        {
            int index = _currentTokenIndex + 1;
            return index < InputTokenCount ? _inputTokens[index] : string.Empty;
        }
        private string NextNextToken()
        {
            int index = _currentTokenIndex + 2;
            return index < InputTokenCount ? _inputTokens[index] : string.Empty;
        }
        private int InputTokenCount { get { return _inputTokens.Length; } }

        /// <summary>
        /// Only the first character is tested: "3.5" qualifies, and a malformed token such as "3x"
        /// then fails in double.Parse.
        /// </summary>
        private static bool IsNumber(string token) { return char.IsNumber(token, 0); }
        /// <summary>
        /// Only the first character is tested; a token starting with anything other than a letter,
        /// digit, operator or parenthesis falls to the invalid-character branch.
        /// </summary>
        private static bool IsName(string token) { return char.IsLetter(token, 0); }

        void PushVerb(string token) { _pendingVerbs.Push(token); }
        string PopVerb() { return _pendingVerbs.Pop(); }
        /// <summary>
        /// True only for a function name, since neither "(" nor an operator starts with a letter.
        /// </summary>
        bool LastPendingVerbIsName() { return ThereArePendingVerbs ? IsName(_pendingVerbs.Peek()) : false; }
        /// <summary>
        /// An empty stack answers false, which ends the release loop.
        /// </summary>
        bool LastPendingVerbExecutesBefore(string token) { return ThereArePendingVerbs ? OperatorUtility.LeftBeforeRight(_pendingVerbs.Peek(), token) : false; }
        string LastPendingVerb() { return _pendingVerbs.Peek(); }
        bool ThereArePendingVerbs => _pendingVerbs.Count > 0;

        void PushValue(double value) { _pendingValues.Push(value); }
        double PopValue() { return _pendingValues.Pop(); }
        int PendingValueCount => _pendingValues.Count;

        void PushArgCount(int argCount) { _pendingArgsCount.Push(argCount); }
        int PopArgCount() { return _pendingArgsCount.Pop(); }
        void IncrementLastArgCount() { PushArgCount(PopArgCount() + 1); }

        private void OutPostfixToken(string token)
        {
            _postfixTokens.Add(token);
        }
        /// <summary>
        /// Joins the tokens with single spaces; an empty list gives an empty string.
        /// </summary>
        private string BuildPostFix()
        {
            StringBuilder postFix = new StringBuilder();
            foreach (string token in _postfixTokens)
            {
                if (postFix.Length > 0)
                    postFix.Append(' ');
                postFix.Append(token);
            }
            return postFix.ToString();
        }
    }
}
