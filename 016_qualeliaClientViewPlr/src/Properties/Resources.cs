/*
 * Resources of the panel view: the strings its code shows, and blank placeholder images of the
 * sizes the toolbar, menus and toolbox use.
 */
using System.Drawing;

namespace qualelia.Client.View.Plr.Properties
{
    /// <summary>
    /// Every member is computed on each read; nothing is loaded from files and no state is kept, so
    /// the texts are fixed English whatever the current culture.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// new Bitmap(width, height) gives a 32-bit ARGB bitmap with every pixel zero, so fully
        /// transparent. Every call makes a new GDI+ bitmap that the caller owns and should dispose,
        /// and two reads of one property give two different objects.
        /// </summary>
        private static Bitmap Blank(int width, int height)
        {
            return new Bitmap(width, height);
        }

        /// <summary>
        /// String literals are interned, so repeated reads of a text property return the same
        /// instance at no cost.
        /// </summary>
        internal static string ActionShowProperties { get { return "Show properties..."; } }
        internal static string Apply { get { return "Apply"; } }
        internal static string Axes { get { return "Axes"; } }
        internal static string Background { get { return "Background"; } }
        internal static string BarValues { get { return "Bar values"; } }
        internal static string CB_ActivateApp { get { return "Activate application"; } }
        internal static string CB_Close { get { return "Close"; } }
        internal static string CB_ExecuteCmd { get { return "Execute command line"; } }
        internal static string CB_Print { get { return "Print"; } }
        internal static string CB_SetDigChannel { get { return "Pulse digital channel"; } }
        internal static string CB_SwitchLayout { get { return "Switch layout"; } }
        internal static string Close { get { return "Close"; } }
        internal static string ColorRanges { get { return "Color ranges"; } }
        internal static string CommandButtonDescription { get { return "Command button"; } }
        internal static string Default { get { return "Default"; } }
        internal static string Features { get { return "Features"; } }
        internal static string FlatnessRotorView { get { return "Flatness rotor view"; } }
        internal static string Foreground { get { return "Foreground"; } }
        /// <summary>
        /// Filter syntax is pairs of description and pattern split by "|", with ";" between
        /// patterns; there are two entries, image files and all files, and a dialog's first filter
        /// index picks the image entry. A new file type must be added to both the description and
        /// the pattern part.
        /// </summary>
        internal static string ImageFileFilter { get { return "Image files (*.bmp;*.gif;*.jpg;*.jpeg;*.png)|*.bmp;*.gif;*.jpg;*.jpeg;*.png|All files (*.*)|*.*"; } }
        internal static string InsertRow { get { return "Insert row"; } }
        internal static string Label_DisplayName { get { return "Label"; } }
        internal static string Location { get { return "Location"; } }
        internal static string Menu_DesignMode { get { return "Design mode"; } }
        internal static string Name { get { return "Name"; } }
        internal static string NoChannel { get { return "No channel"; } }
        /// <summary>
        /// A full sentence, shown as is rather than used as a format.
        /// </summary>
        internal static string NoRights { get { return "You have no rights to change this view."; } }
        internal static string NoTechno { get { return "Technostring channel required"; } }
        internal static string NStateLabel { get { return "N-state label"; } }
        internal static string NStatePicture { get { return "N-state picture"; } }
        internal static string PlrDescription { get { return "Panel view"; } }
        internal static string Properties { get { return "Properties"; } }
        internal static string pt { get { return "pt"; } }
        internal static string Remove { get { return "Remove"; } }
        internal static string RemoveChannel { get { return "Remove channel"; } }
        internal static string RemoveRow { get { return "Remove row"; } }
        internal static string RemoveSignal { get { return "Remove signal"; } }
        internal static string Signal { get { return "Signal"; } }
        internal static string Size { get { return "Size"; } }
        internal static string Strip { get { return "Strip"; } }
        internal static string Technostring { get { return "Technostring"; } }
        internal static string Text { get { return "Text"; } }
        internal static string TextInputObject { get { return "Text input"; } }
        /// <summary>
        /// The Toolbar texts name the same twelve layout operations that PlrLayoutCommands
        /// registers, plus copy, paste, delete, undo, redo, toolbox and design-mode items.
        /// </summary>
        internal static string Toolbar_AlignBottom { get { return "Align bottoms"; } }
        internal static string Toolbar_AlignCenters { get { return "Align centers"; } }
        internal static string Toolbar_AlignLeft { get { return "Align lefts"; } }
        internal static string Toolbar_AlignMiddles { get { return "Align middles"; } }
        internal static string Toolbar_AlignRight { get { return "Align rights"; } }
        internal static string Toolbar_AlignTop { get { return "Align tops"; } }
        internal static string Toolbar_BringToFront { get { return "Bring to front"; } }
        internal static string Toolbar_Copy { get { return "Copy"; } }
        internal static string Toolbar_Delete { get { return "Delete"; } }
        internal static string Toolbar_HideToolbox { get { return "Hide toolbox"; } }
        internal static string Toolbar_MakeHorizontalSpacingEqual { get { return "Make horizontal spacing equal"; } }
        internal static string Toolbar_MakeSameHeight { get { return "Make same height"; } }
        internal static string Toolbar_MakeSameWidth { get { return "Make same width"; } }
        internal static string Toolbar_MakeVerticalSpacingEqual { get { return "Make vertical spacing equal"; } }
        internal static string Toolbar_Paste { get { return "Paste"; } }
        internal static string Toolbar_Redo { get { return "Redo"; } }
        internal static string Toolbar_SendToBack { get { return "Send to back"; } }
        internal static string Toolbar_ShowToolbox { get { return "Show toolbox"; } }
        internal static string Toolbar_StopDesign { get { return "Stop design mode"; } }
        internal static string Toolbar_Undo { get { return "Undo"; } }
        internal static string Unassigned { get { return "Unassigned"; } }
        /// <summary>
        /// Meant for string.Format with the type name as argument; shown without formatting, the
        /// braces appear literally, and formatting it with no argument throws FormatException.
        /// </summary>
        internal static string UnknownViewObjectType { get { return "Unknown view object type: {0}"; } }
        internal static string Value { get { return "Value"; } }
        internal static string ViewLocked { get { return "View locked"; } }
        internal static string Width { get { return "Width"; } }

