/*
 * Holds the settings of one video trigger channel and the signal conditions that start and stop
 * its recording. VideoTriggerChannelConfiguration owns two VideoTriggerConfiguration objects, one
 * for start and one for stop. It writes them, together with its own times, as one
 * VideoTriggerChannel XML element, and LoadFromXml reads each value back from the same nested
 * place. IsSame compares every saved setting, so callers can tell whether an edited copy differs
 * from the stored one, and CompareTo sorts channels by signal id.
 */
using System;
using qualelia.Utility;
using System.Xml;

namespace qualelia.Server.Archiver
{
    /// <summary>
    /// One trigger condition: a signal, a trigger type and a level. A channel keeps one of these
    /// for its start and one for its stop.
    /// </summary>
    [Serializable]
    public class VideoTriggerConfiguration
    {
        protected SignalId triggerSignal;
        protected TriggerType type;

        protected double level;

        /// <summary>
        /// Defaults to a rising edge at level 0 on signal id (0, 0, true); the channel constructor
        /// turns its stop copy into a falling edge.
        /// </summary>
        public VideoTriggerConfiguration()
        {
            triggerSignal = new SignalId(0, 0, true);
            type = TriggerType.RisingEdge;
            level = 0;
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        public VideoTriggerConfiguration(VideoTriggerConfiguration src)
        {
            triggerSignal = src.TriggerSignal;
            type = src.Type;
            level = src.Level;
        }

        public SignalId TriggerSignal
        {
            get { return triggerSignal; }
            set { triggerSignal = value; }
        }

        public TriggerType Type
        {
            get { return type; }
            set { type = value; }
        }

        public double Level
        {
            get { return level; }
            set { level = value; }
        }

        /// <summary>
        /// Expects a non-null config, because its properties are read directly; the channel IsSame
        /// relies on this method for both of its triggers.
        /// </summary>
        public bool IsSame(VideoTriggerConfiguration config)
        {
            if (TriggerSignal != config.TriggerSignal)
                return false;

            if (Type != config.Type)
                return false;

            if (Level != config.Level)
                return false;

            return true;
        }
    }


    [Serializable]
    public class VideoTriggerChannelConfiguration : IComparable<VideoTriggerChannelConfiguration>
    {
        protected bool active;
        protected string name;
        protected SignalId id;

        protected TimeSpan maxVideoTime;

        protected TimeSpan preTriggerTime;

        protected TimeSpan postTriggerTime;

        protected bool unconditionalStop;

        protected VideoTriggerConfiguration startTrigger;

        protected VideoTriggerConfiguration stopTrigger;

        //this is to store the state of the trigger channel, needed for stop trigger when button is pressed or autostart
        protected bool tempDisabled;

