/*
 * Adds a HelpContextID property to every Control on a form. When F1 is pressed on a control with
 * an ID, that topic is opened in HelpFile. IDs live in a Hashtable keyed by control, where -1
 * means no help. The HelpRequested handler is attached only while a control's ID is not -1.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;


namespace qualelia.Utility.Help
{
    [ProvideProperty("HelpContextID", typeof(Control))]
    public class ContextIDHelpProvider : System.ComponentModel.Component, IExtenderProvider
    {
        private class ContextID
        {
            /// <summary>
            /// -1 means no help topic.
            /// </summary>
            public int  ID;

            public ContextID(int val)
            {
                ID = val; 
            }
		
        }
        private string helpFile;
        private Hashtable properties;

        public ContextIDHelpProvider()
        {
            properties = new Hashtable();
            helpFile   = "";
        }

        public ContextIDHelpProvider(IContainer parent)
            : this()
        {
            // Adding the provider to the container ties its disposal to the container's disposal.
            parent.Add(this);
        }

        public ContextIDHelpProvider(string helpFile)
            : this()
        {
            this.helpFile = helpFile;
        }

        public bool CanExtend(object o)
        {
            if (o is Control)
                return true;
            return false;
        }

        public string HelpFile
        {
            get
            {
                return helpFile;
            }

            set
            {
                helpFile = value;
            }
        }

        public void SetHelpContextID(Control ctrl, int value)
        {
            // The lookup creates an entry with -1 if the control has none, so the comparison below
            // always has a value.
            ContextID ctx = GetContextId(ctrl);

            // Leaving early on an unchanged value also keeps the handler from being attached
            // twice.
            if (ctx.ID == value)
            {
                return;
            }

            // If the user has just assigned a valid HelpKeyword then it means
            // the control CAN be a target for a F1 help request, so we need to
            // ensure we have an event handler assigned.
            if (ctx.ID == -1)
            {
                ctrl.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnHelpRequested);
            }
            // Otherwise, if the string is being removed, then remove the event handler
            // as there no point in calling it when we know there is no help available.
            else if (value == -1)
            {
                // Removing with a new delegate works because delegates compare equal by target and
                // method.
                ctrl.HelpRequested -= new System.Windows.Forms.HelpEventHandler(this.OnHelpRequested);
            }

            ctx.ID = value;
        }

        public int GetHelpContextID(Control ctrl)
        {
            // Reading the ID of an unset control also stores -1 for it.
            return GetContextId(ctrl).ID;
        }

        private bool ShouldSerializeHelpContextID(Control ctrl)
        {
            // The designer finds ShouldSerialize and Reset by naming convention; only IDs other
            // than -1 are written to the form's code.
            return !(GetContextId(ctrl).ID == -1);
        }

        private void ResetHelpContextID(Control ctrl)
        {
            SetHelpContextID(ctrl, -1);
        }

        private ContextID GetContextId(Control ctrl)
        {
            ContextID ctx = properties[ctrl] as ContextID;

            if (ctx == null)
            {
                ctx = new ContextID(-1);
                properties[ctrl] = ctx;
            }

            return ctx;
        }

		private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
		{
			// Can only handle Control help requests
			Control ctrl = sender as Control;

			// Without a help file the event stays unhandled, so the control's default help
			// handling runs.
			if (ctrl == null || helpFile == "")
			{
				return;
			}

			// Ask for the KeyWord for the Control making the call
			int contextID = GetContextId(ctrl).ID;

			// We can only popup help for values greater than -1
			if (contextID != -1)
			{
                // The control's ID is passed as the topic id within helpFile.
                System.Windows.Forms.Help.ShowHelp(ctrl, helpFile, HelpNavigator.TopicId, contextID);

                // Tell .NET not to call our parent, as we have now done the necessary action
				hlpevent.Handled = true;
			}
		}
    }
}
