/*
 * Builds, from an IO configuration, a tree of named nodes under a root named "qualeliaPDA" with
 * the branches Modules, Groups and Technostrings, and a flat table mapping each dot-joined item id
 * (node path plus entry name) to its entry. LoadConfiguration rebuilds both under the writer lock
 * of a ReaderWriterLock. FindNode, FindEntry and the node methods take no lock of their own, so
 * readers bracket their use with LockForRead and UnlockForRead. SignalNode resolves names one
 * level at a time and collects filtered item ids depth first. Each SignalEntry subclass creates a
 * writer bound to a caller's ChannelData block, writing fixed values at fixed byte offsets of it.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;
using qualelia;
using qualelia.IoConfiguration;
using qualelia.Utility;

internal class SignalRegistry
{
	private SignalNode root;

	/// <summary>
	/// Keys are full item ids such as "Modules.3 Pump.Analog.Temp". Hashtable.Add throws
	/// ArgumentException on a duplicate key, which LoadConfiguration catches.
	/// </summary>
	private Hashtable entries;

	/// <summary>
	/// Grows by one with each LoadConfiguration call, whether it succeeds or fails.
	/// </summary>
	private int updateCount;

	private ReaderWriterLock accessLock;

	/// <summary>
	/// Set only while LoadConfiguration runs, so AddSignalToGroup can report renames, and cleared
	/// in its finally block.
	/// </summary>
	private IMessageSink client;

	private bool silent;

	public SignalRegistry()
	{
		this.accessLock = new ReaderWriterLock();
		this.root = new SignalNode("qualeliaPDA", null);
		this.updateCount = 0;
		this.client = null;
		this.entries = new Hashtable();
	}

	public SignalNode Root
	{
		get
		{
			return this.root;
		}
	}

	/// <summary>
	/// Linear search for the first child whose name matches exactly, case-sensitively; returns null
	/// when there is none.
	/// </summary>
	private SignalNode FindChild(SignalNode parent, string node)
	{
		int num = 0;
		while (num < parent.Children.Count)
		{
			SignalNode child = (SignalNode)parent.Children[num];
			if (string.Compare(child.Name, node) == 0)
			{
				return child;
			}
			num++;
		}
		return null;
	}

	/// <summary>
	/// The path excludes the root's own name. "Modules.3 Pump" walks root, then Modules, then "3
	/// Pump", and any missing level gives null. Node names have their dots replaced by underscores,
	/// so a dot always separates levels.
	/// </summary>
	public SignalNode FindNode(string node)
	{
		char[] separators = new char[1];
		separators[0] = '.';
		string[] array = node.Split(separators);
		SignalNode current = this.root;
		int num = 0;
		while (num < array.Length)
		{
			SignalNode child = this.FindChild(current, array[num]);
			if (child == null)
			{
				return null;
			}
			current = child;
			num++;
		}
		return current;
	}

	/// <summary>
	/// Exact lookup by full item id; null when absent or when the value is not a SignalEntry.
	/// </summary>
	public SignalEntry FindEntry(string ItemID)
	{
		return this.entries[ItemID] as SignalEntry;
	}

	/// <summary>
	/// Returns false when a module or technostring entry id is already taken. The tree then keeps
	/// whatever was added before the failure, since the old content is already cleared.
	/// </summary>
	public bool LoadConfiguration(CIoConfig ioconfig, IMessageSink client, [MarshalAs(UnmanagedType.U1)] bool silent)
	{
		// A timeout of -1 waits for the writer lock without limit.
		this.accessLock.AcquireWriterLock(-1);
		this.client = client;
		this.silent = silent;
		string itemId = string.Empty;
		string nodePath = null;
		bool result;
		try
		{
			try
			{
				int num = this.updateCount;
				this.updateCount = num + 1;
				SortableList sortableList = new SortableList();
				// The old tree and table are emptied before anything is built, also on a load that
				// later fails.
				this.root.Children.Clear();
				this.root.Entries.Clear();
				this.entries.Clear();
				SignalNode modulesNode = new SignalNode("Modules", this.root);
				num = 0;
				while (num < ioconfig.Modules.Length)
				{
					CModule CModule = ioconfig.Modules[num];
					SignalNode moduleNode = new SignalNode(this.FormatFullModuleName(CModule), modulesNode);
					// Valid signals of modules with ModuleType 64 are collected in sortableList
					// and become ExtendedSignalItem entries. Groups use this list below.
					bool bisECATFastModule = CModule.ModuleType == 64;
					CStructuredModule cStructuredModule = CModule as CStructuredModule;
					// Plain modules get the fixed children "Analog" and "Digital". Structured
					// modules get one child per connector instead.
					if (cStructuredModule == null)
					{
						SignalNode analogNode = new SignalNode("Analog", moduleNode);
						nodePath = analogNode.GetPath();
						int analogIndex = 0;
						while (analogIndex < CModule.Analog.Length)
						{
							CSignal p = CModule.Analog[analogIndex];
							// Invalid signals get no node entry and no item id.
							if (p.Valid)
							{
								if (bisECATFastModule)
								{
									sortableList.Add(p);
								}
								this.AddSignalToGroup(analogNode, p, nodePath, bisECATFastModule);
							}
							analogIndex++;
						}
						SignalNode digitalNode = new SignalNode("Digital", moduleNode);
						nodePath = digitalNode.GetPath();
						int digitalIndex = 0;
						while (digitalIndex < CModule.Digital.Length)
						{
							CSignal p2 = CModule.Digital[digitalIndex];
							if (p2.Valid)
							{
								if (bisECATFastModule)
								{
									sortableList.Add(p2);
								}
								this.AddSignalToGroup(digitalNode, p2, nodePath, bisECATFastModule);
							}
							digitalIndex++;
						}
					}
					else
					{
						int connectorIndex = 0;
						while (connectorIndex < cStructuredModule.Connectors.Length)
						{
							CConnector CConnector = cStructuredModule.Connectors[connectorIndex];
							SignalNode connectorNode = new SignalNode(this.GetConnectorName(CConnector), moduleNode);
							nodePath = connectorNode.GetPath();
							int signalIndex = 0;
							while (signalIndex < CConnector.Signals.Length)
							{
								CSignal p3 = CConnector.Signals[signalIndex];
								if (p3.Valid)
								{
									if (bisECATFastModule)
									{
										sortableList.Add(p3);
									}
									this.AddSignalToGroup(connectorNode, p3, nodePath, bisECATFastModule);
								}
								signalIndex++;
							}
							connectorIndex++;
						}
					}
					// Module-wide entries are added with a plain Add. Two modules whose formatted
					// names are equal collide here, which throws and ends the load with false.
					if (CModule.Analog.Length > 0)
					{
						nodePath = moduleNode.GetPath();
						ModuleEntry analogEntry = new ModuleEntry("analogs", CModule, false);
						itemId = nodePath + analogEntry.Name;
						this.entries.Add(itemId, analogEntry);
						moduleNode.Entries.Add(analogEntry);
					}
					if (CModule.Digital.Length > 0)
					{
						nodePath = moduleNode.GetPath();
						ModuleEntry digitalEntry = new ModuleEntry("digitals", CModule, true);
						itemId = nodePath + digitalEntry.Name;
						this.entries.Add(itemId, digitalEntry);
						moduleNode.Entries.Add(digitalEntry);
					}
					num++;
				}
				// A group lists signals that may already sit under a module, and gets its own item
				// ids for them under "Groups.".
				SignalNode groupsNode = new SignalNode("Groups", this.root);
				num = 0;
				while (num < ioconfig.Groups.Length)
				{
					CGroup cGroup = ioconfig.Groups[num];
					SignalNode groupNode = new SignalNode(this.FormatFullModuleName(cGroup.Name), groupsNode);
					nodePath = groupNode.GetPath();
					int groupSignalIndex = 0;
					while (groupSignalIndex < cGroup.Signals.Length)
					{
						CSignal p4 = cGroup.Signals[groupSignalIndex];
						if (p4.Valid)
						{
							// A group signal taken from a type-64 module gets an
							// ExtendedSignalItem as well, matching its module entry.
							bool bDisplayInLowerCase = sortableList.Contains(p4);
							this.AddSignalToGroup(groupNode, p4, nodePath, bDisplayInLowerCase);
						}
						groupSignalIndex++;
					}
					num++;
				}
				SignalNode technostringsNode = new SignalNode("Technostrings", this.root);
				ArrayList technostrings = ioconfig.TechnoConfig.Technostrings;
				num = 0;
				while (num < technostrings.Count)
				{
					CTechnostringConfig technostring = (CTechnostringConfig)technostrings[num];
					SignalNode technostringNode = new SignalNode(technostring.Name, technostringsNode);
					nodePath = technostringNode.GetPath();
					int sectionIndex = 0;
					while (sectionIndex < technostring.Sections.Count)
					{
						CTechnostringConfig.CTechnostringSection section = (CTechnostringConfig.CTechnostringSection)technostring.Sections[sectionIndex];
						// The section's full name, "technostring.section", is what its
						// StringChannel binds to.
						TechnostringSectionEntry sectionEntry = new TechnostringSectionEntry(section.Name, technostring.Name + "." + section.Name);
						itemId = nodePath + sectionEntry.Name;
						this.entries.Add(itemId, sectionEntry);
						technostringNode.Entries.Add(sectionEntry);
						sectionIndex++;
					}
					num++;
				}
			}
			catch (ArgumentException)
			{
				// itemId holds the last id set in this method. The error is reported whatever
				// silent says.
				client.Report(qualeliaMessageType.Error, ResourceText.GetFormatted1("OPCErrorDuplicateItem", itemId));
				result = false;
				return result;
			}
			result = true;
			return result;
		}
		finally
		{
			// Runs on every exit, including exceptions other than ArgumentException, which pass on
			// to the caller.
			this.client = null;
			this.accessLock.ReleaseWriterLock();
		}
	}

	/// <summary>
	/// Calls must be paired with UnlockForRead on the same thread, because ReaderWriterLock
	/// releases only on the owning thread.
	/// </summary>
	public void LockForRead()
	{
		this.accessLock.AcquireReaderLock(-1);
	}

	public void UnlockForRead()
	{
		this.accessLock.ReleaseReaderLock();
	}

	public int LastUpdateCount
	{
		get
		{
			return this.updateCount;
		}
	}

	/// <summary>
	/// Replacing dots keeps the name a single path segment.
	/// </summary>
	private string FormatFullModuleName(string in_modName)
	{
		return in_modName.Replace('.', '_');
	}

	/// <summary>
	/// An unnamed connector is named by the number of its BaseId.
	/// </summary>
	private string GetConnectorName(CConnector CConnector)
	{
		string result;
		if (CConnector.Name.Length > 0)
		{
			result = CConnector.Name.Replace('.', '_');
		}
		else
		{
			result = CConnector.BaseId.SignalNr.ToString();
		}
		return result;
	}

	/// <summary>
	/// An unnamed signal is named by its Id text, and dots become underscores.
	/// </summary>
	private string GetSignalName(CSignal CSignal)
	{
		string result;
		if (CSignal.Name.Length == 0)
		{
			result = CSignal.Id.ToString();
		}
		else
		{
			result = CSignal.Name;
		}
		return result.Replace('.', '_');
	}

	/// <summary>
	/// ModuleNr 7 with Name "Pump.A" gives "7 Pump_A". An unnamed module takes the resource text
	/// "StrModuleNr" formatted with its number.
	/// </summary>
	private string FormatFullModuleName(CModule cModule)
	{
		if (cModule.Name.Length == 0)
		{
			return ResourceText.GetFormatted1("StrModuleNr", cModule.ModuleNr.ToString());
		}
		return cModule.ModuleNr.ToString() + " " + cModule.Name.Replace('.', '_');
	}

	/// <summary>
	/// Both branches derive the same name and differ only in the entry type. On a clash, "Speed"
	/// under "Groups.Main." becomes "Speed " plus the signal Id, dots replaced, with a warning
	/// unless silent. If that renamed id is also taken, Add throws and the load fails.
	/// </summary>
	private void AddSignalToGroup(SignalNode node, CSignal CSignal, string nodePath, [MarshalAs(UnmanagedType.U1)] bool bDisplayInLowerCase)
	{
		SignalEntry entry;
		if (bDisplayInLowerCase)
		{
			string signalName;
			if (CSignal.Name.Length == 0)
			{
				signalName = CSignal.Id.ToString();
			}
			else
			{
				signalName = CSignal.Name;
			}
			entry = new ExtendedSignalItem(signalName.Replace('.', '_'), CSignal);
		}
		else
		{
			string signalName;
			if (CSignal.Name.Length == 0)
			{
				signalName = CSignal.Id.ToString();
			}
			else
			{
				signalName = CSignal.Name;
			}
			entry = new SignalItem(signalName.Replace('.', '_'), CSignal);
		}
		string itemId = nodePath + entry.Name;
		if (this.entries.Contains(itemId))
		{
			// The Id text may hold dots, so the whole new name is passed through Replace.
			string newName = (entry.Name + " " + CSignal.Id.ToString()).Replace('.', '_');
			string renamedItemId = nodePath + newName;
			if (!this.silent && this.client != null)
			{
				this.client.Report(qualeliaMessageType.Warning, ResourceText.GetFormatted2("OPCWarningDuplicateItem", itemId, renamedItemId));
			}
			entry.Name = newName;
			itemId = renamedItemId;
		}
		this.entries.Add(itemId, entry);
		node.Entries.Add(entry);
	}
}

internal class SignalNode
{
	public string Name;

	public SignalNode Parent;

	public ArrayList Children;

	public ArrayList Entries;

	/// <summary>
	/// Creating a node links it into its parent's Children, so no separate attach step exists.
	/// </summary>
	public SignalNode(string in_name, SignalNode in_parent)
	{
		this.Name = in_name;
		this.Parent = in_parent;
		this.Children = new ArrayList();
		this.Entries = new ArrayList();
		if (in_parent != null)
		{
			in_parent.Children.Add(this);
		}
	}

	public bool IsRoot
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			byte result = (byte)((this.Parent == null) ? 1 : 0);
			return result != 0;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsEmpty()
	{
		int result;
		if (this.Children.Count == 0 && this.Entries.Count == 0)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result != 0;
	}

	/// <summary>
	/// The root contributes nothing and each other level adds "Name.". Analog under "3 Pump" gives
	/// "Modules.3 Pump.Analog.", and the trailing dot lets an item id be path plus name.
	/// </summary>
	public string GetPath()
	{
		string result;
		if (this.Parent != null)
		{
			result = this.Parent.GetPath() + this.Name + ".";
		}
		else
		{
			result = string.Empty;
		}
		return result;
	}

	/// <summary>
	/// Searches only this node's own children, then its own entries, so ItemID is one segment and a
	/// child node wins over an entry of the same name. The pointer receives 0 when nothing is found
	/// or the child is empty, 1 for a non-empty child and 2 for an entry.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool TryResolve(string ItemID, ref string ItemName, uint* ptrVal)
	{
		*(int*)ptrVal = 0;
		SignalNode child = this.FindChild(ItemID);
		if (child != null)
		{
			ItemName = this.GetPath() + child.Name;
			if (!child.IsEmpty())
			{
				*(int*)ptrVal = 1;
			}
			return true;
		}
		SignalEntry entry = this.FindEntry(ItemID);
		if (entry != null)
		{
			ItemName = this.GetPath() + entry.Name;
			*(int*)ptrVal = 2;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Depth first, adding this node's entries before descending into each child. Only entries that
	/// Module1.PassesFilter accepts are added, as full item ids.
	/// </summary>
	public unsafe void CollectEntries(ArrayList ipStringsArray, SignalFilter* ipItemTrackArray)
	{
		string path;
		if (this.Parent != null)
		{
			path = this.Parent.GetPath() + this.Name + ".";
		}
		else
		{
			path = string.Empty;
		}
		int entryIndex = 0;
		if (0 < this.Entries.Count)
		{
			do
			{
				SignalEntry entry = (SignalEntry)this.Entries[entryIndex];
				if (Module1.PassesFilter(ipItemTrackArray, entry) != 0)
				{
					ipStringsArray.Add(path + entry.Name);
				}
				entryIndex++;
			}
			while (entryIndex < this.Entries.Count);
		}
		int childIndex = 0;
		if (0 < this.Children.Count)
		{
			do
			{
				((SignalNode)this.Children[childIndex]).CollectEntries(ipStringsArray, ipItemTrackArray);
				childIndex++;
			}
			while (childIndex < this.Children.Count);
		}
	}

	private SignalNode FindChild(string node)
	{
		int childIndex = 0;
		while (childIndex < this.Children.Count)
		{
			SignalNode child = (SignalNode)this.Children[childIndex];
			if (string.Compare(child.Name, node) == 0)
			{
				return child;
			}
			childIndex++;
		}
		return null;
	}

	private SignalEntry FindEntry(string node)
	{
		int entryIndex = 0;
		while (entryIndex < this.Entries.Count)
		{
			SignalEntry entry = (SignalEntry)this.Entries[entryIndex];
			if (string.Compare(entry.Name, node) == 0)
			{
				return entry;
			}
			entryIndex++;
		}
		return null;
	}
}

/// <summary>
/// Base of the tree's leaves. The name can change once, when AddSignalToGroup renames a duplicate.
/// </summary>
internal abstract class SignalEntry
{
	public string Name;

	public SignalEntry(string in_name)
	{
		this.Name = in_name;
	}

	public abstract unsafe IBlockWriter CreateChannel(ChannelData* in_tag);

	public abstract ushort GetTypeCode();

	/// <summary>
	/// Only ExtendedSignalItem answers true among the entries here.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool UsesExtendedFlag()
	{
		return false;
	}
}

internal partial class SignalItem : SignalEntry
{
	public CSignal Signal;

	/// <summary>
	/// Analog and digital signals alike get a DigitalSignalChannel, which branches on the signal's
	/// Digital flag itself.
	/// </summary>
	public override unsafe IBlockWriter CreateChannel(ChannelData* in_tag)
	{
		return new DigitalSignalChannel(this.Signal.Id, in_tag);
	}

	public override ushort GetTypeCode()
	{
		SignalTypeCode typeCode;
		if (!this.Signal.Digital)
		{
			typeCode = SignalTypeCode.R4;
		}
		else
		{
			typeCode = SignalTypeCode.Bool;
		}
		return (ushort)typeCode;
	}
}

internal partial class ExtendedSignalItem : SignalItem
{
	public override unsafe IBlockWriter CreateChannel(ChannelData* in_tag)
	{
		return new DigitalSignalStatus(this.Signal.Id, in_tag);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool UsesExtendedFlag()
	{
		return true;
	}
}

internal partial class ModuleEntry : SignalEntry
{
	public int ModuleIndex;
	public int ChannelOffset;
	public bool UseAlternateType;
	public bool IsDigital;

	/// <summary>
	/// IsDigital picks AnalogSignalStatus, otherwise AnalogChannelGroup.
	/// </summary>
	public override unsafe IBlockWriter CreateChannel(ChannelData* in_tag)
	{
		if (this.IsDigital)
		{
			return new AnalogSignalStatus(this.ModuleIndex, this.UseAlternateType, this.ChannelOffset, in_tag);
		}
		return new AnalogChannelGroup(this.ModuleIndex, this.UseAlternateType, this.ChannelOffset, in_tag);
	}

	/// <summary>
	/// The code depends only on UseAlternateType and matches the values AnalogSignalStatus writes
	/// at offsets 20 and 4.
	/// </summary>
	public override ushort GetTypeCode()
	{
		int typeCode;
		if (!this.UseAlternateType)
		{
			typeCode = 8196;
		}
		else
		{
			typeCode = 8203;
		}
		return (ushort)typeCode;
	}
}

internal partial class TechnostringSectionEntry : SignalEntry
{
	public string FullName;

	public override unsafe IBlockWriter CreateChannel(ChannelData* in_tag)
	{
		return new StringChannel(this.FullName, in_tag);
	}

	public override ushort GetTypeCode()
	{
		return 8;
	}
}

internal partial class DigitalSignalChannel : IBlockWriter
{
	private SignalId signalId;
	private IChannelIterator iterator;
	private unsafe ChannelData* data;

	/// <summary>
	/// Only a raw pointer is kept, so the ChannelData block must stay valid as long as this writer
	/// uses it.
	/// </summary>
	public unsafe DigitalSignalChannel(SignalId in_signalId, ChannelData* pInitStruct)
	{
		this.signalId = in_signalId;
		this.data = pInitStruct;
		this.iterator = null;
		Module1.ClearTimeStamp((ItemTimeStamp*)((byte*)pInitStruct + 22));
		this.Initialize();
	}

	/// <summary>
	/// The same type value goes to offsets 20 and 4. The zero at offset 12 is written as a short
	/// for digital signals and as a float otherwise.
	/// </summary>
	private unsafe void Initialize()
	{
		*(int*)((byte*)this.data + 32) = 1;
		*(short*)((byte*)this.data + 30) = 28;
		if (this.signalId.Digital)
		{
			*(short*)((byte*)this.data + 20) = 11;
			*(short*)((byte*)this.data + 4) = 11;
			*(short*)((byte*)this.data + 12) = 0;
		}
		else
		{
			*(short*)((byte*)this.data + 20) = 4;
			*(short*)((byte*)this.data + 4) = 4;
			*(float*)((byte*)this.data + 12) = 0f;
		}
	}
}

internal partial class AnalogChannelGroup : IBlockWriter
{
	private int moduleIndex;
	private bool useAlternateType;
	private IChannelIterator[] iterators;
	private unsafe ChannelData* data;

	public unsafe AnalogChannelGroup(int in_moduleIndex, [MarshalAs(UnmanagedType.U1)] bool in_useAlternateType, int in_offset, ChannelData* pInitStruct)
	{
		this.moduleIndex = in_moduleIndex;
		this.useAlternateType = in_useAlternateType;
		this.data = pInitStruct;
		this.iterators = null;
		*(int*)((byte*)pInitStruct + 32) = 1;
		*(short*)((byte*)pInitStruct + 30) = 28;
		*(int*)((byte*)pInitStruct + 12) = 0;
		Module1.ClearTimeStamp((ItemTimeStamp*)((byte*)pInitStruct + 22));
		// Offset 12 is zeroed before CreateValueArray runs.
		this.CreateValueArray(in_offset);
	}
}

internal partial class StringChannel : IBlockWriter
{
	private string sectionName;
	private long lastStamp;
	private SignalBinding binding;
	private unsafe ChannelData* data;

	/// <summary>
	/// lastStamp starts at -1 and the binding at null before BindSection.
	/// </summary>
	public unsafe StringChannel(string in_sectionName, ChannelData* pInitStruct)
	{
		this.sectionName = in_sectionName;
		this.data = pInitStruct;
		this.lastStamp = -1L;
		this.binding = null;
		Module1.ClearTimeStamp((ItemTimeStamp*)((byte*)pInitStruct + 22));
		*(int*)((byte*)pInitStruct + 12) = 0;
		this.BindSection();
	}
}

internal partial class DigitalSignalStatus : IRecordWriter
{
	private SignalId signalId;
	private unsafe ChannelData* data;

	/// <summary>
	/// The state is written once at construction. WriteBlock ignores its list and buffer and only
	/// writes the state again.
	/// </summary>
	public unsafe DigitalSignalStatus(SignalId in_signalId, ChannelData* pInitStruct)
	{
		this.signalId = in_signalId;
		this.data = pInitStruct;
		Module1.ClearTimeStamp((ItemTimeStamp*)((byte*)pInitStruct + 22));
		this.UpdateState(true);
	}

	public virtual unsafe void WriteBlock(ChannelList list, void* buffer, [MarshalAs(UnmanagedType.U1)] bool bState)
	{
		this.UpdateState(bState);
	}

	private unsafe void UpdateState([MarshalAs(UnmanagedType.U1)] bool bState)
	{
		*(int*)((byte*)this.data + 32) = 3;
		int quality;
		// true writes 192, false writes 4.
		if (!bState)
		{
			quality = 4;
		}
		else
		{
			quality = 192;
		}
		*(short*)((byte*)this.data + 30) = (short)quality;
		if (this.signalId.Digital)
		{
			*(short*)((byte*)this.data + 20) = 11;
			*(short*)((byte*)this.data + 4) = 11;
		}
		else
		{
			*(short*)((byte*)this.data + 20) = 4;
			*(short*)((byte*)this.data + 4) = 4;
		}
		this.WriteRaw((byte*)this.data + 22, 0L);
	}
}

internal partial class AnalogSignalStatus : IRecordWriter
{
	private int moduleIndex;
	private int channelOffset;
	private bool useAlternateType;
	private unsafe ChannelData* data;

	/// <summary>
	/// Zeroing offset 12 before UpdateState makes its release step find no handle on the first
	/// call.
	/// </summary>
	public unsafe AnalogSignalStatus(int in_moduleIndex, [MarshalAs(UnmanagedType.U1)] bool in_useAlternateType, int in_offset, ChannelData* pInitStruct)
	{
		this.moduleIndex = in_moduleIndex;
		this.useAlternateType = in_useAlternateType;
		this.data = pInitStruct;
		this.channelOffset = in_offset;
		*(int*)((byte*)pInitStruct + 12) = 0;
		Module1.ClearTimeStamp((ItemTimeStamp*)((byte*)pInitStruct + 22));
		this.UpdateState(true);
	}

	public virtual unsafe void WriteBlock(ChannelList list, void* buffer, [MarshalAs(UnmanagedType.U1)] bool bState)
	{
		this.UpdateState(bState);
	}

	private unsafe void UpdateState([MarshalAs(UnmanagedType.U1)] bool bState)
	{
		*(int*)((byte*)this.data + 32) = 3;
		int quality;
		if (!bState)
		{
			quality = 4;
		}
		else
		{
			quality = 192;
		}
		*(short*)((byte*)this.data + 30) = (short)quality;
		// A nonzero handle left by the last call is released before a new array replaces it, so
		// each call holds at most one.
		uint oldValue = (uint)(*(int*)((byte*)this.data + 12));
		if (oldValue != 0u)
		{
			Module1.ReleaseArray(oldValue);
		}
		// UseAlternateType selects the type value for offsets 20 and 4 and the first CreateArray
		// argument (11 or 4), with channelOffset passed as its third argument.
		if (this.useAlternateType)
		{
			*(short*)((byte*)this.data + 20) = 8203;
			*(short*)((byte*)this.data + 4) = 8203;
			*(int*)((byte*)this.data + 12) = Module1.CreateArray(11, 0, (uint)this.channelOffset);
		}
		else
		{
			*(short*)((byte*)this.data + 20) = 8196;
			*(short*)((byte*)this.data + 4) = 8196;
			*(int*)((byte*)this.data + 12) = Module1.CreateArray(4, 0, (uint)this.channelOffset);
		}
		this.WriteRaw((byte*)this.data + 22, 0L);
	}
}
