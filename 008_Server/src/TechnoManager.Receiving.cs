// The receiving side of the TechnoManager: each configured technostring of the IO configuration gets a receiver
// on its interface (TCP/IP, COM port, text file, OPC item or board memory); what comes in updates the bindings
// of its sections (file names and header values of the archiver) and is raised to the clients. A client's
// diagnosis technostring opens its interface into a receiver of its own. The status tells what came in.
using System;
using System.Collections.Generic;
using qualelia;
using qualelia.IoConfiguration;

internal partial class TechnoManager
{
	private class Diagnosis
	{
		public TechnostringReceiver Receiver;
		public IInterfaceController Connection;
	}

	private class Receiver
	{
		public int Index;
		public CTechnostringConfig Techno;
		public TechnostringReceiver Writer;
		public IInterfaceController Connection;
	}

	private readonly Dictionary<int, Diagnosis> diagnoses = new Dictionary<int, Diagnosis>();
	// diagnosis ids stay clear of the ids of the configured technostrings
	private int nextDiagnosisId = 0x10000;
	private DateTime lastKick = DateTime.Now;
	private readonly List<Receiver> receivers = new List<Receiver>();
	private readonly Dictionary<string, SignalBinding> bindings = new Dictionary<string, SignalBinding>(StringComparer.OrdinalIgnoreCase);

	/// <summary>Takes the technostring configuration: the receivers of the previous one stop, a receiver per technostring starts.</summary>
	public void Configure(CGlobalTechnostringConfig technoConfig, IMessageSink sink)
	{
		lock (receivers)
		{
			foreach (Receiver old in receivers)
			{
				old.Connection.Start();
			}
			receivers.Clear();
			config = technoConfig;
			if (technoConfig != null)
			{
				foreach (CTechnostringConfig techno in technoConfig.Technostrings)
				{
					Receiver receiver = new Receiver();
					receiver.Index = technoConfig.Technostrings.IndexOf(techno);
					receiver.Techno = techno;
					receiver.Writer = new TechnostringReceiver(techno);
					try
					{
						receiver.Connection = CreateConnection(receiver.Writer, techno.ItfConfig);
						receiver.Connection.SetActive(true);
						receivers.Add(receiver);
					}
					catch (Exception ex)
					{
						if (sink != null)
						{
							sink.AddMessage(qualeliaMessageType.Warning, techno.Name + ": " + ex.Message);
						}
					}
				}
			}
		}
		lock (bindings)
		{
			foreach (KeyValuePair<string, SignalBinding> binding in bindings)
			{
				binding.Value.Section = FindSection(binding.Key);
			}
		}
	}

	/// <summary>The binding of a technostring section ("technostring.section", shared by its readers), updated as technostrings come in.</summary>
	public SignalBinding Bind(string sectionName)
	{
		lock (bindings)
		{
			SignalBinding binding;
			if (!bindings.TryGetValue(sectionName ?? string.Empty, out binding))
			{
				binding = new SignalBinding();
				binding.Section = FindSection(sectionName ?? string.Empty);
				binding.Label = string.Empty;
				bindings[sectionName ?? string.Empty] = binding;
			}
			return binding;
		}
	}

	/// <summary>Takes a received technostring into the bindings of all sections.</summary>
	public void Receive(string technostring, long timestamp)
	{
		lock (bindings)
		{
			foreach (SignalBinding binding in bindings.Values)
			{
				binding.Label = binding.Section.GetString(technostring);
				binding.Timestamp = timestamp;
			}
		}
	}

	/// <summary>Takes a received technostring into the bindings of its own sections.</summary>
	public void Receive(CTechnostringConfig techno, string technostring, long timestamp)
	{
		lock (bindings)
		{
			foreach (KeyValuePair<string, SignalBinding> binding in bindings)
			{
				if (string.Compare(CTechnostringConfig.GetTechnostringName(binding.Key), techno.Name, true) == 0)
				{
					binding.Value.Label = binding.Value.Section.GetString(technostring);
					binding.Value.Timestamp = timestamp;
				}
			}
		}
		// the clients hear of it under the technostring's place in the configuration (the id of its status)
		PdaServer.Instance.RaiseIoManagerEvent(IoManagerEventFlag.TechnostringReceived, new object[] { PdaServer.Instance.MachineName, config.Technostrings.IndexOf(techno), technostring, timestamp });
	}

	/// <summary>The configured section of a full section name (a blank section when there is none).</summary>
	private CTechnostringConfig.CTechnostringSection FindSection(string fullName)
	{
		string technoName, sectionName;
		CTechnostringConfig.SplitSectionName(fullName, out technoName, out sectionName);
		CTechnostringConfig techno = config != null ? config.GetTechnostring(technoName) : null;
		if (techno != null)
		{
			foreach (CTechnostringConfig.CTechnostringSection section in techno.Sections)
			{
				if (string.Compare(section.Name, sectionName, true) == 0)
				{
					return section;
				}
			}
		}
		// a name without a section stands for the whole technostring (up to 255 characters)
		CTechnostringConfig.CTechnostringSection blank = new CTechnostringConfig.CTechnostringSection();
		blank.Name = sectionName;
		if (techno != null && sectionName.Length == 0)
		{
			blank.StartIndex = 0;
			blank.StopIndex = 254;
		}
		return blank;
	}

