/*
 * SignalLink: one link of a module with its analog and digital signals. A module's link is
 * attached to a link (LinkBase) of a PC interface. Written from its users.
 */
using System;

[Serializable]
public class SignalLink
{
    public ModuleBase module;
    public LinkBase link;
    public string name;
    public LinkDirection direction;
    public ScaledSignal[] Analog;
    public SignalBase[] Digital;
    public int region;
    public int InterfacePos;
    /// <summary>set while a Profibus sniffer (DpSnifferModule) watches this module link</summary>
    public bool IsSniffed;
    /// <summary>set while a gateway module (CanGatewayModule) holds this module link's module as sub module</summary>
    public bool IsConnected;
    protected string error;

    public SignalLink(ModuleBase module, string name, LinkDirection direction)
    {
        this.module = module;
        this.name = name;
        this.direction = direction;
        Analog = new ScaledSignal[0];
        Digital = new SignalBase[0];
        error = string.Empty;
        InterfacePos = -1;
        SetDefaultRegion();
    }

    public string Error
    {
        get { return error; }
        set { error = value ?? string.Empty; }
    }

    public virtual int MinTimebase
    {
        get { return 1; }
    }

    public virtual int ChannelCount
    {
        get { return Analog.Length; }
    }

    public virtual bool IsAvailable
    {
        get { return true; }
    }

    public virtual void SetDefaultRegion()
    {
        region = 0;
    }

    /// <summary>attaches this module link to position nr of an interface link</summary>
    public virtual void Attach(LinkBase newLink, int nr)
    {
        link = newLink;
        InterfacePos = nr;
    }

    /// <summary>attaches the module link and places it in the interface link's module list</summary>
    public virtual void Apply(LinkBase newLink, int index)
    {
        if (link != null && link != newLink)
            link.moduleLinks.Remove(this);
        Attach(newLink, index);
        if (newLink != null && !newLink.moduleLinks.Contains(this))
        {
            if (index >= 0 && index <= newLink.moduleLinks.Count)
                newLink.moduleLinks.Insert(index, this);
            else
                newLink.moduleLinks.Add(this);
        }
    }

    public virtual void OnSettingsChanged()
    {
        UpdateSignals();
    }

    /// <summary>hands the link's direction and owner on to its signals</summary>
    public virtual void UpdateSignals()
    {
        for (int i = 0; i < Analog.Length; i++)
            if (Analog[i] != null)
                Analog[i].ModuleLink = this;
        for (int i = 0; i < Digital.Length; i++)
            if (Digital[i] != null)
                Digital[i].ModuleLink = this;
    }

    public virtual void ResetSignals()
    {
        for (int i = 0; i < Analog.Length; i++)
            if (Analog[i] != null)
                Analog[i].TempDisabled = false;
        for (int i = 0; i < Digital.Length; i++)
            if (Digital[i] != null)
                Digital[i].TempDisabled = false;
    }

    public virtual void OnLinkResized(int size)
    {
    }

    public virtual void OnCycle(int linkTimebase)
    {
    }

    public virtual void UpdateSubModules()
    {
    }

    public override string ToString()
    {
        string s = module != null ? module.Name : string.Empty;
        if (!string.IsNullOrEmpty(name))
            s += " " + name;
        return s;
    }
}
