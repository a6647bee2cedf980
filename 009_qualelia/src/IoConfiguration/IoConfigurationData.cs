using System;
using System.Collections;
using System.Windows.Forms;

namespace qualelia.IoConfiguration
{
	/// <summary>
	/// Contains all data that define the qualelia PC-Cards input profile.
	/// </summary>
	[Serializable]
	public class CIoConfig
	{
		// the data
		protected CModule[] modules;
		protected CGroup[] groups;
		protected CGlobalTechnostringConfig technoConfig; // append at end in order to keep backwards compatibility

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="modules">The modules of the configuration.</param>
		/// <param name="groups">The groups of the configuration.</param>
		public CIoConfig(CModule[] modules, CGroup[] groups, CGlobalTechnostringConfig technoConfig)
		{
			this.modules = modules;
			this.groups = groups;
			this.technoConfig = technoConfig;
		}

		public CModule[] Modules
		{
			get { return modules; }
		}

		public CGroup[] Groups
		{
			get { return groups; }
		}

		public CGlobalTechnostringConfig TechnoConfig
		{
			get { return technoConfig; }
		}

		/// <summary>
		/// Look up signal.
		/// </summary>
		/// <param name="id">The id as a SignalId or as a string.</param>
		/// <returns>The signal or null if the id is invalid.</returns>
		public CSignal Search( string id )
		{
			if ( id == null || id == string.Empty)
				return null;

			bool bOK;
			SignalId si = SignalId.Parse( id, out bOK ); // first try as SignalId

			if ( bOK )
				return Search( si );

			// else search all modules by name
			for (int i=0; i<Modules.Length; i++)
			{
				CSignal[] arSignals = Modules[i].Analog;
				for (int j=0; j<arSignals.Length; j++) 
				{
					if ( string.Compare(arSignals[j].Name, id, true) == 0)
						return arSignals[j];
				}
				arSignals = Modules[i].Digital;
				for (int j=0; j<arSignals.Length; j++) 
				{
					if ( string.Compare(arSignals[j].Name, id, true) == 0)
						return arSignals[j];
				}
			}

			return null;
		}

		/// <summary>
		/// Look up signal by id (and not by module and signal numbers - subtle difference if module is structured!).
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns>The signal or null if the id does not exist.</returns>
		public CSignal Search( SignalId id )
		{
			CModule module = null;
			for (int i=0; i<modules.Length; i++)
				if ( modules[i].ModuleNr == (int)id.ModuleNr )
				{
					module = modules[i];
					break;
				}

			if (module == null)
				return null;

			if ( id.ParentDigital ) 
			{
				for (int i=0; i<module.Digital.Length; i++) 
				{
					CSignal signal = module.Digital[i];
					if ( signal.Id == id)
						return signal;
				}
			}
			else 
			{
				for (int i=0; i<module.Analog.Length; i++) 
				{
					CSignal signal = module.Analog[i];
					if ( signal.Id == id)
						return signal;
				}
			}
			return null;
		}
		public int GetMinimumTimebase()
		{
			int min = Int32.MaxValue;
			foreach (CModule module in modules)
				if (module.Analog.Length > 0)
					min = Math.Min(min, module.Analog[0].Timebase);
				else if (module.Digital.Length > 0)
					min = Math.Min(min, module.Digital[0].Timebase);
			if (min == Int32.MaxValue)
				min = 10000; // just in case
			return min;
		}
		public int CountSignals(bool bOnlyValid)
		{
			int count = 0;
			for (int i=0; i<modules.Length; i++) 
			{
				if (!bOnlyValid)
					count += modules[i].Analog.Length
						+ modules[i].Digital.Length;
				else 
				{
					for (int j=0; j<modules[i].Analog.Length; j++) 
					{
						if ( modules[i].Analog[j].Valid)
							count++;
					}
					for (int j=0; j<modules[i].Digital.Length; j++) 
					{
						if ( modules[i].Digital[j].Valid)
							count++;
					}
				}
			}
			return count;
		}
	}

