using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.Client.View
{
    /// <summary>
    /// The role a print colour plays, as used by PrintColor.
    /// </summary>
    public enum ColorPurpose
    {
        Background,
        Foreground,
        Chart,
        Grid,
        Axis,
        Custom,
        ChartArea,
        Marker,
        BackAxis,
        BackChart,
        GridAxis,
        LineAxis,
        Selection,
        StandardBackground,
        Printing,
        Profile,
        PrintingEmphasize,
        Background1,
        Background2,
    }
    /// <summary>
    /// A preferences node that also lists the colours the view uses when printing.
    /// </summary>
    public interface IPrintViewPrefNode : IViewPreferencesNode
    {
        /// <summary>
        /// The print colours are exposed as a list so the shell can show and change them.
        /// </summary>
        IList<PrintColor> PrintColors { get; }
    }

    /// <summary>
    /// A IViewPreferencesNode is a node in the View Preferences Tree in NavigationPanelForm.cs
    /// Each Node represents a preferences dialog.
    /// </summary>
    public interface IViewPreferencesNode
    {

        /// <summary>
        /// A text for the name (label) of the node
        /// </summary>
        string NodeName { get; }

        /// <summary>
        /// The image for the node in the view preferences
        /// </summary>
        Image NodeImage { get; }

        /// <summary>
        /// The control of the node. This control has to work standalone and is placed
        /// onto the right side when selecting this node in the tree.
        /// This control has to be styled using <see cref="IViewHost.Style(object)"/> .
        /// </summary>
        Control PreferencesControl { get; }

        /// <summary>
        /// You can add additional IViewPreferencesNodes to this node.
        /// This allows you to create subnodes.
        /// </summary>
        /// <example>
        /// public List<IViewPreferencesNode> Nodes { get { return childNodes; } }
        /// </example>
        /// <returns>The list of chlid nodes. Return null if there are no child nodes.</returns>
        List<IViewPreferencesNode> Nodes { get; }
    }
}
