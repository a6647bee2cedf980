/*
 * The texts and images of the camera view. The strings are plain texts; the images are blank
 * placeholders of the size the view lays out (toolbar and menu images 16x16, side pickers 24x24).
 */
using System.Drawing;

namespace qualelia.View.velveNor.Properties
{
    /// <summary>
    /// Every property is static and stores nothing; each getter produces its value anew on every
    /// read.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// The texts are fixed literals, so they don't change with the current culture.
        /// </summary>
        internal static string All { get { return "All"; } }
        internal static string Background { get { return "Background"; } }
        internal static string CamInfo { get { return "Camera info"; } }
        internal static string CamView { get { return "Camera view"; } }
        /// <summary>
        /// Cancel and Ok label the dialog buttons that FormTrigger.AddButtons creates.
        /// </summary>
        internal static string Cancel { get { return "Cancel"; } }
        internal static string Clear { get { return "Clear"; } }
        internal static string DecreaseSpeed { get { return "Decrease speed"; } }
        internal static string DisplaySpeed { get { return "Display speed"; } }
        internal static string Export { get { return "Export"; } }
        internal static string Foreground { get { return "Foreground"; } }
        /// <summary>
        /// Image and Video carry their trailing ellipsis in the text itself, so callers show them
        /// as they are.
        /// </summary>
        internal static string Image { get { return "Image..."; } }
        internal static string IncreaseSpeed { get { return "Increase speed"; } }
        internal static string KeyFrames { get { return "Key frames"; } }
        internal static string KeyFramesOnly { get { return "Key frames only"; } }
        internal static string Layouts { get { return "Layouts"; } }
        internal static string LineDock { get { return "Dock timeline"; } }
        internal static string LineRefresh { get { return "Refresh timeline"; } }
        internal static string Name { get { return "Name"; } }
        /// <summary>
        /// NameMsgCaption and NameMsgText form a caption and message pair for a layout name that
        /// another layout already uses.
        /// </summary>
        internal static string NameMsgCaption { get { return "Layout name"; } }
        internal static string NameMsgText { get { return "This name is already used by another layout."; } }
        internal static string NextImage { get { return "Next image"; } }
        internal static string None { get { return "None"; } }
        internal static string NonSelected { get { return "Non-selected cameras"; } }
        internal static string Ok { get { return "OK"; } }
        internal static string Playmode { get { return "Play mode"; } }
        /// <summary>
        /// PlaySpeed labels the speed up-down in FormAction.
        /// </summary>
        internal static string PlaySpeed { get { return "Play speed"; } }
        internal static string PrevImage { get { return "Previous image"; } }
        internal static string Properties { get { return "Properties"; } }
        internal static string RemoveCam { get { return "Remove camera"; } }
        internal static string RemoveText { get { return "Remove text"; } }
        internal static string RuleActivated { get { return "Rule activated"; } }
        /// <summary>
        /// Begins with a comma and a space, so it reads as a continuation appended after another
        /// text rather than as a message on its own.
        /// </summary>
        internal static string RuleActivatedError { get { return ", no recording to jump to for cameras"; } }
        internal static string RuleFired { get { return "Rule fired"; } }
        internal static string RuleIgnored { get { return "Rule ignored, another rule is being activated"; } }
        internal static string RuleNoLayout { get { return "Rule ignored, its layout does not exist"; } }
        /// <summary>
        /// Rules is the title of both FormTrigger and FormAction.
        /// </summary>
        internal static string Rules { get { return "Rules"; } }
        internal static string ScenarioDisable { get { return "Stop scenario"; } }
        internal static string ScenarioEnable { get { return "Start scenario"; } }
        internal static string ScenarioLog { get { return "Scenario log"; } }
        internal static string SelectAll { get { return "Select all"; } }
        internal static string Selection { get { return "Selection"; } }
        internal static string ShowLive { get { return "Show live"; } }
        internal static string ShowRecorded { get { return "Show recorded"; } }
        internal static string Start { get { return "Start"; } }
        internal static string Stop { get { return "Stop"; } }
        internal static string Timestamp { get { return "Time stamp"; } }
        internal static string Video { get { return "Video..."; } }
        internal static string VideoExport { get { return "Video export"; } }
        internal static string ZoomOut { get { return "Zoom out"; } }

