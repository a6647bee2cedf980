using System.Collections.Generic;
using qualelia.Client.Data;

namespace qualelia.Client.View.Plr.ViewObjects.Flatness
{
    /// <summary>
    /// Represents a vector channel (or u,v,w) controling all rotors
    /// of the FlatnessView
    /// </summary>
    class RotorVector : IHighlightable
    {

        /// <summary>
        /// FlatnessView reference
        /// </summary>
        private FlatnessView view;

        /// <summary>
        /// The vector channels
        /// First channel is for X-Tension rotors
        /// Second channel is for rotor colors
        /// Third channel is for rotor profiles
        /// </summary>
        private IVectorChannelInfo[] channels;

        /// <summary>
        /// flag whether rotors are highlighted
        /// </summary>
        private bool highlighted;

        public RotorVector(FlatnessView view)
        {
            this.view = view;
            channels = new IVectorChannelInfo[3];
        }


        /// <summary>
        /// Unregisters all referneces to the vector channels
        /// Successive calls of channel methods are invalid
        /// </summary>
        public void Dispose ()
        {
            for (int i = 0; i < channels.Length; i++)
            {
                SetChannelId("", i);
            }
        }

        #region highlight

        /// <summary>
        /// Gets or sets whether the rotors of this vector channel are highlighted
        /// </summary>
        public bool Highlighted
        {
            get
            {
                return highlighted;
            }
            set
            {
                if (value != highlighted)
                {
                    highlighted = value;
                    foreach (Rotor rotor in view.rotors)
                    {
                        rotor.Highlighted = value;
                    }
                }
            }
        }

        #endregion

        #region channels

        /// <summary>
        /// Sets a new channel out of the given id string at the given index
        /// </summary>
        /// <param name="id">new channel id</param>
        /// <param name="i">
        /// Channel index:
        /// 0: X-Tension
        /// 1: Color
        /// 2: Profile
        /// </param>
        public void SetChannelId(string id, int i)
        {
            IDataProvider provider = view.provider;

            if (channels[i] != null)
            {
                //only update if the vector is really different
                if (channels[i].Id == id)
                {
                    for (int j = 0; channels[i].SubChannels != null && j < view.rotors.Count && j < channels[i].SubChannels.Length; j++)
                    {
                        view.rotors[j].SetChannel(channels[i].SubChannels[j], true, i);
                    }
                    return;
                }

                provider.RemoveReferences(new string[] { channels[i].Id });
                channels[i] = null;
            }
            
            foreach (Rotor rotor in view.rotors)
            {
                rotor.SetChannel(null, false, i);
            }

            IChannelInfo[] newChannel = provider.AddReferences(new string[] { id });

            if (newChannel.Length > 0)
            {
                channels[i] = newChannel[0] as IVectorChannelInfo;

                if (channels[i] != null)
                {
                    if (channels[i].SubChannels != null)
                    {
                        for (int j = 0; j < view.rotors.Count && j < channels[i].SubChannels.Length; j++)
                        {
                            view.rotors[j].SetChannel(channels[i].SubChannels[j], true, i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns whether the vector channel at the given index is used for this vector channel
        /// </summary>
        /// <param name="i">
        /// Channel index:
        /// 0: X-Tension
        /// 1: Color
        /// 2: Profile
        /// </param>
        public bool HasChannel(int i)
        {
            return channels[i] != null;
        }

        /// <summary>
        /// Gets whether this vector channel is valid
        /// </summary>
        public bool Valid
        {
            get
            {
                return channels[0] == null || channels[0].Valid;
            }
        }

        /// <summary>
        /// Gets the channel name of this vector channel
        /// (just the first channel, if existing)
        /// </summary>
        public string ChannelName
        {
            get
            {
                if (channels[0] != null)
                {
                    return view.idParser.GetDisplayName(channels[0].Id);
                }
                return "";
            }
        }

        /// <summary>
        /// Adds all the used channels to list
        /// </summary>
        public void GetChannels(List<string> list)
        {
            for (int i = 0; i < 3; i++)
            {
                if (HasChannel(i))
                {
                    list.Add(channels[i].Id);
                }
            }
        }

        #endregion
    }
}
