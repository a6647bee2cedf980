/*
 * Align, same size, even spacing and z-order commands of the designer toolbar. They are added to
 * the menu command service only where the design surface brings none of its own (Mono's has
 * none). Each works on the selected view objects, takes the primary selection as reference and
 * changes Location and Size through their property descriptors inside one transaction, so undo
 * sees the change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.Client.View.Plr.Designer
{
    internal class PlrLayoutCommands
    {
        /// <summary>
        /// Each of these twelve standard commands that the service lacks is registered with
        /// OnCommand as its handler.
        /// </summary>
        private static readonly CommandID[] ids = new CommandID[] {
            StandardCommands.AlignLeft, StandardCommands.AlignVerticalCenters, StandardCommands.AlignRight,
            StandardCommands.AlignTop, StandardCommands.AlignHorizontalCenters, StandardCommands.AlignBottom,
            StandardCommands.SizeToControlWidth, StandardCommands.SizeToControlHeight,
            StandardCommands.HorizSpaceMakeEqual, StandardCommands.VertSpaceMakeEqual,
            StandardCommands.BringToFront, StandardCommands.SendToBack };

        /// <summary>
        /// Source of the selection and component-change services and of the undo transactions.
        /// </summary>
        private IDesignerHost dh;
        /// <summary>
        /// Only commands this instance registered, so Remove never drops commands the surface
        /// brought itself.
        /// </summary>
        private List<MenuCommand> added = new List<MenuCommand>();

        private PlrLayoutCommands(IDesignerHost dh)
        {
            this.dh = dh;
        }

        public static PlrLayoutCommands AddMissing(MenuCommandService mcs, IDesignerHost dh)
        {
            PlrLayoutCommands c = new PlrLayoutCommands(dh);
            foreach (CommandID id in ids)
            {
                if (mcs.FindCommand(id) == null)
                {
                    MenuCommand cmd = new MenuCommand(c.OnCommand, id);
                    mcs.AddCommand(cmd);
                    c.added.Add(cmd);
                }
            }
            return c;
        }

        public void Remove(MenuCommandService mcs)
        {
            foreach (MenuCommand cmd in added)
                mcs.RemoveCommand(cmd);
            // Cleared so a second Remove does nothing.
            added.Clear();
        }

        private void OnCommand(object sender, EventArgs e)
        {
            // One handler serves all twelve commands, so the command ID picks the operation.
            CommandID id = ((MenuCommand)sender).CommandID;
            ISelectionService ss = dh.GetService(typeof(ISelectionService)) as ISelectionService;
            List<Control> sel = new List<Control>();
            foreach (object o in ss.GetSelectedComponents())
            {
                Control c = o as Control;
                // Components that are not controls, or controls with no view, are left out and
                // never moved.
                if (c != null && PlrSurface.GetViewFromControl(c) != null)
                    sel.Add(c);
            }
            Control primary = ss.PrimarySelection as Control;
            if (sel.Count == 0) return;
            // A primary selection that was filtered out is replaced by the first kept control.
            if (primary == null || !sel.Contains(primary)) primary = sel[0];
            Rectangle r = primary.Bounds;

            // The empty-selection return comes before this, so no empty transaction is opened.
            DesignerTransaction trans = dh.CreateTransaction(id.ToString());
            if (id == StandardCommands.BringToFront || id == StandardCommands.SendToBack)
            {
                IComponentChangeService cs = dh.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                Control parent = primary.Parent;
                // Z-order is not set through a property, so the change is announced on the parent
                // before and after for undo to record it.
                cs.OnComponentChanging(parent, null);
                foreach (Control c in sel)
                {
                    // Controls are moved in selection order, so with BringToFront the last one
                    // ends on top.
                    if (id == StandardCommands.BringToFront) c.BringToFront();
                    else c.SendToBack();
                }
                cs.OnComponentChanged(parent, null, null, null);
            }
            else if (id == StandardCommands.HorizSpaceMakeEqual || id == StandardCommands.VertSpaceMakeEqual)
            {
                bool horiz = id == StandardCommands.HorizSpaceMakeEqual;
                sel.Sort((a, b) => horiz ? a.Left - b.Left : a.Top - b.Top);
                // With two or fewer controls there is nothing between the outer ones to move.
                if (sel.Count > 2)
                {
                    int total = 0;
                    foreach (Control c in sel) total += horiz ? c.Width : c.Height;
                    Control first = sel[0], last = sel[sel.Count - 1];
                    int span = horiz ? last.Right - first.Left : last.Bottom - first.Top;
                    // Example: widths 20 at Left 0, 30 and 100 give span 120, total 60 and gap 30,
                    // so the middle moves to 50. Integer division drops the remainder, which ends
                    // up in the last gap; overlapping controls give a negative gap.
                    int gap = (span - total) / (sel.Count - 1);
                    int pos = horiz ? first.Right + gap : first.Bottom + gap;
                    // The first and last controls keep their places; only the ones between them
                    // move.
                    for (int i = 1; i < sel.Count - 1; i++)
                    {
                        Control c = sel[i];
                        Set(c, "Location", horiz ? new Point(pos, c.Top) : new Point(c.Left, pos));
                        pos += (horiz ? c.Width : c.Height) + gap;
                    }
                }
            }
            else
            {
                foreach (Control c in sel)
                {
                    // r is taken before the loop, so the primary stays the reference while it is
                    // set to where it already is.
                    Rectangle b = c.Bounds;
                    if (id == StandardCommands.AlignLeft) Set(c, "Location", new Point(r.Left, b.Top));
                    else if (id == StandardCommands.AlignRight) Set(c, "Location", new Point(r.Right - b.Width, b.Top));
                    else if (id == StandardCommands.AlignVerticalCenters) Set(c, "Location", new Point(r.Left + (r.Width - b.Width) / 2, b.Top));
                    else if (id == StandardCommands.AlignTop) Set(c, "Location", new Point(b.Left, r.Top));
                    else if (id == StandardCommands.AlignBottom) Set(c, "Location", new Point(b.Left, r.Bottom - b.Height));
                    else if (id == StandardCommands.AlignHorizontalCenters) Set(c, "Location", new Point(b.Left, r.Top + (r.Height - b.Height) / 2));
                    else if (id == StandardCommands.SizeToControlWidth) Set(c, "Size", new Size(r.Width, b.Height));
                    else if (id == StandardCommands.SizeToControlHeight) Set(c, "Size", new Size(b.Width, r.Height));
                }
            }
            trans.Commit();
        }

        private static void Set(Control c, string property, object value)
        {
            // Going through the property descriptor lets the designer see and undo the change; an
            // unknown property name gives a null descriptor and a NullReferenceException.
            TypeDescriptor.GetProperties(c)[property].SetValue(c, value);
        }
    }
}