        /// <summary>
        /// The 16×16 images fit toolbar buttons, menu items and toolbox rows, the size PlrToolbox
        /// draws icons at; being blank, they show nothing. Each read allocates, so reading them in
        /// a paint loop creates a bitmap per paint.
        /// </summary>
        internal static Bitmap AlignBottom { get { return Blank(16, 16); } }
        internal static Bitmap AlignCenters { get { return Blank(16, 16); } }
        internal static Bitmap AlignLeft { get { return Blank(16, 16); } }
        internal static Bitmap AlignMiddles { get { return Blank(16, 16); } }
        internal static Bitmap AlignRight { get { return Blank(16, 16); } }
        internal static Bitmap AlignTop { get { return Blank(16, 16); } }
        internal static Bitmap axes_small { get { return Blank(16, 16); } }
        internal static Bitmap BringToFront { get { return Blank(16, 16); } }
        internal static Bitmap close_small { get { return Blank(16, 16); } }
        internal static Bitmap Copy { get { return Blank(16, 16); } }
        internal static Bitmap Delete { get { return Blank(16, 16); } }
        internal static Bitmap DesignMode { get { return Blank(16, 16); } }
        internal static Bitmap Edit_RedoHS { get { return Blank(16, 16); } }
        internal static Bitmap Edit_UndoHS { get { return Blank(16, 16); } }
        internal static Bitmap error { get { return Blank(16, 16); } }
        internal static Bitmap FileOpen { get { return Blank(16, 16); } }
        internal static Bitmap flatness_small { get { return Blank(16, 16); } }
        internal static Bitmap HorzSpaceEqually { get { return Blank(16, 16); } }
        internal static Bitmap img2d { get { return Blank(16, 16); } }
        internal static Bitmap imgBarValue { get { return Blank(16, 16); } }
        internal static Bitmap imgColors { get { return Blank(16, 16); } }
        internal static Bitmap imgFeatures { get { return Blank(16, 16); } }
        internal static Bitmap label_small { get { return Blank(16, 16); } }
        internal static Bitmap MakeSameHeight { get { return Blank(16, 16); } }
        internal static Bitmap MakeSameWidth { get { return Blank(16, 16); } }
        internal static Bitmap npic_small { get { return Blank(16, 16); } }
        internal static Bitmap nstate_small { get { return Blank(16, 16); } }
        internal static Bitmap Paste { get { return Blank(16, 16); } }
        internal static Bitmap plr_small { get { return Blank(16, 16); } }
        internal static Bitmap plus_small { get { return Blank(16, 16); } }
        internal static Bitmap remove_small { get { return Blank(16, 16); } }
        internal static Bitmap SendToBack { get { return Blank(16, 16); } }
        internal static Bitmap ShowProperties { get { return Blank(16, 16); } }
        internal static Bitmap technostring_small { get { return Blank(16, 16); } }
        internal static Bitmap text_small { get { return Blank(16, 16); } }
        internal static Bitmap textinput_small { get { return Blank(16, 16); } }
        internal static Bitmap Toolbox { get { return Blank(16, 16); } }
        internal static Bitmap VertSpaceEqually { get { return Blank(16, 16); } }
        /// <summary>
        /// The 32×32 images are the large variants, equally blank and freshly created on every
        /// read.
        /// </summary>
        internal static Bitmap flatness_large { get { return Blank(32, 32); } }
        internal static Bitmap imgDefault { get { return Blank(32, 32); } }
        internal static Bitmap imgNoChannel { get { return Blank(32, 32); } }
        internal static Bitmap label_large { get { return Blank(32, 32); } }
        internal static Bitmap npic_large { get { return Blank(32, 32); } }
        internal static Bitmap nstate_large { get { return Blank(32, 32); } }
        internal static Bitmap plr_large { get { return Blank(32, 32); } }
    }
}