	/// <summary>
	/// Contains all data that define an qualelia PC-Cards or qualelia FOB Module
	/// </summary>
	[Serializable]
	public class CModule
	{
		// data
		protected string name;
		protected int moduleNr;
		protected int imageIndex;
		protected int moduleType;
		protected CSignal[] analog;
		protected CSignal[] digital;

		/// <summary>
		/// Ctor
		/// </summary>
		/// <remarks>
		/// A module always has exactly 1 timebase for all its analog and 1 for all its digital signals.
		/// The timebase for the digital signals is allowed to be different from the analog ones.
		/// </remarks>
		/// <param name="name"></param>
		/// <param name="moduleNr"></param>
		/// <param name="imageIndex"></param>
		/// <param name="moduleType"></param>
		/// <param name="analog"></param>
		/// <param name="digital"></param>
		public CModule(string name, int moduleNr, int imageIndex, int moduleType, CSignal[] analog, CSignal[] digital)
		{
			this.name = name;
			this.moduleNr = moduleNr;
			this.imageIndex = imageIndex;
			this.moduleType = moduleType;
			this.analog  = analog;
			this.digital = digital;
		}

		public string Name
		{
			get { return name; }
		}

		public int ModuleNr
		{
			get { return moduleNr; }
		}

		public int ImageIndex
		{
			get { return imageIndex; }
		}

		public int ModuleType
		{
			get { return moduleType; }
		}

		public CSignal[] Analog
		{
			get { return analog; }
		}

		public CSignal[] Digital
		{
			get { return digital; }
		}
	}

	/// <summary>
	/// Module with connectors, and signals per connector.
	/// </summary>
	[Serializable]
	public class CStructuredModule : CModule
	{
		protected CConnector[] connectors;

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="name">The module name.</param>
		/// <param name="moduleNr">The module nr.</param>
		/// <param name="imageIndex">The image index.</param>
		/// <param name="moduleType">The module type.</param>
		/// <param name="connectors">The connectors. Must all have the same timebase for analog signals, and one for digital ones.</param>
		/// <remarks>it is required that: all signals of all connectors must have the same timebase</remarks>
		public CStructuredModule(string name, int moduleNr, int imageIndex, int moduleType, CConnector[] connectors)
			:base (name, moduleNr, imageIndex, moduleType, null, null)
		{
			this.connectors = connectors;
			
			ArrayList aList = new ArrayList();
			ArrayList dList = new ArrayList();
			
			for (int i=0; i<connectors.Length; i++)
				for (int j=0; j<connectors[i].Signals.Length; j++)
				{
					CSignal signal = connectors[i].Signals[j];
					if (signal.Digital)
						dList.Add(signal);
					else
						aList.Add(signal);
				}

			analog = (CSignal[])aList.ToArray(typeof(CSignal));
			digital = (CSignal[])dList.ToArray(typeof(CSignal));
		}

		public CConnector[] Connectors
		{
			get { return connectors; }
		}
	}

	/// <summary>
	/// Connector with signals, connectors belong to a module
	/// </summary>
	[Serializable]
	public class CConnector
	{
		protected string name;
		protected int imageIndex;
		protected CSignal[] signals;
		protected SignalId baseId;
		
		public CConnector(string name, int imageIndex, CSignal[] signals, SignalId baseId)
		{
			this.name = name;
			this.imageIndex = imageIndex;
			this.signals = signals;
			this.baseId = baseId;
		}

		public string Name
		{
			get { return name; }
		}

		public int ImageIndex
		{
			get { return imageIndex; }
		}

		public SignalId BaseId
		{
			get { return baseId; }
		}

		public CSignal[] Signals
		{
			get { return signals; }
		}
	}


	/// <summary>
	/// A named group of signals, optionally shown as a vector.
	/// </summary>
	[Serializable]	
	public class CGroup
	{
		// signal data
		protected string name;

