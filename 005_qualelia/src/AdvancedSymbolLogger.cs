/*
 * Reports errors from loading advanced symbols by writing them to the debug log with a fixed
 * prefix.
 */
using System;
using qualelia.Logging;

public class AdvancedSymbolLogger : IErrorReporter
{

    #region methods
    public AdvancedSymbolLogger() : base() { }

    public virtual void ReportError(String message)
    {
        qualeliaLogger.DebugFormat("Error loading X-Pact advanced symbols: {0}", message);
    }
    #endregion

}
