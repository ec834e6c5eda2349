namespace SOLRELIO.Sys.Expressions
{
    /// <summary>
    /// Fournit l'interface pour les valeurs externes à l'expression.
    /// </summary>
    public interface ISolverData
    {
        /// <summary>
        /// Renvoi la valeur du champ nommé.
        /// </summary>
        double? GetValue(string name);
    }

    /// <summary>
    /// Evaluateur de chaine Infix avec opérateurs, function et valeurs de données.
    /// </summary>
    public abstract class Solver
    {
        /// <summary>
        /// Null when built without data; any variable lookup then throws.
        /// </summary>
        readonly ISolverData? _data;

        public Solver() { _data = null; }
        public Solver(ISolverData data) { _data = data; }
        protected double? GetValue(string name)
        {
            if (_data == null)
                throw new NullReferenceException(nameof(_data));
            return _data.GetValue(name);
        }

        public abstract double? Eval(string expression);
    }
}
