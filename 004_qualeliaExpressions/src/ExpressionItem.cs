/*
 * Each expression item wraps one IChannelData source, chosen in a subclass constructor as either a
 * constant buffer or a lookup on the ExpressionManager, and left null when the lookup finds
 * nothing. GenerateRange asks that source for an iterator. CreateRange walks the iterator, feeding
 * each value before the range's end into an inserter as a bool or a double according to Digital.
 * Diagnose adds TreeNode entries describing the item and reports whether its source was found,
 * while Valid checks the source alone.
 */
using System;

using qualelia.Utility;
using qualelia.Expressions.Data;
using qualelia.Expressions.Plugin;


namespace qualelia.Expressions
{
  public class ExpressionItem : IExpressionItem
  {
    protected ExpressionManager manager;
    /// <summary>
    /// Null until a subclass constructor assigns it, and still null for reference items whose
    /// lookup fails; every read of it below is guarded by a null check.
    /// </summary>
    protected IChannelData channelData;

    public ExpressionItem(ExpressionManager manager)
    {
      this.manager = manager;
      channelData = null;
    }

		public virtual IChannelDataIterator GenerateRange(TimeRange range)
		{
			if (channelData != null)
				return channelData.CreateIterator(range);
			return null;
		}

		/// <summary>
		/// Returns without adding anything when there is no data. Example: with range.End = 100, if
		/// after GotoX the iterator yields x = 40, 80 and 120, the values at 40 and 80 are added
		/// and 120 ends the walk, so End is exclusive. IsEob ends the walk earlier if the data runs
		/// out.
		/// </summary>
		public virtual void CreateRange(TimeRange range, IChannelDataInserter inserter)
		{
			IChannelDataIterator it = GenerateRange(range);
			if (it == null)
				return;
			// Digital is virtual, so an override such as ExpressionTechnostringRef's decides the
			// branch whatever the data reports. The return here and the break below have the same
			// effect, since nothing follows the if/else.
			if (Digital) // y is bool
      {
        it.GotoX(range.Begin);
        while (!it.IsEob())
        {
          if (it.CurrentX >= range.End)
            return;
          inserter.Add(it.CurrentBool);
          it.Next();
        }
      }
      else
      {
        it.GotoX(range.Begin);
        while (!it.IsEob())
        {
          if (it.CurrentX >= range.End)
            break;
          inserter.Add(it.CurrentDouble);
          it.Next();
        }
      }
		}

    public virtual void Clear()
    {
    }

    public virtual bool Digital
    {
      get { return ((channelData != null) && (channelData.Digital)); }
    }

    /// <summary>
    /// Without data the getter reports 10000 and the setter does nothing, so setting 500 on an
    /// unresolved item still reads back 10000. With data, a value equal to the current one returns
    /// early without touching the data.
    /// </summary>
    public virtual int xBase
    {
      get
      {
        if (channelData != null)
          return channelData.xBase;
        return 10000;
      }
      set
      {
        if (xBase == value)
          return;
        if (channelData != null)
          channelData.xBase = value;
      }
    }
    public virtual bool Constant { get { return false; } }

    public virtual bool Diagnose(System.Windows.Forms.TreeNodeCollection Nodes)
    {
      return true;
    }

    /// <summary>
    /// Uses the data's own IChannelDiagnose, passing no node collection, when the data implements
    /// it; otherwise it only tests for data. The item's overridable Diagnose is not consulted, so
    /// overrides do not change Valid.
    /// </summary>
    public virtual bool Valid
    {
      get
      {
        IChannelDiagnose diag = channelData as IChannelDiagnose;
        if (diag != null)
          return diag.Diagnose(null);
        return (channelData != null);
      }
    }
  }

  // ExpressionConstant
    
  public class ExpressionConstant : ExpressionItem
  {
    private double cte;
    public ExpressionConstant(double constant, ExpressionManager manager)
      : base(manager)
    {
      cte = constant;
      channelData = new ConstantAnalogDataBuffer(constant);
    }

    public ExpressionConstant(bool constant, ExpressionManager manager)
      : base(manager)
    {
      cte = constant ? 1.0 : 0.0;
      channelData = new ConstantDigitalDataBuffer(constant);
    }

    public override bool Constant { get { return true; } }

    public override bool Diagnose(System.Windows.Forms.TreeNodeCollection Nodes)
    {
      if (Nodes != null)
      {
        string s;
        // Shows bool text when the buffer reports digital. Otherwise double.ToString formats cte
        // with the current culture, so 2.5 may appear as 2,5.
        if (this.Digital)
          s = cte != 0.0 ? true.ToString() : false.ToString();
        else
          s = cte.ToString();
        Nodes.Add(new System.Windows.Forms.TreeNode(s, DiagnoseTreeImageList.Const, DiagnoseTreeImageList.Const));
      }
      return true;
    }

  }

