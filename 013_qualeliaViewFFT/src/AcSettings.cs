/*
 * Holds the chart's curve, axis and drawing-order settings. LoadFromRegistry builds a minimal set:
 * one default axis and one curve read through CurveSettings.LoadFromRegistry with the default
 * input mode, index 0 and empty strings.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using qualelia.Utility;
using qualelia.FFT.Managed;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
	class AcSettings
	{
		public List<int>[] order; //array of lists that contains the drawing order of the curves
		public List<CurveSettings> curveSettingsList;
		public List<AxisValueSettings> axisSettingsList;

		public AcSettings()
		{
			this.curveSettingsList = new List<CurveSettings>();
			this.axisSettingsList = new List<AxisValueSettings>();
		}

		public static AcSettings LoadFromRegistry()
		{
			AcSettings settings = new AcSettings();

			settings.axisSettingsList.Add(new AxisValueSettings());
			settings.curveSettingsList.Add(
				CurveSettings.LoadFromRegistry(default(FFTInputMode), 0, "", ""));

			return settings;
		}
	}
}
