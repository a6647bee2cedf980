using System;

[Serializable]
public class ModuleLinkEntry : LinkBase
{
  /// <summary>Create a link to a generic PC interface</summary>
  /// <param name="index">Index in the links arraylist</param>
  /// <param name="direction">Whether the link is inputlink or outputlink</param>
  public ModuleLinkEntry(int index, InterfaceNode parent, LinkDirection direction)
    : base(index, parent, direction)
  {
    this.moduleLinks = new System.Collections.Generic.List<SignalLink>(4);
  }

  //no modules allowed on a pca
  public override bool ValidateModule(SignalLink mod, ref string message)
  {
    return this.HasRoomForModule(mod, 0, ref message);
  }

  public override bool IsHardwareLink
  {
    get
    {
      return false;
    }
  }
}