  // ExpressionChannelRef

  public class ExpressionChannelRef : ExpressionItem
  {
    private String id;

    public ExpressionChannelRef(string id, ExpressionManager manager)
      : base(manager)
    {
      this.id = id;
      channelData = manager.SearchChannel(id);
    }

    public override bool Diagnose(System.Windows.Forms.TreeNodeCollection Nodes)
    {
      IChannelDiagnose diag = channelData as IChannelDiagnose;
      if (diag != null)
        return diag.Diagnose(Nodes);

      if (channelData != null)
      {
        if (Nodes != null)
        {
          if (!this.Digital)
            Nodes.Add(new System.Windows.Forms.TreeNode(channelData.Id, DiagnoseTreeImageList.TimeAnalogOk, DiagnoseTreeImageList.TimeAnalogOk));
          else
            Nodes.Add(new System.Windows.Forms.TreeNode(channelData.Id, DiagnoseTreeImageList.TimeDigitalOk, DiagnoseTreeImageList.TimeDigitalOk));
        }
        return true;
      }
      else
      {
        // Digital is false without data, so the analog failure icon is the only one this branch
        // can use.
        if (Nodes != null)
          Nodes.Add(new System.Windows.Forms.TreeNode(id, DiagnoseTreeImageList.TimeAnalogNok, DiagnoseTreeImageList.TimeAnalogNok));
        return false;
      }
    }
  }
	
  // ExpressionTimeChannelRef
	
  public class ExpressionTimeChannelRef : ExpressionItem
  {
		public ExpressionTimeChannelRef(ExpressionManager manager)
      : base(manager)
		{
      channelData = manager.GetTimeChannel();
		}

    public override bool Diagnose(System.Windows.Forms.TreeNodeCollection Nodes)
    {
      if (channelData != null)
      {
        if (Nodes!=null)
          Nodes.Add(new System.Windows.Forms.TreeNode("T", DiagnoseTreeImageList.TimeAnalogOk, DiagnoseTreeImageList.TimeAnalogOk));
        return true;
      }
      else
      {
        if (Nodes != null)
          Nodes.Add(new System.Windows.Forms.TreeNode("T", DiagnoseTreeImageList.TimeAnalogNok, DiagnoseTreeImageList.TimeAnalogNok));
        return false;
      }
    }
	}
	
  // ExpressionTechnostringRef

  public class ExpressionTechnostringRef : ExpressionItem
  {
    private String technostring;
    private String section;
    private String functionName;

    public ExpressionTechnostringRef(string technostring, string section, string functionName, ExpressionManager manager)
      : base(manager)
    {
      this.technostring = technostring;
      this.section = section;
      this.functionName = functionName;
      channelData = manager.SearchTechnostring(technostring, section, functionName);
    }

    public override bool Diagnose(System.Windows.Forms.TreeNodeCollection Nodes)
    {
      if (Nodes != null)
      {
        // The icon depends only on whether data was found. For example, technostring A, section B
        // and function F give a parent with empty text whose children are A and B in quotes and F
        // without.
        int img = (channelData != null) ? DiagnoseTreeImageList.TimeExprOk : DiagnoseTreeImageList.TimeExprNok;
        System.Windows.Forms.TreeNode node = new System.Windows.Forms.TreeNode("", img, img);
        node.Nodes.Add(new System.Windows.Forms.TreeNode("\"" + technostring + "\"", DiagnoseTreeImageList.Const, DiagnoseTreeImageList.Const));
        node.Nodes.Add(new System.Windows.Forms.TreeNode("\"" + section + "\"", DiagnoseTreeImageList.Const, DiagnoseTreeImageList.Const));
        node.Nodes.Add(new System.Windows.Forms.TreeNode(functionName, DiagnoseTreeImageList.Math, DiagnoseTreeImageList.Math));
        Nodes.Add(node);
			}
      return (channelData != null);
		}

    /// <summary>
    /// Ignores the data and compares functionName with TechnostringStatus case-insensitively, so
    /// technostringstatus also gives true, while a null functionName compares unequal and gives
    /// false. CreateRange relies on this value to choose bool values.
    /// </summary>
    public override bool Digital
    {
      get
      {
        if (String.Compare(functionName, "TechnostringStatus", true) == 0)
          return true;
        return false;
      }
    }
  }
}
