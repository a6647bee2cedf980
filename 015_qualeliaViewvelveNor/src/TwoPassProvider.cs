using System;
using System.Collections.Generic;
using qualelia.Client.Data;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// Implements a special provider interface that allowes it to change references in two passes.
    /// This way, the user might unregister stuff but subscribe it again in the next pass and not revive() unnecessarily. 
    /// </summary>
	internal class TwoPassProvider
	{
		int changeCounter;
		IDataProvider provider;

		List<string> removeIds;
		List<string> addIds;
		List<TwoPassProvidable> addObjects;

		public TwoPassProvider(qualelia.Client.View.IViewHost host)
		{
			if (host == null || host.DataProvider == null)
			{
				throw new NullReferenceException();
			}

			changeCounter = 0;
			provider = host.DataProvider;
			
			removeIds = new List<string>();
			addIds = new List<string>();
			addObjects = new List<TwoPassProvidable>();
		}

		public void StartReferenceChange()
		{
			if (changeCounter == 0) // only check once
			{
				if (removeIds.Count > 0 || addIds.Count > 0)
				{
					throw new NotSupportedException();
				}
			}

			++changeCounter;
		}

		public void AddReference(String id, TwoPassProvidable obj)
		{
			addIds.Add(id);
			addObjects.Add(obj);
		}

		public void RemoveReference(String id)
		{
			removeIds.Add(id);
		}

		public void StopReferenceChange()
		{
			--changeCounter;

			if (changeCounter < 0)
			{
				throw new NotSupportedException();
			}

			if (changeCounter == 0)
			{
				if (removeIds.Count > 0 || addIds.Count > 0)
				{
					if (provider != null)
					{
						IChannelInfo[] channelInfos = provider.AddReferences(addIds.ToArray());
						for (int i = 0; i < addIds.Count; ++i)
						{
							addObjects[i].ChannelInfo = channelInfos[i];
						}

						provider.RemoveReferences(removeIds.ToArray());
					}

					addIds.Clear();
					removeIds.Clear();
					addObjects.Clear();
				}
			}
		}
	}
}