        /// <summary>
        /// Each image getter builds a new Bitmap on every read, so two reads of the same property
        /// return different objects, and each object belongs to whoever read it. The image
        /// ControlLayout assigns to a Button is one such instance.
        /// </summary>
        internal static Bitmap cam_large { get { return Blank(32, 32); } }
        internal static Bitmap cam_small { get { return Blank(16, 16); } }
        internal static Bitmap image_small { get { return Blank(16, 16); } }
        internal static Bitmap img_busy { get { return Blank(16, 16); } }
        /// <summary>
        /// img_edit, img_plus and remove_small are the images on ControlLayout's Edit, Add and
        /// Delete buttons.
        /// </summary>
        internal static Bitmap img_edit { get { return Blank(16, 16); } }
        internal static Bitmap img_info { get { return Blank(16, 16); } }
        internal static Bitmap img_keyframe { get { return Blank(16, 16); } }
        internal static Bitmap img_layout { get { return Blank(16, 16); } }
        internal static Bitmap img_minimize { get { return Blank(16, 16); } }
        internal static Bitmap img_pause { get { return Blank(16, 16); } }
        internal static Bitmap img_play { get { return Blank(16, 16); } }
        internal static Bitmap img_plus { get { return Blank(16, 16); } }
        internal static Bitmap img_resize { get { return Blank(16, 16); } }
        internal static Bitmap img_scenario { get { return Blank(16, 16); } }
        internal static Bitmap img_scenario_disable { get { return Blank(16, 16); } }
        internal static Bitmap img_scenario_enable { get { return Blank(16, 16); } }
        internal static Bitmap img_select_all { get { return Blank(16, 16); } }
        internal static Bitmap img_zoomout { get { return Blank(16, 16); } }
        internal static Bitmap properties_small { get { return Blank(16, 16); } }
        internal static Bitmap remove_small { get { return Blank(16, 16); } }
        internal static Bitmap save_small { get { return Blank(16, 16); } }
        /// <summary>
        /// Each side picker has a normal image and an _over image; all of them are 24x24, larger
        /// than the 16x16 toolbar images.
        /// </summary>
        internal static Bitmap side_bottom { get { return Blank(24, 24); } }
        internal static Bitmap side_bottom_over { get { return Blank(24, 24); } }
        internal static Bitmap side_left { get { return Blank(24, 24); } }
        internal static Bitmap side_left_over { get { return Blank(24, 24); } }
        internal static Bitmap side_right { get { return Blank(24, 24); } }
        internal static Bitmap side_right_over { get { return Blank(24, 24); } }
        internal static Bitmap side_top { get { return Blank(24, 24); } }
        internal static Bitmap side_top_over { get { return Blank(24, 24); } }
        /// <summary>
        /// Slider images come in four states, disable, down, over and up, for each of dec, inc,
        /// next and prev.
        /// </summary>
        internal static Bitmap slider_dec_disable { get { return Blank(16, 16); } }
        internal static Bitmap slider_dec_down { get { return Blank(16, 16); } }
        internal static Bitmap slider_dec_over { get { return Blank(16, 16); } }
        internal static Bitmap slider_dec_up { get { return Blank(16, 16); } }
        internal static Bitmap slider_inc_disable { get { return Blank(16, 16); } }
        internal static Bitmap slider_inc_down { get { return Blank(16, 16); } }
        internal static Bitmap slider_inc_over { get { return Blank(16, 16); } }
        internal static Bitmap slider_inc_up { get { return Blank(16, 16); } }
        internal static Bitmap slider_next_disable { get { return Blank(16, 16); } }
        internal static Bitmap slider_next_down { get { return Blank(16, 16); } }
        internal static Bitmap slider_next_over { get { return Blank(16, 16); } }
        internal static Bitmap slider_next_up { get { return Blank(16, 16); } }
        internal static Bitmap slider_prev_disable { get { return Blank(16, 16); } }
        internal static Bitmap slider_prev_down { get { return Blank(16, 16); } }
        internal static Bitmap slider_prev_over { get { return Blank(16, 16); } }
        internal static Bitmap slider_prev_up { get { return Blank(16, 16); } }
        internal static Bitmap video_small { get { return Blank(16, 16); } }

        private static Bitmap Blank(int width, int height)
        {
            // new Bitmap(width, height) gives a 32-bit ARGB image whose pixels start fully
            // transparent, so these images draw nothing.
            return new Bitmap(width, height);
        }
    }
}
