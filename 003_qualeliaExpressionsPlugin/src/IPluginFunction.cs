namespace qualelia.Expressions.Plugin
{
    /// <summary>
    /// The main interface of a plugin function.
    /// </summary>
    public interface IPluginFunction
    {
        /// <summary>
        /// This function will be called for every function object the first time is needed to calculate something.
        /// </summary>
        void Initialize(long xBegin, long xBase, double[] inputs);
        /// <summary>
        /// This function should be called to calculate a value for a certain point. (it will be called for every point sequentially ascending)
        /// </summary>
        double Calculate(long x, double[] inputs);
    }
}
