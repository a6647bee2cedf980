/*
 * Gathers the settings of one trigger: a signal with an edge type and level, an optional text
 * string, an optional periodic schedule and an optional pool of signals. Each Use flag only
 * switches its part on or off; the part's settings are kept while it is off. The periodic and pool
 * parts are created in the constructor and exposed without setters, so callers edit them in place
 * rather than replacing them. IsSame compares every field, including those of disabled parts.
 */
using System;

namespace qualelia.Server.Archiver
{
	[Serializable]
    public class TriggerConfiguration
    {
        protected SignalId triggerSignal;
        protected TriggerType type;
        protected double level;
        protected string technostring;
        protected bool useTechno;

        protected PeriodicTriggerConfig periodic;
        protected bool usePeriodic;

        protected bool useTriggerPool;
        protected TriggerPoolConfiguration triggerPool;

        public TriggerConfiguration()
        {
            triggerSignal = new SignalId(0,0,true);
            type = TriggerType.RisingEdge;
            level = 0.0;
            technostring = string.Empty;
            useTechno = false;

            periodic = new PeriodicTriggerConfig();
            usePeriodic = false;

            useTriggerPool = false;
            triggerPool = new TriggerPoolConfiguration();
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

        public string Technostring
        {
            get { return technostring; }
            set
            {
                // Null is stored as empty, so the field never holds null and a null value set here
                // compares equal to an empty one in IsSame.
                if (value != null)
                    technostring = value;
                else
                    technostring = string.Empty;
            }
        }

        public bool UseTechno
        {
            get { return useTechno; }
            set { useTechno = value; }
        }

        public PeriodicTriggerConfig PeriodicTrigger
        {
            get { return periodic; }
        }

        public bool UsePeriodicTrigger
        {
            get { return usePeriodic; }
            set { usePeriodic = value; }
        }

        public bool UseTriggerPool
        {
            get { return useTriggerPool; }
            set { useTriggerPool = value; }
        }

        public TriggerPoolConfiguration TriggerPool
        {
            get { return triggerPool; }
        }

		/// <summary>
		/// Disabled parts still count: two configurations that differ only in a schedule whose
		/// UsePeriodicTrigger is false are not the same.
		/// </summary>
		public bool IsSame(TriggerConfiguration config)
		{
            if (TriggerSignal != config.TriggerSignal)
				return false;
			if (Type != config.Type)
				return false;
			if (Level != config.Level)
				return false;
			if (Technostring != config.Technostring)
				return false;
			if (UseTechno != config.UseTechno)
				return false;
			if (usePeriodic != config.usePeriodic)
				return false;
            if (!periodic.IsSame(config.periodic))
				return false;
			if (useTriggerPool != config.useTriggerPool)
				return false;
            if (!triggerPool.IsSame(config.triggerPool))
				return false;
			return true;
		}
    }
}
