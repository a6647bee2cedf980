using System;
using System.ComponentModel.Design;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Drawing.Design;

namespace qualelia.Client.View.Plr.Designer
{
    /// <summary>
    /// This custom serializable class extends the default ToolboxItem behavior to
    /// provide a custom image and display name for Toolbox items that represent our custom
    /// Panel. When the Toolbox wants to create an item, it calls our CreateComponentsCore
    /// to return a new Panel object. Because most of the behavior of this class is in
    /// the custom Panel object, much of this code often doesn't change between apps.
    /// </summary>
    [Serializable]
    internal class PlrToolboxItem : ToolboxItem
    {
        private ViewObjectInfo objectInfo;

        /// <summary>
        /// Create a construction for our ToolboxItem. We pass in our Panel so that
        /// the Toolbox can learn about its associated display name and image. 
        /// </summary>
        public PlrToolboxItem(ViewObjectInfo viewObject)
        {
            objectInfo = viewObject;
            DisplayName = viewObject.DisplayName;
            Bitmap = (System.Drawing.Bitmap)viewObject.Image;
            Company = "qualelia AG";
        }

		/// <summary>
		/// Deserialization Constructor. 
		/// </summary>
		protected PlrToolboxItem(SerializationInfo info, StreamingContext context)
		{
			Deserialize(info, context);
		}

        /// <summary>
        /// This override serializes our ToolboxItem.
        /// </summary>
        protected override void Serialize(SerializationInfo info, StreamingContext context)
        {
            base.Serialize (info, context);
            info.AddValue ("ViewObject", objectInfo);
        }

        /// <summary>
        /// This override deserializes our ToolboxItem.
        /// </summary>
        protected override void Deserialize(SerializationInfo info, StreamingContext context)
        {
            base.Deserialize (info, context);
            objectInfo = info.GetValue("ViewObject", typeof(ViewObjectInfo)) as ViewObjectInfo;
        }

        /// <summary>
        /// This override is called by the designer to create a child
        /// component instance (in this case, our Panel) to place on the design time surface.
        /// This is necessary because our base ToolboxItem stores the type of control we want
        /// created, not an instance of that type.
        /// </summary>
        protected override IComponent[] CreateComponentsCore(System.ComponentModel.Design.IDesignerHost host)
        {
            // Get the PlrView and create a new IView object
            PlrView plr = host.GetService(typeof(PlrView)) as PlrView;
            IView view = objectInfo.CreateInstance(plr.Host);
            view.MainControl.Tag = view;//this is used in selecting the correct control to drag
            // Add created view control to container
            host.Container.Add(view.MainControl);
            // Return control as array. Only one object created. Should never be null.
            return new IComponent[] { view.MainControl };
        }
    }
}
