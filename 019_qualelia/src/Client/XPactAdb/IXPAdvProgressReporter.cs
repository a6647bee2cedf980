/*
 * Callback contract for phased progress: start a phase, then report progress.
 */
namespace qualelia.Client.XPactAdb
{
    interface IXPAdvProgressReporter
    {
        void StartPhase(string phase, int phaseSize);
        void UpdateProgress(int progress);
    }
}
