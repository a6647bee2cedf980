/*
 * Interface node for a project module that owns one X-Pact link and a ProjectData block; it writes
 * that block into the base node's XML, reads it back after the base, and answers whether an
 * interface position is linked by searching the project's configurations.
 */
using System;
using System.Collections;
using System.Xml;

[Serializable]
[System.Reflection.Obfuscation(Exclude=true)]
public class ProjectModule : InterfaceNode
{
	protected ProjectData project;

	public ProjectModule(ModuleHost crate, IoConfig devType) : base(crate, devType)
	{
		// Exactly one link, numbered 0, is created here.
		links = new ArrayList(2);
		links.Add(new XPactModule(0, this));

		project = new ProjectData();
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public override bool Validate(ValidationContext file, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool flag)
    {
        // Validation succeeds whatever the arguments are.
        bool valid = true;
		return valid;		
	}


    /// <summary>
    /// The project element goes before the Links child made by the base; if there is no such child,
    /// InsertBefore with a null reference appends it at the end.
    /// </summary>
    public override System.Xml.XmlElement ToXml(System.Xml.XmlDocument doc, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool flag)
    {
        XmlElement ret = null;
        XmlElement xProject;
        XmlNode linksNode = null;

        xProject = null;

        ret = base.ToXml(doc, flag);

        //insert at right position
        linksNode = ret.SelectSingleNode("child::Links");
        xProject = project.ToXml(doc);
        ret.InsertBefore(xProject, linksNode);

        return ret;
    }

    public override void LoadFromXml(System.Xml.XmlNode node, int pos, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool flag)
    {
        base.LoadFromXml(node, pos, flag);
        project.Load(node);
    }

	public ProjectData Project
	{
		get { return project;}
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public bool HasLink(int iPos) 
	{
		return (FindLink(iPos) != null);
	}

	//returns null if not linked to task
	public ModuleLink5 FindLink(int iPos) 
	{
		// Walks every configuration, board and link in order and returns the first link whose
		// InterfacePos equals iPos.
		foreach(ProjectConfiguration config in project.Configurations)
		{
			foreach(ProjectBoard device in config.Boards)
				foreach(ModuleLink5 link in device.Links)
					if(link.InterfacePos == iPos)
						return link;

		}
		return null;
	}
}