        /// <summary>
        /// New channels start active with a 30 second maximum, no pre or post time and an
        /// unconditional stop, and a falling-edge stop trigger paired with the rising-edge start
        /// default.
        /// </summary>
        public VideoTriggerChannelConfiguration()
        {
            active = true;
            name = "Video trigger";
            id = new SignalId(0, 0, true);

            maxVideoTime = TimeSpan.FromSeconds(30);

            preTriggerTime = TimeSpan.FromSeconds(0);

            postTriggerTime = TimeSpan.FromSeconds(0);

            unconditionalStop = true;

            startTrigger = new VideoTriggerConfiguration();

            stopTrigger = new VideoTriggerConfiguration();
            stopTrigger.Type = TriggerType.FallingEdge;

            tempDisabled = false;
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        public VideoTriggerChannelConfiguration(VideoTriggerChannelConfiguration src, int index)
        {
            active = src.Active;
            name = src.Name;
            // The new id keeps the source module number but takes index as its signal number, so
            // CameraIndex becomes index / 10; for example, index 23 gives camera 2.
            id = new SignalId((int) src.Id.ModuleNr, index, true);

            maxVideoTime = src.MaxVideoTime;

            preTriggerTime = src.PreTriggerTime;

            postTriggerTime = src.PostTriggerTime;

            unconditionalStop = src.UnconditionalStop;

            // Start and stop triggers are built anew from the source ones, so changing the copy's
            // trigger properties does not touch the trigger objects held by src.
            startTrigger = new VideoTriggerConfiguration(src.StartTrigger);

            stopTrigger = new VideoTriggerConfiguration(src.StopTrigger);

            // Runtime disable state is not copied, so a copy always starts enabled.
            tempDisabled = false;
        }

        public SignalId Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        /// <summary>
        /// The signal number carries the camera index in its tens and higher digits, and the setter
        /// keeps the units digit unchanged.
        /// </summary>
        public int CameraIndex
        {
            get
            {
                // Integer division drops the units digit: signal number 53 gives camera 5.
                return (int)id.SignalNr / 10;
            }
            set
            {
                // Clamps to 0..15 and keeps the units digit: with signal number 23, setting 5
                // gives 3 + 50 = 53, and setting 20 is clamped to 15, giving 3 + 150 = 153.
                int camIndex = Math.Max(0, Math.Min(15, value));
                id.SignalNr = (uint) ((int) id.SignalNr % 10 + camIndex * 10);
            }
        }

        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        /// <summary>
        /// TempDisabled is runtime state only: SaveToXml does not write it and IsSame does not
        /// compare it.
        /// </summary>
        public bool TempDisabled
        {
            get { return tempDisabled; }
            set { tempDisabled = value; }
        }

        public string Name
        {
            get { return name; }
            // A null or empty value is ignored, so this setter never makes the name blank.
            set { if (String.IsNullOrEmpty(value)) return;
            name = value; }
        }

        public TimeSpan MaxVideoTime
        {
            get { return maxVideoTime; }
            set { maxVideoTime = value; }
        }

        public TimeSpan PreTriggerTime
        {
            get { return preTriggerTime; }
            set { preTriggerTime = value; }
        }

        public TimeSpan PostTriggerTime
        {
            get { return postTriggerTime; }
            set { postTriggerTime = value; }
        }

        public bool UnconditionalStop
        {
            get { return unconditionalStop; }
            set { unconditionalStop = value; }
        }

        public VideoTriggerConfiguration StartTrigger
        {
            get { return startTrigger; }
            set { startTrigger = value; }
        }

        public VideoTriggerConfiguration StopTrigger
        {
            get { return stopTrigger; }
            set { stopTrigger = value; }
        }

        #region Saving & Loading

        /// <summary>
        /// PreTriggerTime is written inside StartTrigger, and UnconditionalStop and PostTriggerTime
        /// inside StopTrigger; LoadFromXml expects exactly this nesting. Trigger types are stored
        /// as their integer values, so reordering TriggerType would change the meaning of saved
        /// files.
        /// </summary>
        public virtual void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("VideoTriggerChannel");
            XmlHelper.AddElement(xmlOut, "Id", Id.ToString());
            XmlHelper.AddElement(xmlOut, "Name", Name);
            XmlHelper.AddElement(xmlOut, "Active", Active);
            XmlHelper.AddElement(xmlOut, "MaxVideoTime", MaxVideoTime);
            xmlOut.WriteStartElement("StartTrigger");
            XmlHelper.AddElement(xmlOut, "PreTriggerTime", PreTriggerTime);
            XmlHelper.AddElement(xmlOut, "TriggerSignal", startTrigger.TriggerSignal.ToString());
            XmlHelper.AddElement(xmlOut, "TriggerType", (int) startTrigger.Type);
            XmlHelper.AddElement(xmlOut, "TriggerLevel", startTrigger.Level);
            xmlOut.WriteEndElement();
            xmlOut.WriteStartElement("StopTrigger");
            XmlHelper.AddElement(xmlOut, "Unconditional", UnconditionalStop);
            XmlHelper.AddElement(xmlOut, "PostTriggerTime", PostTriggerTime);
            XmlHelper.AddElement(xmlOut, "TriggerSignal", stopTrigger.TriggerSignal.ToString());
            XmlHelper.AddElement(xmlOut, "TriggerType", (int) stopTrigger.Type);
            XmlHelper.AddElement(xmlOut, "TriggerLevel", stopTrigger.Level);
            xmlOut.WriteEndElement();
            xmlOut.WriteEndElement();
        }

