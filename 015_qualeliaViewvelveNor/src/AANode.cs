/*
 * Abstract contract for nodes: each subclass supplies settable bounds, a pair of calls that block
 * and then restore drops onto its children, disposal, XML output, and lookups that locate a
 * control or collect controls in order.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace qualelia.View.velveNor
{
	abstract class AANode
	{
        public abstract Rectangle Bounds
        {
            get;
            set;
        }
		public abstract void ProhibitChildDrop();
		public abstract void RestoreChildDrop();

		public abstract void Dispose();
		public abstract void SaveToXml(XmlTextWriter xmlOut);

        public abstract bool GetLocation(Control c, System.Collections.Generic.List<int> nrList);
        public abstract void GetOrderedControls(System.Collections.Generic.List<Control> list);
	}
}
