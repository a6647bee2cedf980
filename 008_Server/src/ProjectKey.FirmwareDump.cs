// The firmware dump of a CP1616 card (written from its callers). The card is a device that is not here:
// there is no firmware memory to dump, so no file is written.

partial class ProjectKey
{
	/// <summary>Writes the firmware dump of card nKey to the file; false when the card gives none.</summary>
	public bool WriteTo(string fileName)
	{
		CpLog.Info("No firmware dump of CP1616 {0} available for {1}", nKey, fileName);
		return false;
	}
}
