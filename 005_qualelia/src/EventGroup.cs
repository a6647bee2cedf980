using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Linq;

using qualelia;
using qualelia.Utility;
using qualelia.Logging;

// structure for groups of events
[Serializable]
public partial class SignalGroup
{
    private bool bVector;
    protected List<SignalBase> signals;
    protected string name;

    // constructor
    public SignalGroup(string strGroupName)
    {			
		name = strGroupName;
		
		bVector = false;

		signals = new List<SignalBase>();
	}
    
	// name of the group
	public string Name
	{
		get { return name; }
		set { name = value; }
	}
	
	// type of the group (not vector, vector)
	public int Type
	{
		get
		{
			return ((bVector) ? 112 : 2);
		}
	}
	// vector of signals in group
	public List<SignalBase> Signals
	{
		get
		{
			return signals;
		}
	}
	// indicates if the group is an event for indicators
	public bool IsVector
	{
		get { return bVector; }
		set { bVector = value; }
	}
    				
	// adds a signal, returns false if signal already there
	public bool AddSignal(SignalBase signal)
	{
		if (!signals.Contains(signal))
		{
			signals.Add(signal);
			return true;
		}
		else 
			return false;
	}

	// adds a range from an array of signals
	public void AddSignalRange(SignalBase[] sigs, int index, int count)
	{
		for (int i = index; i < index + count; ++i)
			AddSignal(sigs[i]);
	}

	// removes a signal from the group
    public void RemoveSignal(SignalBase sig)
	{
		signals.Remove(sig);
	}

	// removes a signal from the group
    public void RemoveSignalRange(SignalBase[] sigs, int index, int count)
	{
		for (int i = 0; i < count; ++i )
			signals.Remove(sigs[index + i]);
	}

	// inserts a signal, returns false if signal already there
	public bool InsertSignal(SignalBase signal, int where)
	{
		if (!signals.Contains(signal))
		{
			if (where < 0 || where >= signals.Count)
				signals.Add(signal);
			else
				signals.Insert(where, signal);
			return true;
		}
		else 
			return false;
	}
	// insert range from array, insert in order, insert at ind in array, not in group
	public void InsertSignalRange(SignalBase[] sigs, int index, int count, int ind)
	{
		for (int i = index; i < index + count; ++i)
		{
			if (InsertSignal(sigs[i], ind))
				if (ind >= 0)
					++ind;
		}
	}

	// removes all signals
	public void Clear()
	{
		signals.Clear();
	}

	// returns true if group contains signal, faster than .Contains()
	public bool ContainsSignalId(SignalId signal)
	{
        foreach (SignalBase sig in signals)
        {
            if (sig.signalId == signal)
                return true;
        }
		return false;
	}

	// returns true if group contains signal
    public bool Contains(SignalBase sig)
	{
		return signals.Contains(sig);
	}

	// returns index of signal in this group
    public int IndexOfSignal(SignalBase sig)
	{
		return signals.IndexOf(sig);
	}

	// replaces signals of group with signals from other data source
	public void RemapSignals(IoConfig src)
	{
        List<SignalBase> newSignals = new List<SignalBase>(signals.Count); 
        for (int i = 0; i < signals.Count; ++i)
        {
            SignalBase sig = signals[i];
			SignalId id = sig.signalId;
			SignalBase newSig = src.GetSignal(id);
			if (newSig != null)
			    newSignals.Add(newSig);
        }
		signals = newSignals;			
	}

	// saves group to xml
	public XmlElement ToXml(XmlDocument doc)
	{
		// create parent nodes
        XmlElement xelGroup = doc.CreateElement( "Group" );

        XmlHelper.AddElement(xelGroup, "Name", name);
        XmlHelper.AddElement(xelGroup, "IsVector", bVector);

        XmlElement xelSignals = doc.CreateElement( "Signals" );
        xelGroup.AppendChild( xelSignals );
        for (int i = 0; i < signals.Count; ++i)
        {
            SignalBase signal = signals[i];
            XmlHelper.AddElement(xelSignals, "Signal", signal.signalId.ToString());
        }

        return xelGroup;
	}

	// load group from xml
    public void LoadXml(XmlNode xnMyNode, IoConfig src)
	{
		// bool
        bVector = XmlHelper.LoadElementBool(xnMyNode, "IsVector", bVector);
		
		// source names
		signals.Clear();
        XmlElement xelDataSources = xnMyNode.SelectSingleNode("child::Signals") as XmlElement;
		XmlNodeList dataSources = xelDataSources.GetElementsByTagName("Signal");
		for (int i = 0; i < dataSources.Count; ++i)
		{
			string id = dataSources.Item(i).InnerText;

			// retrieve signal
            SignalBase sig = src.GetSignalByName(id);
			
			// add if found
			if (sig != null)
				AddSignal(sig);
		}
	}
}

// reference to a position in a signal group
public class SignalGroupRef
{
    public SignalGroup Group;
    public int Index;

    public SignalGroupRef(SignalGroup group, int index)
    {
        Group = group;
        Index = index;
    }
}
