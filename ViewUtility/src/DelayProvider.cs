using System.Collections.Generic;
using qualelia.Client.Data;
using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Passes channel references on to the host's data provider; between BeginRemoveReferences and
    /// EndRemoveReferences removals are collected and released at once, so a channel removed and
    /// added again during a reconfiguration is not unloaded in between.
    /// </summary>
    public class DelayProvider : IDataProvider
    {
        private IViewHost host;
        private int removeRefCounter;
        private List<string> removeIds;

        public DelayProvider(IViewHost host)
        {
            this.host = host;
            removeRefCounter = 0;
            removeIds = new List<string>();
        }

        #region IDataProvider Members

        public IChannelInfo[] AddReferences(string[] ids)
        {
            return host.DataProvider.AddReferences(ids);
        }

        public void RemoveReferences(string[] ids)
        {
            if (removeRefCounter == 0)
                host.DataProvider.RemoveReferences(ids);
            else
                removeIds.AddRange(ids);
        }

        public bool IsDigital(string id)
        {
            return host.DataProvider.IsDigital(id);
        }

        #endregion

        public void BeginRemoveReferences()
        {
            removeRefCounter++;
        }

        public void EndRemoveReferences()
        {
            removeRefCounter--;
            if (removeRefCounter == 0 && removeIds.Count > 0)
            {
                host.DataProvider.RemoveReferences(removeIds.ToArray());
                removeIds.Clear();
            }
        }
    }
}
