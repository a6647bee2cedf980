using System.Windows.Forms;
using qualelia.Client.View;
using qualelia.Client.View;


#pragma warning disable 108

namespace qualelia.View.Common
{
    /// <summary>
    /// Interface for nodes in view properties
    /// </summary>
    interface IViewPropertiesNode : IViewPreferencesNode
    {
        void LoadDatasource(object datasource,bool bPreferences);
        void SaveDatasource(bool bApplyToPreferences);
    }

    /// <summary>
    /// Interface for nodes in view properties that support validation
    /// </summary>
    interface IViewPropertiesValidateNode : IViewPropertiesNode
    {
        bool ValidateData();
    }
}