		protected CSignal[] signals;
		protected bool vector; // whether signals are in an vector display

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="name"></param>
		/// <param name="vector">
		/// if the group is a vector. Note: if true, ignore digital signals
		/// (or make sure that they are "ok with being analog")
		/// </param>
		/// <param name="signals"></param>
		public CGroup(string name, bool vector, CSignal[] signals)
		{
			this.name = name;
			this.vector = vector;
			this.signals = signals;
		}

		public string Name
		{
			get { return name; }
		}

		public int ImageIndex
		{
			get 
			{ 
				return vector ? 112 : 2;
			}
		}

		public bool Vector
		{
			get { return vector; }
		}

		public CSignal[] Signals
		{
			get { return signals; }
		}
	}


	/// <summary>
	/// CSignal contains all data that define an CSignal.
	/// </summary>
	[Serializable]
	public class CSignal : IComparable
	{
		// Signal data
		protected string name;
		protected string unit;
		protected SignalId id;
		protected bool digital;
		protected int timebase;
		protected bool valid;
		protected bool tempDisabled;
		protected string comment1;
		protected string comment2;

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="name"></param>
		/// <param name="unit"></param>
		/// <param name="id"></param>
		/// <param name="digital"></param>
		/// <param name="timebase"></param>
		/// <param name="valid"></param>
		/// <param name="tempDisabled"></param>
		/// <param name="comment1"></param>
		/// <param name="comment2"></param>
		public CSignal(
			SignalId id,
			string name, 
			string unit, 
			bool digital, 
			int timebase, 
			bool valid,
			bool tempDisabled,
			string comment1,
			string comment2)
		{
			this.id = id;
			this.name = name;
			this.unit = unit;
			this.digital = digital;
			this.timebase = timebase;
			this.valid = valid;
			this.tempDisabled = tempDisabled;
			this.comment1 = comment1;
			this.comment2 = comment2;
		}

		public string Name
		{
			get { return name; }
		}

		public string Unit
		{
			get { return unit; }
		}

		public SignalId Id
		{
			get { return id; }
		}

		public bool Digital
		{
			get { return digital; }
		}
		
		public virtual int ImageIndex
		{
			get 
			{ 
				return digital ? 1 : 0;
			}
		}
		public int Timebase
		{
			get { return timebase; }
		}

		public bool Valid
		{
			get { return valid; }
		}

		public bool TempDisabled
		{
			get { return tempDisabled; }
		}

		public string Comment1
		{
			get { return comment1; }
		}

		public string Comment2
		{
			get { return comment2; }
		}
	
		// compare by id
		public int CompareTo(object obj) 
		{
			CSignal s = (CSignal)obj;
			return id.CompareTo(s.Id);
		}
	}

	/// <summary>
	/// A signal with min and max limits.
	/// </summary>
	[Serializable]
	public class CScaledSignal : CSignal
	{
		protected double min;
		protected double max;

		public CScaledSignal(
			SignalId id,
			string name, 
			string unit, 
			bool digital, 
			int timebase, 
			bool valid,
			bool tempDisabled,
			string comment1,
			string comment2,
			double min,
			double max)
			: base(id, name, unit, digital, timebase, valid, tempDisabled, comment1, comment2)
		{
			this.min = min;
			this.max = max;
		}

		public double Min
		{
			get { return min; }
		}

		public double Max
		{
			get { return max; }
		}
	}

	/// <summary>
	/// A signal with video server and camera name. Used for video signals.
	/// </summary>
	[Serializable]
	public class CCameraSignal : CSignal
	{
		protected string videoServer;
		protected string camera;

		public CCameraSignal(
			SignalId id,
			string name, 
			string unit, 
			bool digital, 
			int timebase, 
			bool valid,
			bool tempDisabled,
			string comment1,
			string comment2,
			string camera,
			string videoServer)
			: base(id, name, unit, digital, timebase, valid, tempDisabled, comment1, comment2)
		{
			this.videoServer = videoServer;
			this.camera = camera;
		}

		public string VideoServer
		{
			get { return videoServer; }
		}

		public string Camera
		{
			get { return camera; }
		}
		
		public override int ImageIndex
		{
			get 
			{ 
				return 118;
			}
		}
	}
}
