using System;
using System.Windows.Forms;

using qualelia.Utility;
using qualelia.Expressions.Functions;
using qualelia.Expressions.Data;

namespace qualelia.Expressions
{
	/// <summary>
	/// Summary description for ExpressionManager.
	/// </summary>
    public class ExpressionManager
    {
        #region fields

        protected IChannelDataStore dataStore;
        #endregion

        /// <summary>
        /// Constructs a new instance of <see cref="ExpressionManager"/>.
        /// </summary>
        /// <param name="dataStore">A data store (server) to obtain data from.</param>
        public ExpressionManager(IChannelDataStore dataStore)
        {
            this.dataStore = dataStore;
        }

        /// <summary>
        /// Accesses the <see cref="IChannelDataStore"/> instance used by this manager.
        /// </summary>
        public IChannelDataStore DataStore
        {
            get { return dataStore; }
        }

        /// <summary>
        /// Searches the (<see cref="Technostring"/>) enginering unit of the given channel.
        /// </summary>
        /// <param name="id">The channel id.</param>
        /// <returns></returns>
        public IChannelData SearchChannel(string id)
        {
            return dataStore.SearchChannel(id);
        }

        /// <summary>
        /// Retrieves the current analog time channel.
        /// </summary>
        /// <returns></returns>
        public IChannelData GetTimeChannel()
        {
            return dataStore.GetTimeChannel();
        }

        /// <summary>
        /// Searches the (<see cref="Technostring"/>) enginering unit of the given channel.
        /// </summary>
        /// <param name="id">The channel id.</param>
        /// <returns></returns>
        public IChannelData SearchTechnostring(string technostring, string section, string functionName)
        {
            return dataStore.SearchTechnostring(technostring, section, functionName);
        }

        /// <summary>
        /// Compiles an expression and optimizes it.
        /// </summary>
        /// <param name="expression">The expression to compile.</param>
        /// <returns>A new instance of <see cref="IExpressionItem"/> representing the parsed expression.</returns>
        public IExpressionItem Compile(string expression)
        {
            return InternalCompile(expression);
        }

        /// <summary>
        /// Does the actual compilation
        /// </summary>
        /// <param name="expression">The expression to compile.</param>
        /// <returns>A new instance of <see cref="IExpressionItem"/> representing the parsed expression.</returns>
        protected IExpressionItem InternalCompile(string expression)
        {
            IExpressionItem exr;
            if (expression == null || expression == string.Empty)
            {
                throw new ExpressionException(string.Empty, 0);
            }
            char[] cti = (expression + '\0').ToCharArray();

            unsafe
            {
                fixed (char* start = &cti[0])
                {
                    char* exp = start;

                    try
                    {
                        Expression e = new Expression(ref exp, this);

                        if (*exp != '\0')
                        {
                            throw new RawExpressionException(exp);
                        }
                        exr = e.Optimize();
                    }
                    catch (RawExpressionException re)
                    {
                        int ipos = (int)(re.Expression - start);
                        throw new ExpressionException(expression, ipos);
                    }
                }
            }

            return exr;
        }
    }

    internal class RawExpressionException : Exception
    {
        public unsafe char* Expression;
        public unsafe RawExpressionException(char* p) : base("Expression parse error")
        {
            this.Expression = p;
        }
    }
}
