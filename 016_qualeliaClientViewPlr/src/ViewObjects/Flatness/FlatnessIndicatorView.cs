/*
 * Declares orientation and drawing-style enums plus two interfaces, one for a channel name and id
 * pair, one for highlight state, validity and channel name.
 */
using DevExpress.XtraEditors.Controls;

namespace qualelia.Client.View.Plr.ViewObjects.Flatness
{
	internal enum Alignment
	{ 
		horizontal,
		vertical
	}

	internal enum Style
	{ 
		bars, 
		dots, 
		lines
	}

	#region interfaces
	internal interface IControlSignalsEntry
	{
		string ChannelName { get; set; }
		string ChannelId { get; set; }
	}
	
	internal interface IHighlightable
	{
		bool Highlighted { get; set; }
		bool Valid { get; }
		string ChannelName { get; }
	}

	#endregion
}
