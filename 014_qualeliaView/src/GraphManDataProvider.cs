/*
 * Forwards to the host's data provider, passing additions and digital checks straight through
 * while letting removals be batched. BeginRemoveReferences and EndRemoveReferences calls nest by a
 * counter. While that counter is above zero, removed ids are queued rather than forwarded.
 */
using System.Collections.Generic;

using qualelia.Client.View;
using qualelia.Client.Data;

namespace qualelia.View {
	class GraphManDataProvider : IDataProvider {
		private IViewHost host;
		private int removeRefCounter;
		private List<string> removeIds;

		public GraphManDataProvider(IViewHost host) {
			this.host = host;
			removeRefCounter = 0;
			removeIds = new List<string>();
		}

		#region IDataProvider Members

		public IChannelInfo[] AddReferences(string[] ids) {
			return host.DataProvider.AddReferences(ids);
		}

		public void RemoveReferences(string[] ids) {
			if (removeRefCounter == 0) {
				host.DataProvider.RemoveReferences(ids);
			} else {
				removeIds.AddRange(ids);
			}
		}

		public bool IsDigital(string id){
			return host.DataProvider.IsDigital(id);
		}

		#endregion

		public void BeginRemoveReferences() {
			removeRefCounter++;
		}

		public void EndRemoveReferences() {
			removeRefCounter--;
			// Queued ids, including any duplicates, are sent in one call only when the outermost
			// End brings the counter back to zero.
			if (removeRefCounter == 0 && removeIds.Count > 0) {
				host.DataProvider.RemoveReferences(removeIds.ToArray());
				removeIds.Clear();
			}
		}
	}
}
