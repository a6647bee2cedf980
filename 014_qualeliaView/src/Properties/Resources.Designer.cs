namespace qualelia.View.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new PlaceholderResourceManager("qualelia.View.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Analog {
            get {
                return ResourceManager.GetString("Analog", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap arrows {
            get {
                object obj = ResourceManager.GetObject("arrows", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Axis {
            get {
                return ResourceManager.GetString("Axis", resourceCulture);
            }
        }
        
        internal static string Background {
            get {
                return ResourceManager.GetString("Background", resourceCulture);
            }
        }
        
        internal static string Chart {
            get {
                return ResourceManager.GetString("Chart", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap close {
            get {
                object obj = ResourceManager.GetObject("close", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string ColorValidateEnd {
            get {
                return ResourceManager.GetString("ColorValidateEnd", resourceCulture);
            }
        }
        
        internal static string ColorValidateIntro {
            get {
                return ResourceManager.GetString("ColorValidateIntro", resourceCulture);
            }
        }
        
        internal static string ColorValidateZones {
            get {
                return ResourceManager.GetString("ColorValidateZones", resourceCulture);
            }
        }
        
        internal static string DefaultSignal {
            get {
                return ResourceManager.GetString("DefaultSignal", resourceCulture);
            }
        }
        
        internal static string Digital {
            get {
                return ResourceManager.GetString("Digital", resourceCulture);
            }
        }
        
        internal static byte[] drag_ana {
            get {
                object obj = ResourceManager.GetObject("drag_ana", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] drag_copy {
            get {
                object obj = ResourceManager.GetObject("drag_copy", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] drag_dig {
            get {
                object obj = ResourceManager.GetObject("drag_dig", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] drag_mx1 {
            get {
                object obj = ResourceManager.GetObject("drag_mx1", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] drag_mx2 {
            get {
                object obj = ResourceManager.GetObject("drag_mx2", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] drag_sca {
            get {
                object obj = ResourceManager.GetObject("drag_sca", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] drag_trigger {
            get {
                object obj = ResourceManager.GetObject("drag_trigger", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] drag_Y {
            get {
                object obj = ResourceManager.GetObject("drag_Y", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap error {
            get {
                object obj = ResourceManager.GetObject("error", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap error_transparent {
            get {
                object obj = ResourceManager.GetObject("error_transparent", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Foreground {
            get {
                return ResourceManager.GetString("Foreground", resourceCulture);
            }
        }
        
        internal static string GridLines {
            get {
                return ResourceManager.GetString("GridLines", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap img_print {
            get {
                object obj = ResourceManager.GetObject("img_print", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string InvalidConfig {
            get {
                return ResourceManager.GetString("InvalidConfig", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap LargeToolbar {
            get {
                object obj = ResourceManager.GetObject("LargeToolbar", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string LegendInvisible {
            get {
                return ResourceManager.GetString("LegendInvisible", resourceCulture);
            }
        }
        
        internal static string LegendOpaque {
            get {
                return ResourceManager.GetString("LegendOpaque", resourceCulture);
            }
        }
        
        internal static string LegendTransparent {
            get {
                return ResourceManager.GetString("LegendTransparent", resourceCulture);
            }
        }
        
        internal static string MarkerGridVisibleAlways {
            get {
                return ResourceManager.GetString("MarkerGridVisibleAlways", resourceCulture);
            }
        }
        
        internal static string MarkerGridVisibleNever {
            get {
                return ResourceManager.GetString("MarkerGridVisibleNever", resourceCulture);
            }
        }
        
        internal static string MarkerGridVisibleWhenPaused {
            get {
                return ResourceManager.GetString("MarkerGridVisibleWhenPaused", resourceCulture);
            }
        }
        
        internal static string Menu_HideTabs {
            get {
                return ResourceManager.GetString("Menu_HideTabs", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap minus {
            get {
                object obj = ResourceManager.GetObject("minus", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap plus {
            get {
                object obj = ResourceManager.GetObject("plus", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap preferences {
            get {
                object obj = ResourceManager.GetObject("preferences", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Printing {
            get {
                return ResourceManager.GetString("Printing", resourceCulture);
            }
        }
        
        internal static string Recorder {
            get {
                return ResourceManager.GetString("Recorder", resourceCulture);
            }
        }
        
        internal static string Recorder_AutoColor_Descr {
            get {
                return ResourceManager.GetString("Recorder_AutoColor_Descr", resourceCulture);
            }
        }
        
        internal static string Recorder_AutoScale {
            get {
                return ResourceManager.GetString("Recorder_AutoScale", resourceCulture);
            }
        }
        
        internal static string Recorder_AutoScale_Descr {
            get {
                return ResourceManager.GetString("Recorder_AutoScale_Descr", resourceCulture);
            }
        }
        
        internal static string Recorder_BT {
            get {
                return ResourceManager.GetString("Recorder_BT", resourceCulture);
            }
        }
        
        internal static string Recorder_ColorAxis {
            get {
                return ResourceManager.GetString("Recorder_ColorAxis", resourceCulture);
            }
        }
        
        internal static string Recorder_Description {
            get {
                return ResourceManager.GetString("Recorder_Description", resourceCulture);
            }
        }
        
        internal static string Recorder_Design_Descr {
            get {
                return ResourceManager.GetString("Recorder_Design_Descr", resourceCulture);
            }
        }
        
        internal static string Recorder_FixedAxis {
            get {
                return ResourceManager.GetString("Recorder_FixedAxis", resourceCulture);
            }
        }
        
        internal static string Recorder_FixedGraphHeight {
            get {
                return ResourceManager.GetString("Recorder_FixedGraphHeight", resourceCulture);
            }
        }
        
        internal static string Recorder_Graph {
            get {
                return ResourceManager.GetString("Recorder_Graph", resourceCulture);
            }
        }
        
        internal static string Recorder_Graph2D {
            get {
                return ResourceManager.GetString("Recorder_Graph2D", resourceCulture);
            }
        }
        
        internal static string Recorder_LR {
            get {
                return ResourceManager.GetString("Recorder_LR", resourceCulture);
            }
        }
        
        internal static string Recorder_OneShot_Descr {
            get {
                return ResourceManager.GetString("Recorder_OneShot_Descr", resourceCulture);
            }
        }
        
        internal static string Recorder_Orientation_Descr {
            get {
                return ResourceManager.GetString("Recorder_Orientation_Descr", resourceCulture);
            }
        }
        
        internal static string Recorder_PlrAxis {
            get {
                return ResourceManager.GetString("Recorder_PlrAxis", resourceCulture);
            }
        }
        
        internal static string Recorder_Properties {
            get {
                return ResourceManager.GetString("Recorder_Properties", resourceCulture);
            }
        }
        
        internal static string Recorder_RemoveGraph {
            get {
                return ResourceManager.GetString("Recorder_RemoveGraph", resourceCulture);
            }
        }
        
        internal static string Recorder_RemoveYAxis {
            get {
                return ResourceManager.GetString("Recorder_RemoveYAxis", resourceCulture);
            }
        }
        
        internal static string Recorder_RestoreManual_Descr {
            get {
                return ResourceManager.GetString("Recorder_RestoreManual_Descr", resourceCulture);
            }
        }
        
        internal static string Recorder_RL {
            get {
                return ResourceManager.GetString("Recorder_RL", resourceCulture);
            }
        }
        
        internal static string Recorder_RunTrigger_Descr {
            get {
                return ResourceManager.GetString("Recorder_RunTrigger_Descr", resourceCulture);
            }
        }
        
        internal static string Recorder_ScaleX {
            get {
                return ResourceManager.GetString("Recorder_ScaleX", resourceCulture);
            }
        }
        
        internal static string Recorder_ScaleY {
            get {
                return ResourceManager.GetString("Recorder_ScaleY", resourceCulture);
            }
        }
        
        internal static string Recorder_ShowMarkerGrid {
            get {
                return ResourceManager.GetString("Recorder_ShowMarkerGrid", resourceCulture);
            }
        }
        
        internal static string Recorder_ShowSignalBars {
            get {
                return ResourceManager.GetString("Recorder_ShowSignalBars", resourceCulture);
            }
        }
        
        internal static string Recorder_ShowToolbar {
            get {
                return ResourceManager.GetString("Recorder_ShowToolbar", resourceCulture);
            }
        }
        
        internal static string Recorder_ShowValuesInLegend {
            get {
                return ResourceManager.GetString("Recorder_ShowValuesInLegend", resourceCulture);
            }
        }
        
        internal static string Recorder_SlopeMode {
            get {
                return ResourceManager.GetString("Recorder_SlopeMode", resourceCulture);
            }
        }
        
        internal static string Recorder_SlopeModeAlternating {
            get {
                return ResourceManager.GetString("Recorder_SlopeModeAlternating", resourceCulture);
            }
        }
        
        internal static string Recorder_SlopeModeEither {
            get {
                return ResourceManager.GetString("Recorder_SlopeModeEither", resourceCulture);
            }
        }
        
        internal static string Recorder_SlopeModeFalling {
            get {
                return ResourceManager.GetString("Recorder_SlopeModeFalling", resourceCulture);
            }
        }
        
        internal static string Recorder_SlopeModeRising {
            get {
                return ResourceManager.GetString("Recorder_SlopeModeRising", resourceCulture);
            }
        }
        
        internal static string Recorder_SpaceGraphsEqually {
            get {
                return ResourceManager.GetString("Recorder_SpaceGraphsEqually", resourceCulture);
            }
        }
        
        internal static string Recorder_StartRealtime_Descr {
            get {
                return ResourceManager.GetString("Recorder_StartRealtime_Descr", resourceCulture);
            }
        }
        
        internal static string Recorder_StartScrolling {
            get {
                return ResourceManager.GetString("Recorder_StartScrolling", resourceCulture);
            }
        }
        
        internal static string Recorder_StopRealtime_Descr {
            get {
                return ResourceManager.GetString("Recorder_StopRealtime_Descr", resourceCulture);
            }
        }
        
        internal static string Recorder_StopScrolling {
            get {
                return ResourceManager.GetString("Recorder_StopScrolling", resourceCulture);
            }
        }
        
        internal static string Recorder_StopTrigger_Descr {
            get {
                return ResourceManager.GetString("Recorder_StopTrigger_Descr", resourceCulture);
            }
        }
        
        internal static string Recorder_TB {
            get {
                return ResourceManager.GetString("Recorder_TB", resourceCulture);
            }
        }
        
        internal static string Recorder_Trigger {
            get {
                return ResourceManager.GetString("Recorder_Trigger", resourceCulture);
            }
        }
        
        internal static string Recorder_TriggerAuto {
            get {
                return ResourceManager.GetString("Recorder_TriggerAuto", resourceCulture);
            }
        }
        
        internal static string Recorder_TriggerAutoLevel {
            get {
                return ResourceManager.GetString("Recorder_TriggerAutoLevel", resourceCulture);
            }
        }
        
        internal static string Recorder_TriggerMode_Descr {
            get {
                return ResourceManager.GetString("Recorder_TriggerMode_Descr", resourceCulture);
            }
        }
        
        internal static string Recorder_TriggerNormal {
            get {
                return ResourceManager.GetString("Recorder_TriggerNormal", resourceCulture);
            }
        }
        
        internal static string Recorder_TriggerTime {
            get {
                return ResourceManager.GetString("Recorder_TriggerTime", resourceCulture);
            }
        }
        
        internal static string Recorder_TriggerType {
            get {
                return ResourceManager.GetString("Recorder_TriggerType", resourceCulture);
            }
        }
        
        internal static string Recorder_TriggerValue {
            get {
                return ResourceManager.GetString("Recorder_TriggerValue", resourceCulture);
            }
        }
        
        internal static string Recorder_XAxis {
            get {
                return ResourceManager.GetString("Recorder_XAxis", resourceCulture);
            }
        }
        
        internal static string Recorder_Xdiv {
            get {
                return ResourceManager.GetString("Recorder_Xdiv", resourceCulture);
            }
        }
        
        internal static string Recorder_Xmul {
            get {
                return ResourceManager.GetString("Recorder_Xmul", resourceCulture);
            }
        }
        
        internal static string Recorder_YAxis {
            get {
                return ResourceManager.GetString("Recorder_YAxis", resourceCulture);
            }
        }
        
        internal static string Recorder_Ydiv {
            get {
                return ResourceManager.GetString("Recorder_Ydiv", resourceCulture);
            }
        }
        
        internal static string Recorder_Ymul {
            get {
                return ResourceManager.GetString("Recorder_Ymul", resourceCulture);
            }
        }
        
        internal static string Recorder_ZoomOut {
            get {
                return ResourceManager.GetString("Recorder_ZoomOut", resourceCulture);
            }
        }
        
        internal static string Recorder_ZoomOut_Descr {
            get {
                return ResourceManager.GetString("Recorder_ZoomOut_Descr", resourceCulture);
            }
        }
        
        internal static string Recorder_ZoomOutAll {
            get {
                return ResourceManager.GetString("Recorder_ZoomOutAll", resourceCulture);
            }
        }
        
        internal static string Recorder_ZoomOutAll_Descr {
            get {
                return ResourceManager.GetString("Recorder_ZoomOutAll_Descr", resourceCulture);
            }
        }
        
        internal static string RemoveSignal {
            get {
                return ResourceManager.GetString("RemoveSignal", resourceCulture);
            }
        }
        
        internal static byte[] scale {
            get {
                object obj = ResourceManager.GetObject("scale", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string Signals {
            get {
                return ResourceManager.GetString("Signals", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap SmallToolbar {
            get {
                object obj = ResourceManager.GetObject("SmallToolbar", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap staticColorImage {
            get {
                object obj = ResourceManager.GetObject("staticColorImage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap staticValImage {
            get {
                object obj = ResourceManager.GetObject("staticValImage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string staticValue {
            get {
                return ResourceManager.GetString("staticValue", resourceCulture);
            }
        }
        
        internal static string strAlways {
            get {
                return ResourceManager.GetString("strAlways", resourceCulture);
            }
        }
        
        internal static string strAuto {
            get {
                return ResourceManager.GetString("strAuto", resourceCulture);
            }
        }
        
        internal static string strColor {
            get {
                return ResourceManager.GetString("strColor", resourceCulture);
            }
        }
        
        internal static string strDisabled {
            get {
                return ResourceManager.GetString("strDisabled", resourceCulture);
            }
        }
        
        internal static string strDynamicColor {
            get {
                return ResourceManager.GetString("strDynamicColor", resourceCulture);
            }
        }
        
        internal static string strFilled {
            get {
                return ResourceManager.GetString("strFilled", resourceCulture);
            }
        }
        
        internal static string strLengthChannel {
            get {
                return ResourceManager.GetString("strLengthChannel", resourceCulture);
            }
        }
        
        internal static string strLengthResolution {
            get {
                return ResourceManager.GetString("strLengthResolution", resourceCulture);
            }
        }
        
        internal static string strName {
            get {
                return ResourceManager.GetString("strName", resourceCulture);
            }
        }
        
        internal static string strNever {
            get {
                return ResourceManager.GetString("strNever", resourceCulture);
            }
        }
        
        internal static string strOffset {
            get {
                return ResourceManager.GetString("strOffset", resourceCulture);
            }
        }
        
        internal static string strPenWidth {
            get {
                return ResourceManager.GetString("strPenWidth", resourceCulture);
            }
        }
        
        internal static string TimeRangePositiveNumber {
            get {
                return ResourceManager.GetString("TimeRangePositiveNumber", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap trending {
            get {
                object obj = ResourceManager.GetObject("trending", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap trending_small {
            get {
                object obj = ResourceManager.GetObject("trending_small", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string TriggerMode_Auto {
            get {
                return ResourceManager.GetString("TriggerMode_Auto", resourceCulture);
            }
        }
        
        internal static string TriggerMode_AutoLevel {
            get {
                return ResourceManager.GetString("TriggerMode_AutoLevel", resourceCulture);
            }
        }
        
        internal static string TriggerMode_Normal {
            get {
                return ResourceManager.GetString("TriggerMode_Normal", resourceCulture);
            }
        }
        
        internal static string TriggerSlope_Alternating {
            get {
                return ResourceManager.GetString("TriggerSlope_Alternating", resourceCulture);
            }
        }
        
        internal static string TriggerSlope_Either {
            get {
                return ResourceManager.GetString("TriggerSlope_Either", resourceCulture);
            }
        }
        
        internal static string TriggerSlope_Falling {
            get {
                return ResourceManager.GetString("TriggerSlope_Falling", resourceCulture);
            }
        }
        
        internal static string TriggerSlope_Rising {
            get {
                return ResourceManager.GetString("TriggerSlope_Rising", resourceCulture);
            }
        }
        
        internal static string undefined {
            get {
                return ResourceManager.GetString("undefined", resourceCulture);
            }
        }
        
        internal static string UseXAxisLength {
            get {
                return ResourceManager.GetString("UseXAxisLength", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap zoom {
            get {
                object obj = ResourceManager.GetObject("zoom", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap zoomVertical {
            get {
                object obj = ResourceManager.GetObject("zoomVertical", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
