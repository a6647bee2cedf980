/*
 * Models a serializable board device that builds a primary link and an output link for each of up
 * to four link slots, unless the base reports the board as fixed. Getters expose hardware details
 * kept in protected fields. The express-card flag decides both the fixed-board answer and the
 * image index, 13 or 49.
 */
using System;
using System.Collections;
using System.Windows.Forms;

[global::System.Serializable]
public partial class FobDevice2 : ComponentBase, IStartStop
{
	protected int[] memLength;

	protected int boardClk;

	protected object flashLock;

	protected string deviceId;

	protected bool bHeader32MbitAvailable;

	protected bool bIsExpressCard;

	protected int supportedIlsClasses;

	public override bool IsFixedBoard => !bIsExpressCard;

	public override int ImageIndex
	{
		get
		{
			if (!bIsExpressCard)
			{
				return 13;
			}
			return 49;
		}
	}

	protected override string DefaultName => "qualeliaFOB-D";

	public bool SupportsIls => supportedIlsClasses > 0;

	public int SupportedIlsClasses => supportedIlsClasses;

	public int[] MemLength => memLength;

	public int BoardClk => boardClk;

	public string DeviceId => deviceId;

	public bool Header32MbitAvailable => bHeader32MbitAvailable;

	public bool IsExpressCard => bIsExpressCard;

	public FobDevice2(ModuleHost host, IoConfig config, int linkCount)
		: base(host, config, "FOBD", linkCount)
	{
		// This replaces whatever links list the base constructor set up, so only the pairs added
		// below remain.
		links = new ArrayList(4);
		if (!IsFixed())
		{
			// A count below zero or above four becomes four, so both -1 and 7 produce four link
			// pairs.
			if (linkCount < 0 || linkCount > 4)
			{
				linkCount = 4;
			}
			for (int i = 0; i < linkCount; i++)
			{
				links.Add(new FobLink2(i, this, LinkDirection.Primary));
				outputLinks.Add(new FobOutputLink(i, this));
			}
		}
	}

	public BoardInfo CreateInfo()
	{
		// The board info is built from the shared key provider, this device's id and the stored
		// board clock.
		return new BoardInfo(IoConfig.SharedKeyProvider, this.id, boardClk);
	}

	public virtual void ClearLinks()
	{
		this.RemoveLinkModules(null, true);
	}
}
