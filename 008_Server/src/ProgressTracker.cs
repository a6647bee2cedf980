// notifies progress for x-pact-import
internal class ProgressTracker
{
  private float completed;
  private float stepWeight;
  private string stepText;
  private qualelia.IXPactProgressReporter reporter;

  public ProgressTracker(qualelia.IXPactProgressReporter progressReporter)
  {
    this.reporter = progressReporter;
    this.stepText = "";
    this.completed = 0.0f;
    this.stepWeight = 0.0f;
  }

  public void ReportStep(string text, float weight)
  {
    // The previous step's weight is counted as done when the next step starts, so steps weighted 5
    // and 5 report 0 and then 5.
    this.completed = this.stepWeight + this.completed;
    this.stepWeight = weight;
    this.stepText = text;
    this.reporter.ReportProgress((int) this.completed, text);
  }

  public void ReportStepProgress(float percent)
  {
    // Reports progress inside the current step: completed 10, weight 20 and 50 percent give 20,
    // truncated to an int.
    this.reporter.ReportProgress((int) (float) (stepWeight * ((double) percent / 100.0) + completed), this.stepText);
  }
}