	/// <summary>The connection of a technostring interface, handing what it receives to the receiver.</summary>
	public static IInterfaceController CreateConnection(TechnostringReceiver receiver, CTechnostringInterfaceConfig config)
	{
		switch (config.ItfType)
		{
			case TechnostringInterfaceType.TCPIP:
				return new TcpIpConnection(receiver, config);
			case TechnostringInterfaceType.COM:
				return new ComPortConnection(receiver, config);
			case TechnostringInterfaceType.Text:
				return new TextFileConnection(receiver, config);
			case TechnostringInterfaceType.OPC:
				return new OpcDaConnection(receiver, config);
			case TechnostringInterfaceType.RM:
				if (config.CounterOffset < 0)
				{
					return new BufferedTextChannel(receiver, config);
				}
				return new BoardMemoryConnection(receiver, config);
			case TechnostringInterfaceType.ScramNet:
				return new BufferedTextChannel(receiver, config);
			case TechnostringInterfaceType.Simadyn_D:
			case TechnostringInterfaceType.TDC:
				return new TechnoFrameChannel(receiver, config);
			case TechnostringInterfaceType.Eip:
				return new OffsetBufferChannel(receiver, config);
		}
		throw new ServerException(ResourceText.GetFormatted1("UnknownTechnostring", config.ItfType.ToString()), false);
	}

	public int CreateDiagnosis(CTechnostringInterfaceConfig itfConfig, PdaServer2 client)
	{
		Diagnosis diagnosis = new Diagnosis();
		diagnosis.Receiver = new TechnostringReceiver(new CTechnostringConfig("Diagnosis", itfConfig));
		diagnosis.Receiver.Forward = false;
		diagnosis.Connection = CreateConnection(diagnosis.Receiver, itfConfig);
		diagnosis.Connection.SetActive(true);
		lock (diagnoses)
		{
			int id = nextDiagnosisId++;
			diagnoses[id] = diagnosis;
			return id;
		}
	}

	public void DeleteDiagnosis(int id)
	{
		Diagnosis diagnosis;
		lock (diagnoses)
		{
			if (!diagnoses.TryGetValue(id, out diagnosis))
			{
				return;
			}
			diagnoses.Remove(id);
		}
		diagnosis.Connection.Start();
	}

	/// <summary>
	/// The last technostring of a configured technostring (id = its place in the configuration) or of a diagnosis, how many came in and when,
	/// and the state of its interface; a configured one also gives the time of each of its sections.
	/// </summary>
	public CTechnostringStatus GetStatus(int id)
	{
		CTechnostringStatus status = new CTechnostringStatus();
		TechnostringReceiver writer = null;
		IInterfaceController connection = null;
		lock (receivers)
		{
			foreach (Receiver receiver in receivers)
			{
				if (receiver.Index == id)
				{
					writer = receiver.Writer;
					connection = receiver.Connection;
					status.SectionTimestamps = new List<long>();
					foreach (object section in receiver.Techno.Sections)
					{
						status.SectionTimestamps.Add(writer.LastTime);
					}
				}
			}
		}
		if (writer == null)
		{
			Diagnosis diagnosis;
			lock (diagnoses)
			{
				if (!diagnoses.TryGetValue(id, out diagnosis))
				{
					return status;
				}
			}
			writer = diagnosis.Receiver;
			connection = diagnosis.Connection;
		}
		status.CurrentString = writer.LastText;
		status.MessageCounter = writer.MessageCount;
		status.Timestamp = writer.LastTime;
		status.StatusText = ConnectionStatus(connection);
		return status;
	}

	public void KickWatchdog()
	{
		lastKick = DateTime.Now;
	}

	private static string ConnectionStatus(IInterfaceController connection)
	{
		if (connection is TcpIpConnection) return ((TcpIpConnection)connection).ConnectionStatus;
		if (connection is ComPortConnection) return ((ComPortConnection)connection).ConnectionStatus;
		if (connection is TextFileConnection) return ((TextFileConnection)connection).ConnectionStatus;
		if (connection is OpcDaConnection) return ((OpcDaConnection)connection).ConnectionStatus;
		if (connection is BoardMemoryConnection) return ((BoardMemoryConnection)connection).ConnectionStatus;
		if (connection is BufferedTextChannel) return ((BufferedTextChannel)connection).Status;
		if (connection is TechnoFrameChannel) return ((TechnoFrameChannel)connection).Status;
		if (connection is OffsetBufferChannel) return ((OffsetBufferChannel)connection).Status;
		return string.Empty;
	}
}
