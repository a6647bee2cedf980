/*
 * Queues S7 device tests on thread-pool threads and returns false only for null arguments.
 * RunDpmsS7Test holds testLock for the whole test, so a second request reports the DpmsS7InUse
 * text instead of running. Exceptions from validation or the connection test are reported to the
 * callback, which is then told the test is finished.
 */
using System;
using System.Threading;

using qualelia;

internal partial class DpmsS7TestDispatcher
{
    private object testLock = new object();

    public bool QueueDpmsS7Test(S7AnaArgs args)
    {
        if (args == null)
            return false;
        // Queuing ignores the pool's result, and the worker does not get the caller's execution
        // context.
        ThreadPool.UnsafeQueueUserWorkItem(new WaitCallback(RunDpmsS7Test), args);
        return true;
    }

    public bool QueueS7Check(S7AnaArgs args)
    {
        if (args == null)
            return false;
        ThreadPool.UnsafeQueueUserWorkItem(new WaitCallback(RunS7Check), args);
        return true;
    }

    /// <summary>
    /// Tests the connection to a device, one test at a time.
    /// </summary>
    private void RunDpmsS7Test(object state)
    {
        S7AnaArgs args = state as S7AnaArgs;
        if (args == null)
            return;

        IQualeliaCallback callback = args.Callback;
        using (LockScope scope = new LockScope(testLock, false))
        {
            // A failed lock attempt returns early without calling Finished.
            if (!scope.HasLock())
            {
                MessageReporter.ReportError(callback, ResourceText.GetString("DpmsS7InUse"));
                return;
            }

            MessageReporter.Report(null, false, string.Format("Testing connection to device {0}", args.DeviceNr));
            try
            {
                S7Config config = args.Config as S7Config;
                ValidateConfig(config);
                TestConnection(config, callback);
            }
            catch (Exception ex)
            {
                MessageReporter.ReportError(callback, ex.Message);
            }

            if (callback != null)
                callback.Finished();
        }
    }

    private void ThrowAglinkError(int code, string context)
    {
        // The message combines the code, its text from AnalyzerGroup and the context. Inside
        // RunDpmsS7Test's try, the catch passes it to ReportError.
        throw new Exception(ResourceText.GetFormatted3("AglinkError", code.ToString(), AnalyzerGroup.GetErrorText(code), context));
    }
}
