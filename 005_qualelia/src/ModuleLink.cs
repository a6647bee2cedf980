/*
 * The link type of AnxModule2. It reports whether another link is a DeviceLink and leaves add and
 * remove checks to the owning module.
 */
using System;

    [Serializable]
    public class ModuleLink : SignalLink, ComponentBase2
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ModuleLink(ModuleBase parent, string name, LinkDirection direction)
            : base(parent, name, direction)
        {
        }

        public override void SetDefaultRegion()
        {
            this.region = 118;
        }

        public virtual bool IsDeviceLink(SignalLink link, ref string source)
        {
            // source is not used; the result depends only on the link's type.
            return (link is DeviceLink);
        }

        public virtual bool CanAddModule(SignalLink link)
        {
            // The owning module must be an AnxModule2, otherwise the cast throws
            // InvalidCastException.
            bool res = ((AnxModule2)module).CanApply(link.module);

            return res;
        }

        public virtual bool CanRemoveModule(SignalLink link)
        {
            bool res = ((AnxModule2)module).CanRevert(link.module);

            return res;
        }
    }
