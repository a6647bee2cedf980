using System;

namespace qualelia.Expressions
{
	/// <summary>
	/// Summary description for ExpressionException.
	/// </summary>
    public class ExpressionException : Exception
    {
        /// <summary>
        /// The expression, which parsing failed.
        /// </summary>
        public string Expression;

        /// <summary>
        /// Gets the index of the parsing error.
        /// </summary>
        public int ErrorPos;

        /// <summary>
        /// Creates a new instance of the ExpressionException.
        /// </summary>
        /// <param name="e">The failed expression.</param>
        /// <param name="err">The error index.</param>
        public ExpressionException(string e, int err)
            : base("Expression parse error")
        {
            Expression = e;
            ErrorPos = err;
        }
    }
}
