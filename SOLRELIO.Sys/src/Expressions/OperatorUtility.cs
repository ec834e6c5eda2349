/*
 * Classifies single-character tokens as operators or separators and ranks operators for the infix
 * parser's release decision. "*", "/" and "%" outrank "+" and "-", and any other single character
 * ranks 0.
 */
namespace SOLRELIO.Sys.Expressions
{
    static class OperatorUtility
    {
        public static readonly char[] Separators = new char[] { '+', '-', '*', '/', '%', '(', ')', ',' };
        /// <summary>
        /// Equal ranks favour the left token, which gives left associativity; a token longer than
        /// one character throws.
        /// </summary>
        public static bool LeftBeforeRight(string leftToken, string rightToken)
        {
            int leftOperPrecedence = OperPrecedence(leftToken);
            int rightOperPrecedence = OperPrecedence(rightToken);

            // si la précédence = gauche puis droite
            // (dans le cas de précédence égale, c'est gauche refoulant droite)
            return leftOperPrecedence >= rightOperPrecedence;
        }

        private static int OperPrecedence(string token)
        {
            if (token != null && token.Length == 1)
                return OperPrecedence(token[0]);
            else
                throw new Exception("Invalid operator: '" + token + "'");
        }

        public static bool IsOperator(string token)
        {
            return token == null ? false : token.Length == 1 && IsOperator(token[0]);
        }

        public static bool IsSeparator(string token)
        {
            return token == null ? false : token.Length == 1 && IsSeparator(token[0]);
        }

        /// <summary>
        /// Any character not listed, such as "(", ranks 0, below every operator, so a parenthesis
        /// is never released by an operator.
        /// </summary>
        public static int OperPrecedence(char op)
        {
            return
                op == '%' ? 4 :
                op == '*' ? 4 :
                op == '/' ? 4 :
                op == '+' || op == '-' ? 3 : 0;
        }
        /// <summary>
        /// Reports two operands for each of the five operators and 0 for anything else.
        /// </summary>
        public static int OperArgCount(char op)
        {
            return
                op == '%' || op == '*' || op == '+' || op == '-' || op == '/' ? 2 : 0;
        }

        public static bool IsOperator(char op)
        {
            return
                op == '+' || op == '-' ||
                op == '*' || op == '/' || op == '%';
        }

        public static bool IsSeparator(char sep)
        {
            return
                IsOperator(sep) ||
                sep == '(' || sep == ')' || sep == ',';
        }
    }
}
