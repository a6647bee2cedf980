/*
 * Shows help only when the HelpNamespace file exists, while the designer always sees help as
 * enabled.
 */
using System.Windows.Forms;

using System.IO;

namespace qualelia.Utility.Help
{
	public class HelpProviderEx : HelpProvider
	{
		protected bool bEnabled;
		public HelpProviderEx()
		{
			bEnabled = true;
		}

		public bool Enabled
		{
			get {return bEnabled;}
		}

        public override string HelpNamespace
        {
            get
            {
                return base.HelpNamespace;
            }
            set
            {
                base.HelpNamespace = value;
                // Whether the file exists is checked once, when the namespace is set.
                bEnabled = File.Exists(value);
            }
        }

        public override bool GetShowHelp(Control ctl)
        {
            // At design time help is shown even without the file.
            return ((bEnabled || DesignMode) && base.GetShowHelp(ctl));
        }
	}
}
