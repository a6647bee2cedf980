using System.ComponentModel.Design;
using System.ComponentModel;


namespace qualelia.Client.View.Plr.Designer
{
    class PlrDesignSurface : DesignSurface
    {
        protected override IDesigner CreateDesigner(IComponent component, bool rootDesigner)
        {
            if (rootDesigner)
            {
                return base.CreateDesigner(component, rootDesigner);
            }

            // return our wrapper object to determine any behaviors for our design surface
            return new GenericViewObjectDesigner();
        }
    }
}
