/*
 * LabelSettings holds the stored settings of one label, an id, text, an axis flag and dynamic
 * value settings, with cloning and XML load and save. Label keeps its own clone of those settings
 * together with a DynValue configured from them, and advancing a label updates that value at a
 * time reference. Because Label works only on clones, later edits to the settings object passed in
 * do not affect an existing label.
 */
using System.Windows.Forms;
using qualelia.Client.View;
using qualelia.Client.Data;
using qualelia.View.Utility;
using System.Drawing;
using System.Xml;
namespace qualelia.View.FFT
{
	internal class LabelSettings
	{
		public int id;
		DynValueSettings dynSettings;
		public DynValueSettings DynSettings { get { return dynSettings; } set { dynSettings = value; } }
		string text;
		public string Text { get { return text; } set { text = value; } }
		bool showAxis;
		public bool ShowAxis { get { return showAxis; } set { showAxis = value; } }
		public LabelSettings()
		{
			// Minus one marks an id that has not been assigned; the dynamic value starts from
			// DynValueSettings(1).
			id = -1;
			text = "";
			showAxis = false;
			dynSettings = new DynValueSettings(1);
		}

		public LabelSettings Clone()
		{
			LabelSettings ret = new LabelSettings();
			ret.id = id;
			ret.text = text;
			ret.showAxis = showAxis;
			ret.dynSettings = dynSettings.Clone();
			// A clone never keeps a default value of zero; it is replaced by 1.
			if (ret.dynSettings.DefaultValue == 0)
				ret.dynSettings.DefaultValue = 1;
			return ret;
		}

		public void SaveToXml(XmlTextWriter xmlOut)
		{
			xmlOut.WriteStartElement("Label");
			XmlHelper.AddElement(xmlOut, "showAxis", showAxis);
			XmlHelper.AddElement(xmlOut, "text", text);
			XmlHelper.AddElement(xmlOut, "id", id);
			dynSettings.SaveToXml(xmlOut);
			xmlOut.WriteEndElement();
		}

		public static LabelSettings LoadFromXml(XmlNode node)
		{
			LabelSettings ls = new LabelSettings();
			ls.showAxis = XmlHelper.LoadElementBool(node, "showAxis", ls.showAxis);
			ls.text = XmlHelper.LoadElementString(node, "text", ls.text);
			// Missing elements keep the defaults, and the dynamic settings read from the same
			// node.
			ls.id = XmlHelper.LoadElementInt(node, "id", -1);
			ls.dynSettings.LoadFromXml(node);
			return ls;
		}
	}

	internal class Label
	{
		public Label(LabelSettings settings, DelayProvider provider)
		{
			dynVal = new DynValue();
			ApplySettings(settings, provider);
		}

		public void Dispose(DelayProvider provider)
		{
			// The provider must be the one the value was configured with so it can be removed from
			// it.
			dynVal.Remove(provider);
		}

		public void ApplySettings(LabelSettings newSettings, DelayProvider provider)
		{
			// Cloning gives the label its own copy, so the caller keeps ownership of newSettings.
			settings = newSettings.Clone();
			dynVal.ApplyConfiguration(settings.DynSettings, provider, -1);
		}

		public void SaveToXml(XmlTextWriter xmlOut) { settings.SaveToXml(xmlOut); }

		public LabelSettings SettingsClone() { return settings.Clone(); }

		DynValue dynVal;
		LabelSettings settings;
		public int Id { get { return settings.id; } }
		public string ChannelId { get { return dynVal.ChannelId; } }
		public double CurrentValue { get { return dynVal.CurrentValue; } }
		public string Text { get { return settings.Text; } }
		public bool ShowAxis { get { return settings.ShowAxis; } }

		public int prevRow;
		public Rectangle rText;
		public Point pStart;
		public Point pEnd;

		public void Advance(long timeRef)
		{
			dynVal.UpdateValue(timeRef);
		}

		public void HideAxis()
		{
			// Changes only the label's private copy; the next ApplySettings overwrites it.
			settings.ShowAxis = false;
		}
	}


}
