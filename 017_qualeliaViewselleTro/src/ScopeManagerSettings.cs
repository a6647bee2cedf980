/*
 * Gathers one instance of each settings type into public fields and fills them all in one pass
 * through LoadFromRegistry, where each part loads itself and only ResourcesSettings receives the
 * plrHost flag.
 */
using System.Collections.Generic;
using qualelia.View.Utility;

namespace qualelia.View.selleTro
{
    // utility class that stores all settings for selleTroManager at once
    internal class ScopeManagerSettings
    {
        public ScopeManagerSettings()
        {
            // The lists must exist before LoadFromRegistry runs, because its collection
            // initializers call Add on these instances rather than creating new lists.
            axisValueSettingsList = new List<AxisValueSettings>();
            curveSettingsList = new List<CurveSettings>();
        }

        public ScopeGeneralSettings generalSettings;
        public ScopeLayoutSettings layoutSettings;
        public ScopeMarkerSettings markerSettings;
        public PrintSettings printSettings;
        public ResourcesSettings resourcesSettings;
        public AxisBaseSettings axisBaseSettings;
        public List<AxisValueSettings> axisValueSettingsList;
        public List<CurveSettings> curveSettingsList;
        public TriggerSettings triggerSettings;

        #region registry methods

        public static ScopeManagerSettings LoadFromRegistry(bool plrHost)
        {
            // Initializers run in the order written. The curve list ends with the analog entry,
            // then the digital one, the axis value list holds one entry, and printSettings is
            // created fresh rather than loaded.
            return new ScopeManagerSettings()
            {
                generalSettings = ScopeGeneralSettings.LoadFromRegistry(),
                layoutSettings = ScopeLayoutSettings.LoadFromRegistry(),
                markerSettings = ScopeMarkerSettings.LoadFromRegistry(),
                printSettings = new PrintSettings(),
                resourcesSettings = ResourcesSettings.LoadFromRegistry(plrHost),
                curveSettingsList = { CurveSettings.LoadAnalogPref(), CurveSettings.LoadDigitalPref() },
                axisBaseSettings = AxisBaseSettings.LoadFromRegistry(),
                axisValueSettingsList = { AxisValueSettings.LoadFromRegistry() },
                triggerSettings = TriggerSettings.LoadFromRegistry()
            };
        }
        #endregion
    }
}
