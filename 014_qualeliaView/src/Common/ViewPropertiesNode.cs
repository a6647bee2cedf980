/*
 * Defers building a property page until it is first shown. The node stores the page type, its
 * constructor arguments and the data to edit. The PreferencesControl getter then creates the page,
 * loads the data into it and sets up help. SaveDatasource and ValidateData reach the page only
 * once it exists, so pages the user never opened are neither saved nor validated. One static
 * HelpProvider is shared by every node.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace qualelia.View.Common
{
	internal class ViewPropertiesNode : IViewPropertiesValidateNode
	{
		/// <summary>
		/// When null, pages are created without any help settings.
		/// </summary>
		public static HelpProvider HelpProvider;
		private string name;
		private Image image;
        private Type ctrlType;
		internal object dataSource;
		protected Control ctrl;
		private string helpTopic;
		List<qualelia.Client.View.IViewPreferencesNode> nodes;
        bool bPref;
        object[] constructorArgs;

		#region Constructors
		/// <summary>
		/// The params array receives an empty array here, not null, so creation takes the
		/// constructorArgs branch with no arguments, which selects the parameterless constructor.
		/// </summary>
		public ViewPropertiesNode(string name, Image image, Type ctrlType, object dataSource, string helpTopic)
            : this(name, image, ctrlType, dataSource, helpTopic, false)
		{
		}

        public ViewPropertiesNode(string name, Image image, Type ctrlType, object dataSource, string helpTopic, bool bPref, params object[] constructorArgs)
		{
			this.name = name;
			this.image = image;
            this.ctrlType = ctrlType;
            this.dataSource = dataSource;
            this.helpTopic = helpTopic;
            this.ctrl = null;
            this.nodes = new List<qualelia.Client.View.IViewPreferencesNode>(1);	            
            this.bPref = bPref;
            this.constructorArgs = constructorArgs;
		}
		#endregion

        public bool IsControlCreated { get { return ctrl != null; } }
		#region IViewPreferencesNode Members
		public string NodeName
		{
			get { return name; }
		}


		public Image NodeImage
		{
			get { return image; }
		}

		public virtual Control PreferencesControl
		{
			get
			{
				// The page is created once and later reads return the cached control. The wait
				// cursor is restored in finally even if construction or loading throws.
				if (ctrl == null)
				{
					Cursor c = Cursor.Current;
					Cursor.Current = Cursors.WaitCursor;
					try
					{
                        IViewPropertiesNode node;
                        if (constructorArgs != null)
                        {
                            // ctrlType must implement IViewPropertiesNode, otherwise the as-cast
                            // yields null and the LoadDatasource call below throws.
                            node = Activator.CreateInstance(ctrlType, constructorArgs) as IViewPropertiesNode;
                        }
                        else
                        {
                            node = Activator.CreateInstance(ctrlType) as IViewPropertiesNode;
                        }
                        node.LoadDatasource(dataSource, bPref);
                        ctrl = node.PreferencesControl;
                        SetHelpTopic();
					}
					finally
					{
						Cursor.Current = c;
					}
				}
				return ctrl;
			}
		}

		public List<qualelia.Client.View.IViewPreferencesNode> Nodes
		{
			get { return nodes; }
		}
		#endregion

		#region public methods
		/// <summary>
		/// Empty because the data arrives through the constructor and is handed to the page when
		/// PreferencesControl creates it.
		/// </summary>
		public virtual void LoadDatasource(object datasource, bool bPreferences)
		{
		}

        public virtual void SaveDatasource(bool bApplyToPreferences)
        {
            if (ctrl == null) //never loaded
                return;
            // This returns the cached control, which must itself implement IViewPropertiesNode for
            // the save to reach it.
            IViewPropertiesNode node = PreferencesControl as IViewPropertiesNode;
            node.SaveDatasource(bApplyToPreferences);
        }

		public bool ValidateData()
		{
			// A page that was never opened, or one without validation, counts as valid.
			if (ctrl == null)
				return true;
			IViewPropertiesValidateNode node = PreferencesControl as IViewPropertiesValidateNode;
			if (node == null)
				return true;
			return node.ValidateData();
		}

		#endregion

		#region private methods

		private void SetHelpTopic()
		{
			if (HelpProvider == null)
				return;
			HelpProvider.SetShowHelp(ctrl, true);
			HelpProvider.SetHelpNavigator(ctrl, HelpNavigator.Topic);
			// An empty topic falls back to the fixed keyword 608.htm.
			if (helpTopic != "")
				HelpProvider.SetHelpKeyword(ctrl, helpTopic);
			else
                HelpProvider.SetHelpKeyword(ctrl, "608.htm");
		}
		#endregion
	}
}