        public virtual void LoadFromXml(XmlNode videoNode, int version)
        {
            // A node with any other name is ignored, and every setting stays unchanged.
            if (videoNode.Name != "VideoTriggerChannel")
                return;

            // Each read passes the current value as the fallback argument, and the values go
            // through the property setters, so an empty Name read here is still dropped by the
            // Name setter.
            Id = SignalId.Parse(XmlHelper.LoadElementString(videoNode, "Id", Id.ToString()));
            Name = XmlHelper.LoadElementString(videoNode, "Name", Name);
            Active = XmlHelper.LoadElementBool(videoNode, "Active", Active);
            MaxVideoTime = XmlHelper.LoadElementTimeSpan(videoNode, "MaxVideoTime", MaxVideoTime);
            // Trigger values are written into the existing start and stop objects rather than
            // replacing them. A missing StartTrigger or StopTrigger element leaves that whole
            // group as it was, including its pre or post time.
            XmlNode stNode = videoNode["StartTrigger"];
            if (stNode != null)
            {
                PreTriggerTime = XmlHelper.LoadElementTimeSpan(stNode, "PreTriggerTime", PreTriggerTime);
                startTrigger.TriggerSignal = SignalId.Parse(XmlHelper.LoadElementString(stNode, "TriggerSignal", startTrigger.TriggerSignal.ToString()));
                startTrigger.Type = (TriggerType) XmlHelper.LoadElementInt(stNode, "TriggerType", (int) startTrigger.Type);
                startTrigger.Level = XmlHelper.LoadElementDouble(stNode, "TriggerLevel", startTrigger.Level);
            }
            stNode = videoNode["StopTrigger"];
            if (stNode != null)
            {
                UnconditionalStop = XmlHelper.LoadElementBool(stNode, "Unconditional", UnconditionalStop);
                PostTriggerTime = XmlHelper.LoadElementTimeSpan(stNode, "PostTriggerTime", PostTriggerTime);
                stopTrigger.TriggerSignal = SignalId.Parse(XmlHelper.LoadElementString(stNode, "TriggerSignal", stopTrigger.TriggerSignal.ToString()));
                stopTrigger.Type = (TriggerType)XmlHelper.LoadElementInt(stNode, "TriggerType", (int)stopTrigger.Type);
                stopTrigger.Level = XmlHelper.LoadElementDouble(stNode, "TriggerLevel", stopTrigger.Level);
            }
        }
        #endregion

        /// <summary>
        /// Compares every setting that SaveToXml writes, in the same grouping, and returns false
        /// for a null channel; TempDisabled is left out.
        /// </summary>
        public virtual bool IsSame(VideoTriggerChannelConfiguration channel)
        {
            if (channel == null)
                return false;

            if (Id != channel.Id)
                return false;

            if (Name != channel.Name)
                return false;

            if (Active != channel.Active)
                return false;

            if (MaxVideoTime != channel.MaxVideoTime)
                return false;

            if (PreTriggerTime != channel.PreTriggerTime)
                return false;

            if (!StartTrigger.IsSame(channel.StartTrigger))
                return false;

            if (UnconditionalStop != channel.UnconditionalStop)
                return false;

            if (PostTriggerTime != channel.PostTriggerTime)
                return false;
            
            if (!StopTrigger.IsSame (channel.StopTrigger))
                return false;

            return true;
        }

        public int CompareTo(VideoTriggerChannelConfiguration other)
        {
            // Orders channels by SignalId alone, so sorting puts channels in id order regardless
            // of name or active state.
            return id.CompareTo(other.id);
        }
    }
}
