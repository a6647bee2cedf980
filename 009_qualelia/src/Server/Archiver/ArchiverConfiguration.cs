/*
 * Holds the archiver settings and reads and writes them as XML. The settings are a list of named
 * profiles, an array of recording levels and an optional QdrLevel. Each level carries a signal
 * list, start and stop triggers, timing limits, a file configuration, and video and text channels.
 * Saving writes a Version attribute on the root. Loading reads that version and passes it to every
 * level loader, which picks the older or newer parsing rules from it. Profiles are loaded before
 * levels because level signals refer to profiles by name and are resolved through GetProfile.
 * IsSame methods compare two configurations structurally, and the status classes at the end are
 * plain data holders.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using System.Collections.Generic;

using qualelia.IoConfiguration;
using qualelia.Utility;

namespace qualelia.Server.Archiver
{
	#region ArchiverLevelConfiguration

	/// <summary>
	/// Settings for one recording level. Instances are filled either by the constructors, which
	/// apply defaults, or by LoadFromXml, which overlays file values on those defaults.
	/// </summary>
	[Serializable()]
	public class ArchiverLevelConfiguration
	{
		#region Members
		//general
		protected bool active;
		protected bool locked;
		protected string name;
		/// <summary>
		/// Holds ArchiverSignal items, each pointing to a Profile object of the owning
		/// ArchiverConfiguration. SaveToXml writes only the profile's name, and LoadFromXml
		/// resolves that name back to an object.
		/// </summary>
		protected ArrayList signals;

		protected TimeSpan maxRecordTime;

		protected TimeSpan preTriggerTime;
		protected TimeSpan postTriggerTime;
		protected TimeSpan startTriggerDeadTime;
		protected bool unconditionalStart;
		protected bool unconditionalStop;

		protected TriggerConfiguration startTrigger;
		protected TriggerConfiguration stopTrigger;

		protected TriggerHandlingMode startTriggerHandlingMode;
		/// <summary>
		/// The property setter caps this at 10, while the constructor assigns its default of 3
		/// directly.
		/// </summary>
		protected int extensionLimit;

		/// <summary>
		/// The property setter keeps this within 2 to 10.
		/// </summary>
		protected int maxOverlappedFiles;

		protected ArchiverFileConfiguration fileConfig;

		/// <summary>
		/// The constructor sets 0 for the first level and -1 for the others; LoadFromXml also falls
		/// back to -1 when the element is missing.
		/// </summary>
		protected int defaultProfileIndex;

		protected bool tempDisabled = false;

		//flushinterval
		protected int flushInterval = -10;//default -10 seconds

		protected bool preTriggerInMemory = false;

		protected List<VideoTriggerChannelConfiguration> videoChannels;
		/// <summary>
		/// Initialized here and again in the constructor, so every constructor path starts with an
		/// empty list.
		/// </summary>
		protected List<ArchiverTextChannel> textChannels = new List<ArchiverTextChannel>();

		protected SignalId pauseSignal = SignalId.Unassigned;

		#endregion

		#region Properties
		public bool Active
		{
			get
			{
				return active;
			}
			set
			{
				active = value;
			}
		}
		public bool Locked
		{
			get
			{
				return locked;
			}
			set
			{
				locked = value;
			}
		}
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}
		public ArrayList Signals
		{
			get
			{
				return signals;
			}
			set
			{
				signals = value;
			}
		}
		public List<ArchiverTextChannel> TextChannels
		{
			get
			{
				return textChannels;
			}
			set
			{
				textChannels = value;
			}
		}
		public TimeSpan MaxRecordTime
		{
			get
			{
				return maxRecordTime;
			}
			set
			{
				maxRecordTime = value;
			}
		}
		public TimeSpan PreTriggerTime
		{
			get
			{
				return preTriggerTime;
			}
			set
			{
				preTriggerTime = value;
			}
		}
		public TimeSpan PostTriggerTime
		{
			get
			{
				return postTriggerTime;
			}
			set
			{
				postTriggerTime = value;
			}
		}
		public TimeSpan StartTriggerDeadTime
		{
			get
			{
				return startTriggerDeadTime;
			}
			set
			{
				startTriggerDeadTime = value;
			}
		}
		public bool UnconditionalStart
		{
			get
			{
				return unconditionalStart;
			}
			set
			{
				unconditionalStart = value;
			}
		}
		public bool UnconditionalStop
		{
			get
			{
				return unconditionalStop;
			}
			set
			{
				unconditionalStop = value;
			}
		}
		public TriggerConfiguration StartTrigger
		{
			get
			{
				return startTrigger;
			}
			set
			{
				startTrigger = value;
			}
		}
		public TriggerConfiguration StopTrigger
		{
			get
			{
				return stopTrigger;
			}
			set
			{
				stopTrigger = value;
			}
		}
		public TriggerHandlingMode StartTriggerHandlingMode
		{
			get
			{
				return startTriggerHandlingMode;
			}
			set
			{
				startTriggerHandlingMode = value;
			}
		}
		/// <summary>
		/// Only an upper bound is applied: 15 becomes 10, while 0 or -1 pass through unchanged.
		/// </summary>
		public int ExtensionLimit
		{
			get
			{
				return extensionLimit;
			}
			set
			{
				extensionLimit = Math.Min(value, 10);
			}
		}
		public ArchiverFileConfiguration FileConfig
		{
			get
			{
				return fileConfig;
			}
			set
			{
				fileConfig = value;
			}
		}
		public int MaxOverlappedFiles
		{
			get
			{
				return maxOverlappedFiles;
			}
			set
			{
				// The cap is applied first and the floor second, so 12 becomes 10 and 1 becomes 2.
				maxOverlappedFiles = Math.Min(value, 10);
				maxOverlappedFiles = Math.Max(2, maxOverlappedFiles);
			}
		}
		public int DefaultProfileIndex
		{
			get
			{
				return defaultProfileIndex;
			}
			set
			{
				defaultProfileIndex = value;
			}
		}
		/// <summary>
		/// Neither SaveToXml nor IsSame reads this flag, so it neither persists nor affects
		/// comparisons.
		/// </summary>
		public virtual bool TempDisabled
		{
			get
			{
				return tempDisabled;
			}
			set
			{
				tempDisabled = value;
			}
		}
		public int FlushInterval
		{
			get
			{
				return flushInterval;
			}
			set
			{
				flushInterval = value;
			}
		}
		public bool PreTriggerInMemory
		{
			get
			{
				return preTriggerInMemory;
			}
			set
			{
				preTriggerInMemory = value;
			}
		}
		/// <summary>
		/// There is no setter; callers change the list's contents, and LoadFromXml appends to and
		/// sorts the list created by the constructor.
		/// </summary>
		public List<VideoTriggerChannelConfiguration> VideoChannels
		{
			get
			{
				return videoChannels;
			}
		}
		public SignalId PauseSignal
		{
			get
			{
				return pauseSignal;
			}
			set
			{
				pauseSignal = value;
			}
		}
		#endregion

		#region Constructors

		/// <summary>
		/// Sets defaults for a level at zero-based position index. The name is a space followed by
		/// index+1, so index 0 gives " 1". Both triggers are unconditional with zero pre and post
		/// times, and the stop trigger is switched to a falling edge.
		/// </summary>
		public ArchiverLevelConfiguration(int index)
		{
			name = " " + (index + 1).ToString();
			active = true;
			locked = false;
			tempDisabled = false;

			signals = new ArrayList(64);

			maxRecordTime = TimeSpan.FromMinutes(10);

			preTriggerTime = TimeSpan.FromSeconds(0);
			postTriggerTime = TimeSpan.FromSeconds(0);
			startTriggerDeadTime = TimeSpan.FromSeconds(0);
			unconditionalStart = true;
			unconditionalStop = true;

			startTrigger = new TriggerConfiguration();
			stopTrigger = new TriggerConfiguration();
			stopTrigger.Type = TriggerType.FallingEdge;

			startTriggerHandlingMode = TriggerHandlingMode.Ignore;
			extensionLimit = 3;

			maxOverlappedFiles = 2;

			// The file configuration is created with the same index as the level.
			fileConfig = new ArchiverFileConfiguration(index);

			defaultProfileIndex = (index == 0) ? 0 : -1;

			flushInterval = -10;
			preTriggerInMemory = false;

			textChannels = new List<ArchiverTextChannel>();
			videoChannels = new List<VideoTriggerChannelConfiguration>(4);
			pauseSignal = SignalId.Unassigned;
		}

		/// <summary>
		/// Chains to the defaults constructor and then, when ioConfig is given, fills in I/O data.
		/// For index 0 with a non-null ioConfig, config must be non-null and should already contain
		/// the "As is" profile; the ArchiverConfiguration constructor adds it before creating
		/// levels.
		/// </summary>
		public ArchiverLevelConfiguration(int index, CIoConfig ioConfig, ArchiverConfiguration config)
			: this(index)
		{
			if (ioConfig == null)
				return;

			//add all IO signals to the first level and 
			//populate infofields with technostring info

			//fill first level with all present IO signals
			if (index == 0)
			{
				// GetProfile matches names case-insensitively; each signal of level 0 gets this
				// profile.
				Profile asis = config.GetProfile("As is");
				signals.Clear();

				// Only signals marked Valid are added, with each module's analog signals before
				// its digital ones, in module order.
				foreach (CModule module in ioConfig.Modules)
				{
					foreach (CSignal sig in module.Analog)
						if (sig.Valid)
							signals.Add(new ArchiverSignal(sig.Id, asis));
					foreach (CSignal sig in module.Digital)
						if (sig.Valid)
							signals.Add(new ArchiverSignal(sig.Id, asis));
				}
			}

			//add all technostring section infos
			for (int ts = 0; ts < ioConfig.TechnoConfig.Technostrings.Count; ts++)
			{
				// Runs for every level, not only the first. Each section of each technostring adds
				// an info field named technostring name, dot, section name: technostring "A" with
				// section "B" gives "A.B". Entries that are not CTechnostringConfig are skipped.
				CTechnostringConfig ctc = ioConfig.TechnoConfig.Technostrings[ts] as CTechnostringConfig;
				if (ctc != null)
				{
					for (int s = 0; s < ctc.Sections.Count; s++)
					{
						CTechnostringConfig.CTechnostringSection ctcs = (CTechnostringConfig.CTechnostringSection)ctc.Sections[s];
						string fieldName = ctc.Name + "." + ctcs.Name;
						fileConfig.InfoFields.Add(fieldName);
					}
				}
			}
		}

		#endregion

		#region Methods

		#region serialization
		/// <summary>
		/// Writes one ArchiverLevelConfiguration element. TimeSpans are written as tick counts,
		/// booleans as "1"/"0", enums as their integer values and trigger levels in invariant
		/// format. LoadFromXml expects these element names and formats for the current Version, so
		/// renaming or reformatting an element here requires a matching change there.
		/// </summary>
		public virtual void SaveToXml(XmlWriter xmlOut)
		{
			xmlOut.WriteStartElement(nameof(ArchiverLevelConfiguration));
			xmlOut.WriteAttributeString("Name", name);
			xmlOut.WriteElementString("Active", active ? "1" : "0");
			xmlOut.WriteElementString("Locked", locked ? "1" : "0");
			xmlOut.WriteElementString("MaximumFileTime", maxRecordTime.Ticks.ToString());
			xmlOut.WriteElementString("FlushInterval", flushInterval.ToString());
			xmlOut.WriteElementString("PauseSignal", pauseSignal.ToString());

			xmlOut.WriteStartElement("StartTrigger");
			xmlOut.WriteElementString("Unconditional", unconditionalStart ? "1" : "0");
			xmlOut.WriteElementString("PreTriggerTime", preTriggerTime.Ticks.ToString());
			xmlOut.WriteElementString("TriggerSignal", startTrigger.TriggerSignal.ToString());
			xmlOut.WriteElementString("TriggerType", ((int)startTrigger.Type).ToString());
			// NI is the invariant number format, so the decimal separator stays a point whatever
			// the machine's culture.
			xmlOut.WriteElementString("TriggerLevel", startTrigger.Level.ToString(ArchiverConfiguration.NI));
			xmlOut.WriteElementString("ReOccurenceHandling", ((int)startTriggerHandlingMode).ToString());
			xmlOut.WriteElementString("ExtensionLimit", extensionLimit.ToString());
			xmlOut.WriteElementString("MaxOverlappedFiles", maxOverlappedFiles.ToString());

			xmlOut.WriteElementString("UsePeriodic", startTrigger.UsePeriodicTrigger ? "1" : "0");
			xmlOut.WriteElementString("PeriodicPeriod", startTrigger.PeriodicTrigger.PeriodMinutes.ToString());
			xmlOut.WriteElementString("PeriodicStartHours", startTrigger.PeriodicTrigger.StartHours.ToString());
			xmlOut.WriteElementString("PeriodicStartMinutes", startTrigger.PeriodicTrigger.StartMinutes.ToString());
			xmlOut.WriteElementString("PeriodicTriggerAtStart", startTrigger.PeriodicTrigger.TriggerAtStart ? "1" : "0");

			xmlOut.WriteElementString("PreTriggerInMemory", preTriggerInMemory ? "1" : "0");
			xmlOut.WriteElementString("StartTriggerDeadTime", StartTriggerDeadTime.Ticks.ToString());

			XmlHelper.AddElement(xmlOut, "UseTriggerPool", startTrigger.UseTriggerPool);
			// The trigger pool writes its own content inside the StartTrigger element, after
			// UseTriggerPool.
			startTrigger.TriggerPool.SaveToXml(xmlOut);
			xmlOut.WriteEndElement();

			xmlOut.WriteStartElement("StopTrigger");
			xmlOut.WriteElementString("Unconditional", unconditionalStop ? "1" : "0");
			xmlOut.WriteElementString("PostTriggerTime", postTriggerTime.Ticks.ToString());
			xmlOut.WriteElementString("TriggerSignal", stopTrigger.TriggerSignal.ToString());
			xmlOut.WriteElementString("TriggerType", ((int)stopTrigger.Type).ToString());
			xmlOut.WriteElementString("TriggerLevel", stopTrigger.Level.ToString(ArchiverConfiguration.NI));
			xmlOut.WriteElementString("UseTechno", stopTrigger.UseTechno ? "1" : "0");
			xmlOut.WriteElementString("Technostring", stopTrigger.Technostring);

			XmlHelper.AddElement(xmlOut, "UseTriggerPool", stopTrigger.UseTriggerPool);
			stopTrigger.TriggerPool.SaveToXml(xmlOut);
			xmlOut.WriteEndElement();

			//save default config as backup
			fileConfig.SaveToXml(xmlOut, "FileConfiguration");

			//save signal list
			xmlOut.WriteStartElement("Signals");
			// The Count attribute is informational; LoadFromXml walks the Signal child nodes
			// instead of reading it.
			xmlOut.WriteAttributeString("Count", signals.Count.ToString());
			foreach (ArchiverSignal sig in signals)
			{
				xmlOut.WriteStartElement("Signal");
				xmlOut.WriteElementString("Id", sig.SignalId.ToString());
				// Only the profile name is stored; on load, an unknown name causes the signal to
				// be skipped.
				xmlOut.WriteElementString("Profile", sig.Profile.Name);
				xmlOut.WriteEndElement();
			}
			xmlOut.WriteEndElement();

			xmlOut.WriteElementString("DefaultProfileIndex", defaultProfileIndex.ToString());

			//save video channels
			xmlOut.WriteStartElement("VideoChannels");
			foreach (VideoTriggerChannelConfiguration item in videoChannels)
			{
				item.SaveToXml(xmlOut);
			}
			xmlOut.WriteEndElement();

			//save TextChannels
			xmlOut.WriteStartElement("TextChannels");
			// Only each text channel's section name is persisted, and LoadFromXml rebuilds the
			// channel from it.
			foreach (var item in textChannels)
			{
				xmlOut.WriteStartElement("TextChannel");
				xmlOut.WriteElementString("Name", item.SectionName);
				xmlOut.WriteEndElement();
			}
			xmlOut.WriteEndElement();

			xmlOut.WriteEndElement();
		}

		/// <summary>
		/// Overlays file values on this instance's current values. The expected caller is
		/// ArchiverConfiguration.LoadFromXml, after profiles are loaded so signal profile names
		/// resolve. Elements read through XmlHelper with a default keep the current value when
		/// absent. The version argument switches between text and tick formats (above 3), enum
		/// names and integers (7 and up), and enables newer sections (above 8, 10 and 11).
		/// </summary>
		public virtual void LoadFromXml(ArchiverConfiguration archConfig, XmlNode levelNode, int version)
		{
			//level node may be null if no such element in configuration
			//in that case default (Only IO signals) will be used

			XmlAttribute attrib;
			string value;	//string so we can parse other types easier

			// A missing Name attribute yields an empty name rather than the constructor's default.
			attrib = levelNode.Attributes["Name"];
			if (attrib != null)
				Name = attrib.Value;
			else
				Name = "";

			Active = XmlHelper.LoadElementBool(levelNode, "Active", true);

			Locked = XmlHelper.LoadElementBool(levelNode, "Locked", false);

			// From version 4 on the value is a tick count; older files store TimeSpan text such as
			// "00:10:00". When the element is empty, the 10-minute default remains.
			value = XmlHelper.LoadElementString(levelNode, "MaximumFileTime", "");
			if (value.Length > 0)
			{
				if (version > 3)
					MaxRecordTime = TimeSpan.FromTicks(long.Parse(value));
				else
					MaxRecordTime = TimeSpan.Parse(value);
			}

			flushInterval = XmlHelper.LoadElementInt(levelNode, "FlushInterval", flushInterval);
			// The default passed is the current pause signal's string form, so a missing element
			// parses back to the same value.
			pauseSignal = SignalId.Parse(XmlHelper.LoadElementString(levelNode, "PauseSignal", pauseSignal.ToString()));

			XmlNode nod = levelNode["StartTrigger"];
			unconditionalStart = XmlHelper.LoadElementBool(nod, "Unconditional", true);
			value = XmlHelper.LoadElementString(nod, "PreTriggerTime", "");
			if (value.Length > 0)
			{
				if (version > 3)
					PreTriggerTime = TimeSpan.FromTicks(long.Parse(value));
				else
					PreTriggerTime = TimeSpan.Parse(value);
			}

			value = XmlHelper.LoadElementString(nod, "TriggerSignal");
			if (value.Length > 0)
				startTrigger.TriggerSignal = SignalId.Parse(value);

			// Before version 7 the enum was written by name and is parsed with Enum.Parse; from
			// version 7 on it is an integer cast to the enum.
			value = XmlHelper.LoadElementString(nod, "TriggerType");
			if (value.Length > 0)
				if (version < 7)
					startTrigger.Type = (TriggerType)Enum.Parse(typeof(TriggerType), value);
				else
					startTrigger.Type = (TriggerType)int.Parse(value);

			// Old files are parsed with double.Parse in the current culture; newer ones go through
			// XmlHelper with a default of 0.
			if (version <= 3)
			{
				//conversion from string to double does not work for a pda v. 1.5 configfile!
				value = XmlHelper.LoadElementString(nod, "TriggerLevel");
				startTrigger.Level = double.Parse(value);
			}
			else
			{
				startTrigger.Level = XmlHelper.LoadElementDouble(nod, "TriggerLevel", 0d);
			}

			value = XmlHelper.LoadElementString(nod, "ReOccurenceHandling");
			if (value.Length > 0)
				if (version < 7)
					startTriggerHandlingMode = (TriggerHandlingMode)Enum.Parse(typeof(TriggerHandlingMode), value);
				else
					startTriggerHandlingMode = (TriggerHandlingMode)int.Parse(value);

			// Assigning through the properties reapplies the clamping, so a stored
			// MaxOverlappedFiles of 1 loads as 2.
			ExtensionLimit = XmlHelper.LoadElementInt(nod, "ExtensionLimit", ExtensionLimit);
			MaxOverlappedFiles = XmlHelper.LoadElementInt(nod, "MaxOverlappedFiles", MaxOverlappedFiles);

			//note: the following fields were obligatory since 5.0b13 (version 6), are optional since 7.1 (version 9!) (older 7.0 b3 have version 8 but dont have them...)
			if (version > 8)
			{
				// For version 8 and below the periodic settings keep whatever the
				// TriggerConfiguration constructor set.
				startTrigger.UsePeriodicTrigger = XmlHelper.LoadElementBool(nod, "UsePeriodic", startTrigger.UsePeriodicTrigger);
				startTrigger.PeriodicTrigger.PeriodMinutes = XmlHelper.LoadElementInt(nod, "PeriodicPeriod", startTrigger.PeriodicTrigger.PeriodMinutes);
				startTrigger.PeriodicTrigger.StartHours = XmlHelper.LoadElementInt(nod, "PeriodicStartHours", startTrigger.PeriodicTrigger.StartHours);
				startTrigger.PeriodicTrigger.StartMinutes = XmlHelper.LoadElementInt(nod, "PeriodicStartMinutes", startTrigger.PeriodicTrigger.StartMinutes);
				startTrigger.PeriodicTrigger.TriggerAtStart = XmlHelper.LoadElementBool(nod, "PeriodicTriggerAtStart", startTrigger.PeriodicTrigger.TriggerAtStart);
			}

			// A missing element turns this off rather than keeping the current value.
			PreTriggerInMemory = XmlHelper.LoadElementBool(nod, "PreTriggerInMemory", false);
			StartTriggerDeadTime = XmlHelper.LoadElementTimeSpan(nod, "StartTriggerDeadTime", StartTriggerDeadTime);

			startTrigger.UseTriggerPool = XmlHelper.LoadElementBool(nod, "UseTriggerPool", startTrigger.UseTriggerPool);
			// The pool reads its content from the StartTrigger node, mirroring where SaveToXml
			// wrote it.
			startTrigger.TriggerPool.LoadFromXml(nod, version);

			nod = levelNode["StopTrigger"];
			unconditionalStop = XmlHelper.LoadElementBool(nod, "Unconditional", true);
			value = XmlHelper.LoadElementString(nod, "PostTriggerTime");
			if (value.Length > 0)
			{
				if (version > 3)
					PostTriggerTime = TimeSpan.FromTicks(long.Parse(value));
				else
					PostTriggerTime = TimeSpan.Parse(value);
			}

			value = XmlHelper.LoadElementString(nod, "TriggerSignal");
			if (value.Length > 0)
				stopTrigger.TriggerSignal = SignalId.Parse(value);

			value = XmlHelper.LoadElementString(nod, "TriggerType");
			if (value.Length > 0)
				if (version < 7)
					stopTrigger.Type = (TriggerType)Enum.Parse(typeof(TriggerType), value);
				else
					stopTrigger.Type = (TriggerType)int.Parse(value);

			if (version <= 3)
			{
				//conversion from string to double does not work for a pda v. 1.5 configfile!
				value = XmlHelper.LoadElementString(nod, "TriggerLevel");
				stopTrigger.Level = double.Parse(value);
			}
			else
			{
				stopTrigger.Level = XmlHelper.LoadElementDouble(nod, "TriggerLevel", 0d);
			}

			// A missing UseTechno element disables technostring use.
			stopTrigger.UseTechno = XmlHelper.LoadElementBool(nod, "UseTechno", false);
			stopTrigger.Technostring = XmlHelper.LoadElementString(nod, "Technostring");

			stopTrigger.UseTriggerPool = XmlHelper.LoadElementBool(nod, "UseTriggerPool", stopTrigger.UseTriggerPool);
			stopTrigger.TriggerPool.LoadFromXml(nod, version);

			//archive file names config
			FileConfig.LoadFromXml(levelNode["FileConfiguration"], version);

			//signal list
			Hashtable htSignals = new Hashtable();
			XmlNode sigNode = levelNode["Signals"];
			SignalId signalId;
			Profile profile;
			string profileName;
			string key;
			ArchiverSignal archSig;
			// Signals are appended to the existing list, which is empty for a level built with the
			// index-only constructor. A duplicate Id is dropped, with the first occurrence winning
			// through the hashtable keyed by the Id string. An entry whose profile name does not
			// resolve is skipped.
			foreach (XmlNode sNode in sigNode.ChildNodes)
			{
				signalId = SignalId.Parse(XmlHelper.LoadElementString(sNode, "Id"));
				profileName = XmlHelper.LoadElementString(sNode, "Profile");
				profile = archConfig.GetProfile(profileName);
				if (profile != null)
				{
					key = signalId.ToString();
					if (htSignals[key] == null)
					{
						archSig = new ArchiverSignal(signalId, profile);
						signals.Add(archSig);
						htSignals.Add(key, archSig);
					}
				}
				else
				{
					//it's not an error, because maybe it's a videochannel (pp32)
				}
			}

			//default profile
			if (version > 2)
				defaultProfileIndex = XmlHelper.LoadElementInt(levelNode, "DefaultProfileIndex", -1);

			//videotrigger channel
			if (version > 10)
			{
				// Read only for version 11 and later. Each child is loaded, appended and then
				// sorted, so the list order follows the channel type's ordering rather than file
				// order; IsSame compares channels by position, so this order matters.
				XmlNode node = levelNode["VideoChannels"];
				if (node != null)
				{
					foreach (XmlNode item in node.ChildNodes)
					{
						var conf = new VideoTriggerChannelConfiguration();
						conf.LoadFromXml(item, version);
						videoChannels.Add(conf);
					}
					videoChannels.Sort();
				}
			}

			//text channels
			if (version > 11)
			{
				// Read only for version 12 and later. Children with an empty or missing Name are
				// skipped, and the list is sorted before use.
				XmlNode node = levelNode["TextChannels"];
				if (node != null)
				{
					foreach (XmlNode item in node.ChildNodes)
					{
						string str = XmlHelper.LoadElementString(item, "Name", null);
						if (!string.IsNullOrEmpty(str))
						{
							textChannels.Add(new ArchiverTextChannel(str));
						}
					}
					textChannels.Sort();
				}
			}
		}

		#endregion

		/// <summary>
		/// Compares the levels field by field and returns false at the first difference. Signals
		/// are compared in order by SignalId and profile name only, and names are compared
		/// case-sensitively. Trigger, file, video and text channel settings use their own IsSame.
		/// TempDisabled is not compared.
		/// </summary>
		public virtual bool IsSame(ArchiverLevelConfiguration level)
		{
			if (level == null)
				return false;

			//signal list
			if (Signals.Count != level.Signals.Count)
				return false;

			for (int i = 0; i < Signals.Count; i++)
			{
				ArchiverSignal asig1 = (ArchiverSignal)Signals[i];
				ArchiverSignal asig2 = (ArchiverSignal)level.Signals[i];
				if (asig1.SignalId != asig2.SignalId)
					return false;
				if (asig1.Profile.Name != asig2.Profile.Name)
					return false;
			}

			if (Name != level.Name)
				return false;
			if (Active != level.Active)
				return false;
			if (Locked != level.Locked)
				return false;
			if (FlushInterval != level.FlushInterval)
				return false;


			if (MaxRecordTime != level.MaxRecordTime)
				return false;
			if (PreTriggerTime != level.PreTriggerTime)
				return false;
			if (PostTriggerTime != level.PostTriggerTime)
				return false;
			if (StartTriggerDeadTime != level.StartTriggerDeadTime)
				return false;
			if (UnconditionalStart != level.UnconditionalStart)
				return false;
			if (UnconditionalStop != level.UnconditionalStop)
				return false;

			if (!StartTrigger.IsSame(level.StartTrigger))
				return false;
			if (StartTriggerHandlingMode != level.StartTriggerHandlingMode)
				return false;
			if (!StopTrigger.IsSame(level.StopTrigger))
				return false;
			if (ExtensionLimit != level.ExtensionLimit)
				return false;
			if (MaxOverlappedFiles != level.MaxOverlappedFiles)
				return false;
			if (!FileConfig.IsSame(level.FileConfig))
				return false;

			if (DefaultProfileIndex != level.DefaultProfileIndex)
				return false;
			if (PreTriggerInMemory != level.PreTriggerInMemory)
				return false;
			if (PauseSignal != level.PauseSignal)
				return false;

			if (VideoChannels.Count != level.VideoChannels.Count)
				return false;
			for (int i = 0; i < VideoChannels.Count; i++)
			{
				if (!VideoChannels[i].IsSame(level.VideoChannels[i]))
					return false;
			}

			if (TextChannels.Count != level.TextChannels.Count)
				return false;
			for (int i = 0; i < TextChannels.Count; i++)
			{
				if (!TextChannels[i].IsSame(level.TextChannels[i]))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Returns name.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Default names contain a leading space, for example " 2".
			return name;
		}

		#endregion
	}

	#endregion

	#region ArchiverConfiguration

	/// <summary>
	/// The complete archiver setup, consisting of profiles, levels and an optional QdrLevel, with
	/// XML load and save and structural comparison.
	/// </summary>
	[Serializable]
	public class ArchiverConfiguration
	{

		#region Constants

		/// <summary>
		/// Written into every saved file's Version attribute; level and QdrLevel loaders compare
		/// the loaded number against thresholds to choose parsing rules.
		/// </summary>
		static readonly int Version = 15;	//2.5.1.0/rel: 5; 2.6.0.0: 8; 2.8.0.0: 9; 2.9.0.0: 10 7.4.0: 13; 7.8: 14; 8.0 15


		#endregion
		#region Static Members

		public static System.Globalization.NumberFormatInfo NI = System.Globalization.NumberFormatInfo.InvariantInfo;

		#endregion

		#region Members
		/// <summary>
		/// Public array that AddLevel and RemoveLevel replace as a whole, so a reference taken
		/// earlier keeps pointing at the old array.
		/// </summary>
		public ArchiverLevelConfiguration[] Levels;
		public QdrLevelConfiguration QdrLevel;
		/// <summary>
		/// Contains Profile objects; the constructor and LoadFromXml both make sure an "As is"
		/// profile is present.
		/// </summary>
		public ArrayList Profiles;
		#endregion

		#region Constructors

		/// <summary>
		/// "As is" is added before the levels are built because level 0 looks it up. With a null
		/// ioConfig, as LoadFromXml uses, the single level has no signals and no info fields.
		/// </summary>
		public ArchiverConfiguration(CIoConfig ioConfig)
		{
			Profiles = new ArrayList(4);
			Profile prof = new Profile("As is", true);
			Profiles.Add(prof);

			//we start off with one level
			Levels = new ArchiverLevelConfiguration[1];
			for (int i = 0; i < Levels.Length; i++)
				Levels[i] = new ArchiverLevelConfiguration(i, ioConfig, this);

			QdrLevel = null;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Copies the levels into an array one element longer and builds the new level with index
		/// equal to the old length. With 2 levels the new one gets index 2, the name " 3" and
		/// default profile index -1. Only index 0 receives I/O signals, so an added level starts
		/// without signals unless the array was empty; each added level still gets the technostring
		/// info fields.
		/// </summary>
		public ArchiverLevelConfiguration AddLevel(CIoConfig ioConfig)
		{
			ArchiverLevelConfiguration[] newLevels = new ArchiverLevelConfiguration[Levels.Length + 1];
			Levels.CopyTo(newLevels, 0);

			ArchiverLevelConfiguration config =
				new ArchiverLevelConfiguration(newLevels.Length - 1, ioConfig, this);

			newLevels[newLevels.Length - 1] = config;
			Levels = newLevels;

			return config;
		}

		/// <summary>
		/// Array.IndexOf finds the level, by reference as far as this code shows, and returns false
		/// when it is absent. The remaining levels are copied around the gap: removing index 1 of 3
		/// copies element 0, then element 2 into slot 1. The remaining levels keep their names.
		/// </summary>
		public bool RemoveLevel(ArchiverLevelConfiguration level)
		{
			int index = Array.IndexOf(Levels, level);
			if (index < 0)
				return false;

			ArchiverLevelConfiguration[] newLevels =
				new ArchiverLevelConfiguration[Levels.Length - 1];

			if (index != 0)
				Array.Copy(Levels, 0, newLevels, 0, index);
			if (index != Levels.Length - 1)
				Array.Copy(Levels, index + 1, newLevels, index, Levels.Length - index - 1);

			Levels = newLevels;

			return true;
		}

		/// <summary>
		/// Case-insensitive match that returns the first profile found, or null when none matches.
		/// </summary>
		public Profile GetProfile(string name)
		{
			foreach (Profile prof in Profiles)
				if (String.Compare(prof.Name, name, true) == 0)
					return prof;
			return null;
		}

		#region Serialization

		/// <summary>
		/// Builds the XML in memory without an XML declaration, as the counterpart of
		/// DeserializeFromXml. Close flushes the writer, which must happen before the builder is
		/// read.
		/// </summary>
		public string SerializeToXml()
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = false;
			settings.Encoding = Encoding.UTF8;
			StringBuilder sb = new StringBuilder(64 * 1024);
			XmlWriter sWriter = XmlWriter.Create(sb, settings);
			SaveToXml(sWriter);
			sWriter.Close();
			return sb.ToString();
		}

		/// <summary>
		/// Writes an indented document with an XML declaration to the file, replacing any existing
		/// content.
		/// </summary>
		public void SaveToXml(string fileName)
		{
			XmlTextWriter sWriter = new XmlTextWriter(fileName, Encoding.UTF8);
			sWriter.Formatting = Formatting.Indented;
			sWriter.WriteStartDocument();
			SaveToXml(sWriter);
			sWriter.WriteEndDocument();
			sWriter.Flush();
			sWriter.Close();
		}

		/// <summary>
		/// Element layout: the root carries Version, followed by Profiles, ArchiverLevels and, when
		/// present, QDR. LoadFromXml requires the first two.
		/// </summary>
		public void SaveToXml(XmlWriter xmlOut)
		{
			xmlOut.WriteStartElement("ArchiverConfiguration");

			//save version
			xmlOut.WriteAttributeString("Version", Version.ToString());

			//save profiles
			xmlOut.WriteStartElement("Profiles");
			xmlOut.WriteAttributeString("Count", Profiles.Count.ToString());
			foreach (Profile prof in Profiles)
				prof.SaveToXml(xmlOut);
			xmlOut.WriteEndElement();

			//save archiver levels
			xmlOut.WriteStartElement("ArchiverLevels");
			// As with signals, the loader sizes the level array from the child node count, not
			// from this attribute.
			xmlOut.WriteAttributeString("Count", Levels.Length.ToString());
			foreach (ArchiverLevelConfiguration level in Levels)
				level.SaveToXml(xmlOut);
			xmlOut.WriteEndElement();

			//qdr
			if (QdrLevel != null)
			{
				xmlOut.WriteStartElement("QDR");
				QdrLevel.SaveToXml(xmlOut);
				xmlOut.WriteEndElement();
			}
			xmlOut.WriteEndElement();
		}



		/// <summary>
		/// With the resolver cleared, external entities and DTDs referenced by the input are not
		/// fetched while parsing.
		/// </summary>
		public static ArchiverConfiguration DeserializeFromXml(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(xml);
			return LoadFromXml(doc);
		}

		/// <summary>
		/// Whitespace nodes are dropped so that child node counts and indexes in LoadFromXml match
		/// the stored elements. The reader is closed in finally whether or not parsing throws.
		/// </summary>
		public static ArchiverConfiguration LoadFromXml(string fileName)
		{
			XmlTextReader sReader = null;
			try
			{
				sReader = new XmlTextReader(fileName);
				sReader.WhitespaceHandling = WhitespaceHandling.None;
				sReader.XmlResolver = null;
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(sReader);
				return LoadFromXml(doc);
			}
			finally
			{
				if (sReader != null)
					sReader.Close();
			}
		}

		/// <summary>
		/// Starts from a configuration built with a null ioConfig and replaces its profiles and
		/// levels with file data. A missing root, Profiles or ArchiverLevels element throws
		/// InvalidArchiverConfigurationException with the parent node name and the missing member.
		/// A missing Version attribute reads as 0, which selects the oldest parsing rules.
		/// </summary>
		public static ArchiverConfiguration LoadFromXml(XmlDocument doc)
		{
			int i;
			ArchiverConfiguration config = new ArchiverConfiguration(null);
			XmlNode nod, nodParent;

			nodParent = doc["ArchiverConfiguration"];
			if (nodParent == null)
				throw new InvalidArchiverConfigurationException("ArchiverConfiguration", "");

			//load version
			int version = ReadIntAttribute(nodParent, "Version");

			//load profiles
			nod = nodParent["Profiles"];
			if (nod == null)
				throw new InvalidArchiverConfigurationException(nodParent.Name, "Profiles");
			// Profiles are rebuilt from the file, and "As is" is appended at the end if the file
			// lacks it, so level signals referring to it can resolve.
			config.Profiles.Clear();
			foreach (XmlNode child in nod.ChildNodes)
				config.Profiles.Add(Profile.LoadFromXml(child));
			if (config.GetProfile("As is") == null)
				config.Profiles.Add(new Profile("As is", true));

			//load archiver levels
			nod = nodParent["ArchiverLevels"];
			if (nod == null)
				throw new InvalidArchiverConfigurationException(nodParent.Name, "ArchiverLevels");

			// Each level starts from index-based defaults and then loads its node. Position i in
			// the file becomes Levels[i] and supplies the index used for defaults such as the file
			// configuration.
			config.Levels = new ArchiverLevelConfiguration[nod.ChildNodes.Count];
			for (i = 0; i < nod.ChildNodes.Count; i++)
			{
				ArchiverLevelConfiguration level = new ArchiverLevelConfiguration(i);
				level.LoadFromXml(config, nod.ChildNodes[i], version);
				config.Levels[i] = level;
			}

			//qdr loading
			nod = nodParent["QDR"];
			if (nod != null)
				config.QdrLevel = QdrLevelConfiguration.LoadFromXml(config, nod, version);
			else
				config.QdrLevel = null;

			return config;
		}

		/// <summary>
		/// Returns 0 when the attribute is missing; Int32.Parse throws on non-numeric text.
		/// </summary>
		public static int ReadIntAttribute(XmlNode node, string attribName)
		{
			XmlAttribute attrib = node.Attributes[attribName];
			if (attrib == null)
				return 0;
			else
				return Int32.Parse(attrib.Value);
		}

		#endregion

		#region same

		/// <summary>
		/// Profiles are compared by name regardless of order, levels by position, and QdrLevel must
		/// be null on both sides or report IsSame.
		/// </summary>
		public bool IsSame(ArchiverConfiguration config)
		{
			if (config == null)
				return false;

			if (!AreProfilesSame(config)) return false;
			if (Levels.Length != config.Levels.Length) return false;
			for (int i = 0; i < Levels.Length; i++)
			{
				if (!Levels[i].IsSame(config.Levels[i]))
					return false;
			}

			// When only the other side has a QdrLevel, the configurations differ; when this side
			// has one, QdrLevel.IsSame receives the other value, possibly null.
			if (QdrLevel != null ||
				config.QdrLevel != null)
			{
				if (QdrLevel != null)
				{
					if (!QdrLevel.IsSame(config.QdrLevel))
						return false;
				}
				else
				{
					//one of the two objects is null
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Requires equal counts and then looks up each of this side's profiles by name in the
		/// other, so order is ignored: ["As is","Fast"] matches ["Fast","As is"]. Because
		/// GetProfile ignores case, names differing only in case also match.
		/// </summary>
		public bool AreProfilesSame(ArchiverConfiguration config)
		{
			if (Profiles.Count != config.Profiles.Count)
				return false;
			for (int i = 0; i < Profiles.Count; i++)
			{
				Profile profile1 = (Profile)Profiles[i];
				Profile profile2 = config.GetProfile(profile1.Name);
				if (profile2 == null)
					return false;
				if (!profile1.IsSame(profile2))
					return false;
			}
			return true;
		}

		#endregion

		#endregion

		#region locks

		/// <summary>
		/// True as soon as any level, or the QdrLevel if present, has Locked set.
		/// </summary>
		public bool HasLockedLevels()
		{
			for (int i = 0; i < Levels.Length; i++)
			{
				if (Levels[i].Locked)
					return true;
			}

			if (QdrLevel != null)
			{
				if (QdrLevel.Locked)
					return true;
			}
			return false;
		}

		#endregion
	}

	#region Exceptions

	/// <summary>
	/// Carries the name of the node being read and of the expected child that was missing. For a
	/// missing root the node name is "ArchiverConfiguration" and the member is empty.
	/// </summary>
	[Serializable]
	public class InvalidArchiverConfigurationException : ApplicationException
	{
		public string NodeName;
		public string MemberName;

		public InvalidArchiverConfigurationException()
		{
			NodeName = String.Empty;
			MemberName = String.Empty;
		}

		public InvalidArchiverConfigurationException(string nodeName, string memberName)
		{
			NodeName = nodeName;
			MemberName = memberName;
		}
	}

	#endregion

	#endregion

	#region Status

	/// <summary>
	/// Plain status snapshot with no logic; the fields are filled by whoever builds it.
	/// </summary>
	[Serializable()]
	public class ArchStatus
	{
		public bool Running;
		public ArchiverLevelStatus[] Levels;
		public ArchiverQdrStatus QdrLevel;

		public ArchStatus()
		{
		}
	}

	[Serializable()]
	public class ArchiverLevelStatus
	{
		public bool Active;
		public string Name;
		/// <summary>
		/// One entry per archive file of the level, with its name, status and recorded time.
		/// </summary>
		public ArchiverFileStatus[] Files;

		public ArchiverLevelStatus()
		{
		}
	}

	[Serializable()]
	public class ArchiverFileStatus
	{
		public string FileName;
		public ArchiverFileStatusEnum Status;
		public TimeSpan RecordedTime;

		public ArchiverFileStatus()
		{
		}
	}

	[Serializable()]
	public class ArchiverQdrStatus
	{
		public bool Active;
		public bool Synchronized;
		/// <summary>
		/// Plain data fields describing the QdrLevel state; nothing here derives or checks them.
		/// </summary>
		public string LastProductFile;
		public ArchiverMLStatus[] MLs;
		public string UnitOfLength;
        public bool EntryProductFileActive;
        public string LastEntryProductFile;

		public ArchiverQdrStatus()
		{
		}
	}

	#endregion
}
