/*
 * Imports a text scope setup file into an IoConfig. The constructor consumes lines up to a version
 * marker and throws if none is found. Read then continues from that reader position and hands each
 * line to the module, channel or trigger parser. ImportModule replaces any unlocked module that
 * has the same number and refuses locked ones. TriggerSpec turns one bracketed section into a
 * trigger expression string. The file also holds the main part of PaduModule, whose Timebase
 * setter derives the link cycle and link timebase, plus two link classes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using qualelia;
using qualelia.Logging;
using qualelia.Utility;

internal partial class ScopeFileReader
{
	/// <summary>
	/// One "Device_" line: after '=' come at least six tab-separated fields: number, type code,
	/// name, PADU number, active flag and timebase.
	/// </summary>
	private class ModuleSpec
	{
		public int ModuleNr;

		public DeviceType ModType;

		public string Name;

		public int PaduNr;

		public bool Active;

		public int Timebase;

		[return: MarshalAs(UnmanagedType.U1)]
		public bool TryParseModule(string line)
		{
			if (string.IsNullOrEmpty(line) || !line.StartsWith("Device_"))
			{
				return false;
			}
			int pos = line.IndexOf('=');
			// An '=' must exist and must be neither the first nor the last character.
			if (pos <= 0 || pos == line.Length - 1)
			{
				return false;
			}
			string[] parts = line.Substring(pos + 1).Split('\t');
			if (parts.Length < 6)
			{
				return false;
			}
			if (!int.TryParse(parts[0], out ModuleNr))
			{
				return false;
			}
			int typeCode;
			if (!int.TryParse(parts[1], out typeCode))
			{
				return false;
			}
			// Maps the file's type codes to device types, for example 10 to Padu16M. Codes 7 to 9
			// and any other unlisted code reject the line.
			switch (typeCode)
			{
			case 1:
				ModType = DeviceType.Padu8M;
				break;
			case 2:
				ModType = DeviceType.Padu8ICP;
				break;
			case 3:
				ModType = DeviceType.Padu8;
				break;
			case 4:
				ModType = DeviceType.Padu16;
				break;
			case 5:
				ModType = DeviceType.Padu32;
				break;
			case 6:
				ModType = DeviceType.Sm64;
				break;
			case 10:
				ModType = DeviceType.Padu16M;
				break;
			default:
				return false;
			}
			Name = parts[2];
			if (!int.TryParse(parts[3], out PaduNr))
			{
				return false;
			}
			// Inactive modules are rejected, so Active is always true whenever this method returns
			// true.
			Active = parts[4] == "1";
			if (!Active)
			{
				return false;
			}
			if (!int.TryParse(parts[5], out Timebase))
			{
				return false;
			}
			// The file's timebase is multiplied by 10, so 100 in the file becomes 1000.
			Timebase = Timebase * 10;
			return true;
		}
	}

	private class ChannelSpec
	{
		public SignalId Id;

		public string Name;

		public string Comment;

		public double Min;

		public double Max;

		public double Range0Min;

		public double Range0Max;

		public double Range1Min;

		public double Range1Max;

		public string Unit;

		public double Gain;

		public double Filter;

		[return: MarshalAs(UnmanagedType.U1)]
		public bool TryParseChannel(string line)
		{
			// The prefix "Channel " is eight characters long. The signal id text therefore lies
			// between index 8 and the '='.
			if (string.IsNullOrEmpty(line) || !line.StartsWith("Channel "))
			{
				return false;
			}
			int pos = line.IndexOf('=');
			if (pos <= 0 || pos == line.Length - 1)
			{
				return false;
			}
			bool valid = false;
			string idText = line.Substring(8, pos - 8);
			Id = SignalId.Parse(idText, out valid, false);
			if (!valid)
			{
				return false;
			}
			string[] parts = line.Substring(pos + 1).Split('\t');
			if (parts.Length < 2)
			{
				return false;
			}
			Name = parts[0];
			Comment = parts[1];
			// Digital channels need only a name and a comment.
			if (Id.Digital)
			{
				return true;
			}
			// Analog lines need at least 11 fields. Fields 2–7 are max/min pairs with max first,
			// fields 8 and 9 are not read, and field 10 is the unit. Gain and filter in fields 11
			// and 12 are optional. With 11 or 12 fields the method returns true and leaves them at
			// 0.
			if (parts.Length < 11)
			{
				return false;
			}
			// The invariant culture makes '.' the decimal separator whatever the system locale is.
			if (!double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out Max))
			{
				return false;
			}
			if (!double.TryParse(parts[3], NumberStyles.Float, CultureInfo.InvariantCulture, out Min))
			{
				return false;
			}
			if (!double.TryParse(parts[4], NumberStyles.Float, CultureInfo.InvariantCulture, out Range0Max))
			{
				return false;
			}
			if (!double.TryParse(parts[5], NumberStyles.Float, CultureInfo.InvariantCulture, out Range0Min))
			{
				return false;
			}
			if (!double.TryParse(parts[6], NumberStyles.Float, CultureInfo.InvariantCulture, out Range1Max))
			{
				return false;
			}
			if (!double.TryParse(parts[7], NumberStyles.Float, CultureInfo.InvariantCulture, out Range1Min))
			{
				return false;
			}
			Unit = parts[10];
			if (parts.Length < 13)
			{
				return true;
			}
			if (!double.TryParse(parts[11], NumberStyles.Float, CultureInfo.InvariantCulture, out Gain))
			{
				return false;
			}
			if (!double.TryParse(parts[12], NumberStyles.Float, CultureInfo.InvariantCulture, out Filter))
			{
				return false;
			}
			return true;
		}
	}

	private class TriggerSpec
	{
		public string Name;

		public string Comment;

		public string Expression;

		private Dictionary<string, string> values;

		public TriggerSpec()
		{
			values = new Dictionary<string, string>();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool TryParseTrigger(LineCountingStreamReader reader, ref string line, IoConfig config)
		{
			// All three strings are reset first, so a line that is not a trigger leaves them
			// empty.
			Name = "";
			Comment = "";
			Expression = "";
			if (line == null || !line.StartsWith("[Triggers."))
			{
				return false;
			}
			values.Clear();
			// Reads key=value lines up to the next line starting with '[' or the end of the file.
			// line is left on that header, which is why Read uses continue instead of reading
			// another line after a trigger.
			line = reader.ReadLine();
			while (line != null && !line.StartsWith("["))
			{
				int pos = line.IndexOf('=');
				if (pos > 0)
				{
					string key = line.Substring(0, pos);
					// Only the value is trimmed, so a key written as "Name =" is stored with its
					// trailing space.
					string value = line.Substring(pos + 1).Trim();
					// Dictionary.Add throws ArgumentException on a repeated key. This happens
					// before the try block, so it is not caught here.
					values.Add(key, value);
				}
				line = reader.ReadLine();
			}
			// A missing key or a bad number inside this block is swallowed. The method still
			// returns true, and Expression stays empty if the failure comes before it is assigned.
			try
			{
				Name = values["Name"];
				Comment = values["Descr"];
				int count = int.Parse(values["Count"]);
				if (count == 0)
				{
					return true;
				}
				int previousMode = 0;
				bool groupOpen = false;
				StringBuilder expression = new StringBuilder();
				// Events are read from Event#0 up to Event#(count-1). Each needs at least eight
				// tab fields: signal name, an unread field, kind, slope, level, constant, mode and
				// delay. Fewer fields return true with Expression still empty.
				for (int i = 0; i < count; i++)
				{
					string eventText = values["Event#" + i.ToString()];
					string[] parts = eventText.Split('\t');
					if (parts.Length < 8)
					{
						return true;
					}
					string signal = "[" + parts[0] + "]";
					int kind = int.Parse(parts[2]);
					int slope = int.Parse(parts[3]);
					// Slope 0 becomes -1, slope 2 becomes 0, and any other value is kept.
					if (slope == 0)
					{
						slope = -1;
					}
					else if (slope == 2)
					{
						slope = 0;
					}
					string level = parts[4];
					string constant = parts[5];
					int mode = int.Parse(parts[6]);
					// The mode chooses the joiner before each event after the first. Example:
					// events A, B, C, D with modes 0, 1, 2, 0 produce "A OR (B AND C) OR D". Mode
					// 1 after mode 0 opens the group, mode 2 adds AND, and mode 0 after mode 2
					// closes the group.
					if (i != 0)
					{
						if (mode == 0)
						{
							if (previousMode == 2)
							{
								expression.Append(") OR ");
								groupOpen = false;
							}
							else
							{
								expression.Append(" OR ");
							}
						}
						else if (mode == 1)
						{
							if (previousMode == 0)
							{
								expression.Append(" OR (");
								groupOpen = true;
							}
							else
							{
								expression.Append(" AND ");
							}
						}
						else if (mode == 2)
						{
							expression.Append(" AND ");
						}
					}
					previousMode = mode;
					string delayText = parts[7];
					double delay = 0.0;
					// The number before the first space is the delay, for example 5 from "5 smp".
					// Without a space, or when parsing fails, the delay is 0.
					int spacePos = delayText.IndexOf(' ');
					if (spacePos > 0)
					{
						double.TryParse(delayText.Substring(0, spacePos), NumberStyles.Float, CultureInfo.InvariantCulture, out delay);
					}
					// A delay given in samples is scaled by the signal's Timebase / 1e7, so "5
					// smp" with a Timebase of 1000 gives 0.0005. The lookup uses the bracketed
					// name. If no signal is found, the delay stays 5 unscaled.
					if (delayText.EndsWith("smp"))
					{
						SignalBase signalObject = config.GetSignalByName(signal);
						if (signalObject != null)
						{
							delay = delay * signalObject.Timebase / 1e7;
						}
					}
					// Kinds 0 to 3 append one function call each, and any other kind appends
					// nothing. Level and constant are inserted as raw text. The change-rate call
					// passes the delay third and "0" fourth.
					switch (kind)
					{
					case 0:
						expression.AppendFormat("TriggerEdge({0}, {1}, {2}, {3})", signal, level, slope, delay.ToString(CultureInfo.InvariantCulture));
						break;
					case 1:
						expression.AppendFormat("TriggerLevel({0}, {1}, {2}, {3})", signal, level, slope, delay.ToString(CultureInfo.InvariantCulture));
						break;
					case 2:
						expression.AppendFormat("TriggerConstant({0}, {1}, {2}, {3})", signal, level, constant, delay.ToString(CultureInfo.InvariantCulture));
						break;
					case 3:
						expression.AppendFormat("TriggerChangeRate({0}, {1}, {2}, {3})", signal, level, delay.ToString(CultureInfo.InvariantCulture), "0");
						break;
					}
				}
				if (groupOpen)
				{
					expression.Append(")");
				}
				Expression = expression.ToString();
			}
			catch (Exception)
			{
			}
			return true;
		}
	}

	/// <summary>
	/// Shared by the constructor and Read, so the header scan's position decides where Read starts.
	/// </summary>
	private LineCountingStreamReader reader;

	/// <summary>
	/// Selects between a message box and a log entry when a locked module blocks an import.
	/// </summary>
	private bool showMessages;

	public ScopeFileReader(LineCountingStreamReader reader, [MarshalAs(UnmanagedType.U1)] bool showMessages)
	{
		this.reader = reader;
		this.showMessages = showMessages;
		// The header scan consumes every line up to and including the marker line.
		if (!IsScopeSetupFile())
		{
			throw new Exception(Localizer.GetString("InvalidScopeSetupFile"));
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	private bool IsScopeSetupFile()
	{
		string line = reader.ReadLine();
		while (line != null)
		{
			if (line.StartsWith("selleTro Version"))
			{
				return true;
			}
			line = reader.ReadLine();
		}
		return false;
	}

	/// <summary>
	/// Returns null when a locked module already has this number, and leaves that module in place.
	/// Otherwise any existing module with the number is removed, and the new module is configured
	/// and returned for the caller to add.
	/// </summary>
	private ModuleBase ImportModule(IoConfig config, ModuleSpec spec)
	{
		ModuleBase module = config.CreateModule(spec.ModType);
		ModuleBase existing = config.GetModule(spec.ModuleNr);
		if (existing != null)
		{
			if (existing.Locked)
			{
				string message = Localizer.Format("ErrIELockedModule", spec.ModuleNr.ToString(), spec.Name);
				if (showMessages)
				{
					MessageBox.Show(null, message, "Import", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				else
				{
					qualeliaLogger.Log(Level.Exception, message);
				}
				return null;
			}
			config.RemoveModule(existing);
		}
		module.ModuleNr = spec.ModuleNr;
		module.Name = spec.Name;
		module.Enabled = spec.Active;
		// FOB-M modules also get the PADU number as their device address and their own FOB-M
		// timebase.
		FobMModuleBase fobModule = module as FobMModuleBase;
		if (fobModule != null)
		{
			fobModule.DeviceAddress = spec.PaduNr;
			fobModule.FobMTimebase = spec.Timebase;
		}
		module.Timebase = spec.Timebase;
		return module;
	}
}
/// <summary>
/// Validation delegates to the owning module's CanApply and CanRevert. The cast throws
/// InvalidCastException if the owner is not a PaduModule.
/// </summary>
[Serializable]
public class ModuleLink2 : FobLinkItem, ComponentBase2
{
	public ModuleLink2(ModuleBase owner, string name, LinkDirection direction)
		: base(owner, name, direction)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool IsSimpleTrigger(SignalLink link, ref string message)
	{
		// Only a type test; message is left unchanged.
		return link is SimpleTrigger;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool ValidateAnalogLink(SignalLink link)
	{
		ModuleBase linkedModule = link.module;
		return ((PaduModule)module).CanApply(linkedModule);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool ValidateDigitalLink(SignalLink link)
	{
		ModuleBase linkedModule = link.module;
		return ((PaduModule)module).CanRevert(linkedModule);
	}
}
[Serializable]
public partial class PaduModule : ModuleBase, IConfigurable3, IValidationRules
{
	public class SubModuleInfo
	{
		public string Name;

		public string ModuleTemplate;

		public DeviceType ModType;

		public SubModuleInfo(string name, string moduleTemplate, DeviceType modType)
		{
			Name = name;
			ModuleTemplate = moduleTemplate;
			ModType = modType;
		}
	}

	public static ConfigProvider ModuleConfigProvider;

	/// <summary>
	/// Filled with ten entries by the static constructor. GetModuleTemplate searches it.
	/// </summary>
	public static SubModuleInfo[] SubModulesList;

	/// <summary>
	/// linkTimebase and linkMode are derived only in the Timebase setter; assigning LinkTimebase or
	/// LinkMode has no effect.
	/// </summary>
	protected int linkTimebase;

	protected MessageCycleTime linkMode;

	protected string ipAddress;

	protected List<ModuleBase> subModules;

	protected DeviceConfig devConfig;

	public override int Timebase
	{
		get
		{
			return timebase;
		}
		set
		{
			// The value is clamped to 500..10,000,000. Up to 10000 the link timebase equals the
			// value, and the cycle is chosen below 1000, below 8000, or otherwise. Above 10000 the
			// smallest divider is searched that brings value / divider to 50000 or less. The
			// timebase is then rounded down to linkTimebase * divider. Example: 120000 tries 2
			// (60000) and then 3 (40000), which keeps 120000. 100001 gives 50000 with divider 2
			// and becomes 100000.
			value = Math.Max(500, Math.Min(value, 10000000));
			if (value <= 10000)
			{
				linkTimebase = value;
				if (linkTimebase < 1000)
				{
					linkMode = MessageCycleTime.Msg05_50usec;
				}
				else if (linkTimebase < 8000)
				{
					linkMode = MessageCycleTime.Msg06_100usec;
				}
				else
				{
					linkMode = MessageCycleTime.Msg18_800usec;
				}
			}
			else
			{
				linkMode = MessageCycleTime.Msg18_800usec;
				linkTimebase = value;
				int divider = 1;
				while (linkTimebase > 50000)
				{
					divider = divider + 1;
					linkTimebase = value / divider;
				}
				value = linkTimebase * divider;
			}
			timebase = value;
			// Any assignment, including the reassignment at the end of LoadFromXml, marks the
			// module as using its own timebase.
			useGlobalTimebase = false;
		}
	}

	public override bool HasSubModules
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return true;
		}
	}

	[ValueName("FobFastModule.LinkMode")]
	[RefreshProperties(RefreshProperties.All)]
	public virtual MessageCycleTime LinkMode
	{
		get
		{
			return linkMode;
		}
		set
		{
		}
	}

	[RefreshProperties(RefreshProperties.All)]
	[ValueName("FobFastModule.LinkTimebase")]
	public virtual int LinkTimebase
	{
		get
		{
			return linkTimebase;
		}
		set
		{
		}
	}

	/// <summary>
	/// null is stored as an empty string.
	/// </summary>
	[ValueName("PaduSit.IpAddress")]
	public string IpAddress
	{
		get
		{
			return ipAddress;
		}
		set
		{
			if (value == null)
			{
				value = string.Empty;
			}
			ipAddress = value;
		}
	}

	public virtual List<ModuleBase> SubModules
	{
		get
		{
			return subModules;
		}
	}

	public DeviceConfig DeviceConfiguration
	{
		get
		{
			return devConfig;
		}
	}

	static PaduModule()
	{
		SubModulesList = new SubModuleInfo[10];
		SubModulesList[0] = new SubModuleInfo("qualeliaPADU-S-IT-16", "qualeliaPADU-S-IT-16", DeviceType.PaduSitCpu);
		SubModulesList[1] = new SubModuleInfo("qualeliaMS16xAI-10V", "qualeliaMS16xAI-10V", DeviceType.qualeliaMS_16_AI_10V);
		SubModulesList[2] = new SubModuleInfo("qualeliaMS16xAI-20mA", "qualeliaMS16xAI-20mA", DeviceType.qualeliaMS_16_AI_20mA);
		SubModulesList[3] = new SubModuleInfo("qualeliaMS8xAI-110VAC", "qualeliaMS8xAI-110VAC", DeviceType.qualeliaMS_8_AI_110V);
		SubModulesList[4] = new SubModuleInfo("qualeliaMS3xAI-1A/100A (2xADC)", "qualeliaMS3xAI-1A-100A (2xADC)", DeviceType.qualeliaMS_3_AI_100A);
		SubModulesList[5] = new SubModuleInfo("qualeliaMS8xICP", "qualeliaMS8xICP", DeviceType.qualeliaMS_8_ICP);
		SubModulesList[6] = new SubModuleInfo("qualeliaMS16xDI-24V", "qualeliaMS16xDI-24V", DeviceType.qualeliaMS_16_DI_24V);
		SubModulesList[7] = new SubModuleInfo("qualeliaMS16xDI-220V", "qualeliaMS16xDI-220V", DeviceType.qualeliaMS_16_DI_220V);
		SubModulesList[8] = new SubModuleInfo("qualeliaMS32xDI-24V", "qualeliaMS32xDI-24V", DeviceType.qualeliaMS_32_DI_24V);
		SubModulesList[9] = new SubModuleInfo("qualeliaMS-eCAT", "qualeliaMS-eCAT", DeviceType.ProSit);
	}

	/// <summary>
	/// Adds the IpAddress descriptor, then calls SetMode(1) on every entry. The cast requires every
	/// descriptor in the collection to be a LockedPropertyDescriptor.
	/// </summary>
	public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
	{
		PropertyDescriptorCollection ownProperties = TypeDescriptor.GetProperties(this, attributes, true);
		PropertyDescriptorCollection properties = base.GetProperties(attributes);
		PropertyDescriptor ipAddressProperty = ownProperties["IpAddress"];
		properties.Add(new LockedPropertyDescriptor(ipAddressProperty, bLocked));
		for (int i = 0; i < properties.Count; i++)
		{
			((LockedPropertyDescriptor)properties[i]).SetMode(1);
		}
		return properties;
	}

	public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
	{
		// The visible widths add up to 1.0 (0.78 + 0.12 + 0.1). The Source column has width 0, as
		// in the digital columns (0.92 + 0.08).
		ColumnDescriptor[] columns = new ColumnDescriptor[4];
		columns[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.78f);
		columns[1] = new ColumnDescriptor("RawDataTypeString", "DataType", EditorKind.ComboAllRawDataTypeEdit, 0.12f);
		columns[2] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.1f);
		columns[3] = new ColumnDescriptor("Source", "Source", EditorKind.ReadOnlyTextEdit, 0f, 0, true);
		return columns;
	}

	public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
	{
		ColumnDescriptor[] columns = new ColumnDescriptor[3];
		columns[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.92f);
		columns[1] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.08f);
		columns[2] = new ColumnDescriptor("Source", "Source", EditorKind.ReadOnlyTextEdit, 0f, 0, true);
		return columns;
	}

	/// <summary>
	/// Returns the template of the first entry with a matching type, or "unknown" if there is none.
	/// </summary>
	public static string GetModuleTemplate(DeviceType modType)
	{
		foreach (SubModuleInfo info in SubModulesList)
		{
			if (info.ModType == modType)
			{
				return info.ModuleTemplate;
			}
		}
		return "unknown";
	}

	/// <summary>
	/// Starts with one primary link whose signal arrays are empty. LoadFromXml sizes them from the
	/// saved counts.
	/// </summary>
	protected override void CreateLinks()
	{
		ModuleLink2 link = new ModuleLink2(this, string.Empty, LinkDirection.Primary);
		link.Analog = new AnalogSignal5[0];
		link.Digital = new DigitalSignal5[0];
		links = new ModuleLink2[1];
		links[0] = link;
	}

	/// <summary>
	/// IpAddress and the SubModules element are always written, even when there are no sub-modules.
	/// Signal counts are written only when includeSignals is set. Each sub-module writes its own
	/// element.
	/// </summary>
	protected override XmlElement SaveToXml(XmlDocument doc, [MarshalAs(UnmanagedType.U1)] bool includeSignals, [MarshalAs(UnmanagedType.U1)] bool extended)
	{
		XmlElement element = base.SaveToXml(doc, includeSignals, extended);
		XmlHelper.AddElement(element, "IpAddress", ipAddress);
		if (includeSignals)
		{
			XmlHelper.AddElement(element, "NrAnalogSignals", links[0].Analog.Length);
			XmlHelper.AddElement(element, "NrDigitalSignals", links[0].Digital.Length);
		}
		XmlElement subModulesElement = doc.CreateElement("SubModules");
		element.AppendChild(subModulesElement);
		foreach (ModuleBase subModule in subModules)
		{
			subModulesElement.AppendChild(subModule.CreateXmlElement(doc, includeSignals));
		}
		return element;
	}

	/// <summary>
	/// Each sub-module child is created from its ModuleType, and unknown types are skipped. It is
	/// loaded, passed to CanApply, and added to the configuration.
	/// </summary>
	protected override void LoadFromXml(XmlNode node, int version, [MarshalAs(UnmanagedType.U1)] bool extended, [MarshalAs(UnmanagedType.U1)] bool includeSignals)
	{
		IpAddress = XmlHelper.LoadElementString(node, "IpAddress", ipAddress);
		XmlNode subModulesNode = node["SubModules"];
		if (subModulesNode != null)
		{
			foreach (XmlNode subModuleNode in subModulesNode.ChildNodes)
			{
				int moduleType = XmlHelper.LoadElementInt(subModuleNode, "ModuleType");
				ModuleBase subModule = config.CreateModule((DeviceType)moduleType);
				if (subModule == null)
				{
					continue;
				}
				subModule.LoadXml(subModuleNode, version, includeSignals);
				CanApply(subModule);
				config.AddModule(subModule);
			}
		}
		if (includeSignals)
		{
			// The counts default to the current array lengths, so a node without them leaves the
			// sizes as they are.
			int analogCount = XmlHelper.LoadElementInt(node, "NrAnalogSignals", links[0].Analog.Length);
			ResizeAnalogSignals(0, analogCount, 10000);
			int digitalCount = XmlHelper.LoadElementInt(node, "NrDigitalSignals", links[0].Digital.Length);
			ResizeDigitalSignals(0, digitalCount, 10000);
		}
		base.LoadFromXml(node, version, extended, includeSignals);
		// Runs the current timebase through the setter again, so clamping, rounding and the
		// derived link fields follow whatever value the base load left.
		Timebase = timebase;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	protected override bool IsSimulated()
	{
		return false;
	}

	internal override void SerializeSettings([MarshalAs(UnmanagedType.U1)] bool store, SettingsSerializer serializer)
	{
		base.SerializeSettings(store, serializer);
		// ipAddress is exchanged under settings id 56.
		serializer.Exchange(store, 56, ref ipAddress, ipAddress, 100);
	}
}
/// <summary>
/// A plain signal link used as a trigger link type. PaduSitCpuModule builds its link from it, and
/// ModuleLink2.IsSimpleTrigger tests for it.
/// </summary>
[Serializable]
public class SimpleTrigger : SignalLink
{
	public SimpleTrigger(ModuleBase owner, string name, LinkDirection direction)
		: base(owner, name, direction)
	{
	}
}
