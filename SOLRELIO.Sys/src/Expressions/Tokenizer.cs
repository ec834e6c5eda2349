/*
 * Splits an expression at separator characters, keeps each separator as a one-character token, and
 * trims the text between them, dropping empty pieces. A cursor over the result is exposed through
 * Peek, Get, Seek and Rewind.
 */
namespace SOLRELIO.Sys.Expressions
{
    public class Tokenizer
    {
        private readonly char[] _separators = Array.Empty<char>();
        private List<string> _tokenList = new List<string>();
        private int _index;

        public string Expression { get; set; } = string.Empty;
        public string[] Tokens { get { return _tokenList.ToArray(); } }
        public bool Eos { get { return _index >= _tokenList.Count; } }

        public Tokenizer(string expression, params char[] separators)
        {
            this.Expression = expression ?? string.Empty;
            _separators = separators;
            Split();
        }

        private void Split()
        {
            _tokenList = new List<string>();
            int first = 0;
            int second;
            // Each pass adds the text before the next separator, then the separator itself: "a+
            // 12" yields "a", "+", "12", while "a b" stays one token.
            while ((second = Expression.IndexOfAny(_separators, first)) >= 0)
            {
                AddToken(Expression.Substring(first, second - first), _tokenList);
                _tokenList.Add(Expression.Substring(second, 1));
                first = second + 1;
            }
            // The loop ends with second at -1, so the trailing text is added whenever the
            // expression is not empty.
            if (second < Expression.Length - 1)
                AddToken(Expression.Substring(first, Expression.Length - first), _tokenList);
        }

        private static void AddToken(string token, List<string> tokenList)
        {
            token = token.Trim();
            if (token.Length > 0)
                tokenList.Add(token);
        }
        public void Rewind()
        {
            _index = 0;
        }

        /// <summary>
        /// Returns the current token and advances; past the end it returns an empty string.
        /// </summary>
        public string Get()
        {
            string current = Peek();
            Seek();
            return current;
        }

        public string Peek()
        {
            return Eos ? string.Empty : _tokenList[_index];
        }
        /// <summary>
        /// Does not move past the end; returns true once the end is reached.
        /// </summary>
        private bool Seek()
        {
            if (Eos)
                return true;
            _index++;
            return Eos;
        }
    }
}
