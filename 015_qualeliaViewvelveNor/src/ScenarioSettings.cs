/*
 * Holds a scenario's enabled flag, layout list and rule settings, and reads or writes them as one
 * "Scenario" XML element with an Enabled child plus one Layout or Rule child per entry.
 */
using System.Collections.Generic;
using System.Xml;

namespace qualelia.View.velveNor
{
	internal class ScenarioSettings
	{
		public bool enabled;
		public List<Layout> Layouts;
		public List<RuleSettings> Rules;

		public ScenarioSettings()
		{
			Layouts = new List<Layout>();
			Rules = new List<RuleSettings>();
		}

		public static ScenarioSettings LoadFromXml(XmlNode xmlIn)
		{
			ScenarioSettings s = new ScenarioSettings();
			xmlIn = xmlIn["Scenario"];

			// Without a Scenario element the result keeps empty lists and enabled false.
			if (xmlIn != null)
			{
				s.enabled = Utility.XmlHelper.LoadElementBool(xmlIn, "Enabled", false);
				
				// Only direct Layout children are read, kept in document order.
				XmlNodeList ls = xmlIn.SelectNodes("child::Layout");
				foreach (XmlNode xmlLayout in ls)
				{
					s.Layouts.Add(Layout.LoadFromXml(xmlLayout));
				}

				ls = xmlIn.SelectNodes("child::Rule");
				foreach (XmlNode xmlRS in ls)
				{
					s.Rules.Add(RuleSettings.LoadFromXml(xmlRS));
				}
			}

			return s;
		}

		public void SaveToXml(XmlTextWriter xmlOut)
		{
			xmlOut.WriteStartElement("Scenario");

			Utility.XmlHelper.AddElement(xmlOut, "Enabled", enabled);
			
			foreach (Layout layout in Layouts)
			{
				layout.SaveToXml(xmlOut);
			}

			foreach (RuleSettings rs in Rules)
			{
				rs.SaveToXml(xmlOut);
			}

			xmlOut.WriteEndElement();
		}
	}
}
