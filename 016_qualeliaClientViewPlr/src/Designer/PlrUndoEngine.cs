/*
 * Keeps the designer's undo history as a list with a cursor and replays recorded units for undo
 * and redo. Each PlrUndoUnit watches the component events of one transaction and classifies itself
 * as a change, an add or a remove. A change unit keeps property old and new values, or snapshots
 * of child order for the Controls member, while add and remove units keep the affected controls.
 * Undoing and redoing a unit both call its Undo, which alternates direction on each call. Adding a
 * new unit drops every unit past the cursor, and a dropped unit disposes the views that are off
 * the surface.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Windows.Forms;

namespace qualelia.Client.View.Plr.Designer
{
    internal class PlrUndoEngine : UndoEngine
    {
        /// <summary>
        /// Units are kept in recorded order. currentPos counts how many of them are in effect, so
        /// entries at currentPos and beyond can be redone.
        /// </summary>
        List<UndoUnit> undoUnitList = new List<UndoUnit>();
        int currentPos = 0;

        class PlrUndoUnit : UndoUnit
        {
            /// <summary>
            /// Common shape of a recorded change that can be applied in either direction.
            /// </summary>
            interface IPropertyChange
            {
                void Update(bool bRedo);
            }

            /// <summary>
            /// Records one completed member change. A member that is not a PropertyDescriptor
            /// leaves prop null, and Update then does nothing.
            /// </summary>
            class PropertyChange : IPropertyChange
            {
                object ctrl;
                PropertyDescriptor prop;
                object  oldValue, newValue;

                public PropertyChange(ComponentChangedEventArgs e)
                {
                    ctrl = e.Component;
                    prop = e.Member as PropertyDescriptor;
                    oldValue = e.OldValue;
                    newValue = e.NewValue;
                }

                public void Update(bool bRedo)
                {
                    if (prop == null)
                        return;

                    if (bRedo)
                        prop.SetValue(ctrl, newValue);
                    else
                        prop.SetValue(ctrl, oldValue);
                }
                public void Commit()
                {
                    
                }
            }

            /// <summary>
            /// Snapshots a control's child order before a Controls change and again at Commit, so
            /// undo and redo can each restore one of the two orders.
            /// </summary>
            class ControlsZOrderChange : IPropertyChange
            {
                Control ctrl;
                Control[] oldValue, newValue;

                /// <summary>
                /// The component must be a Control. The snapshot is taken while the change is still
                /// pending, so it holds the order before the change.
                /// </summary>
                public ControlsZOrderChange(ComponentChangingEventArgs e)
                {
                    ctrl = e.Component as Control;
                    oldValue = new Control[ctrl.Controls.Count];
                    ctrl.Controls.CopyTo(oldValue, 0);

                    newValue = null;
                }

                /// <summary>
                /// Moves each stored child to its stored index in turn. For example, restoring [B,
                /// A] over the current [A, B] moves B to index 0, after which A is already at 1 and
                /// is left alone.
                /// </summary>
                public void Update(bool bRedo)
                {
                    Control[] current = bRedo ? newValue : oldValue;

                    for (int i = 0; i < current.Length; i++)
                    {
                        if (ctrl.Controls.GetChildIndex(current[i]) != i)
                            ctrl.Controls.SetChildIndex(current[i], i);
                    }
                }

                public void Commit()
                {
                    newValue = new Control[ctrl.Controls.Count];
                    ctrl.Controls.CopyTo(newValue, 0);
                }
            }

            /// <summary>
            /// False until the first Undo call and flipped after each call that gets past the early
            /// returns, so the next call applies the transaction in the other direction.
            /// </summary>
            bool bRedo = false;
            enum UndoType {Change, Add, Remove}
            /// <summary>
            /// The first adding or removing event turns the unit into Add or Remove, and from then
            /// on the unit stops recording member changes.
            /// </summary>
            UndoType undoType = UndoType.Change;
            List<Control> controls = null;
            List<IPropertyChange> changes = null;

            public PlrUndoUnit(UndoEngine engine, string name)
            : base(engine, name)
            {
            }

            /// <summary>
            /// A change unit with nothing recorded is empty; an add or remove unit never reports
            /// itself empty.
            /// </summary>
            public override bool IsEmpty
            {
                get
                {
                    return (undoType == UndoType.Change && changes == null);
                }
            }

            public override void ComponentAdding(ComponentEventArgs e)
            {
                base.ComponentAdding(e);
                undoType = UndoType.Add;
            }
            public override void ComponentAdded(ComponentEventArgs e)
            {
                if (controls == null)
                    controls = new List<Control>();

                controls.Add(e.Component as Control);
            }
            public override void ComponentRemoving(ComponentEventArgs e)
            {
                undoType = UndoType.Remove;
            }
            public override void ComponentRemoved(ComponentEventArgs e)
            {
                if (controls == null)
                    controls = new List<Control>();

                controls.Add(e.Component as Control);
            }
            /// <summary>
            /// Here only pending changes to the Controls member are captured, as child order
            /// snapshots. Other members are recorded when their change completes.
            /// </summary>
            public override void ComponentChanging(ComponentChangingEventArgs e)
            {
                if (e.Member == null)
                    return;

                if (undoType != UndoType.Change || e.Member.Name != "Controls")
                    return;

                if (changes == null)
                    changes = new List<IPropertyChange>();

                changes.Add(new ControlsZOrderChange(e));
            }
            /// <summary>
            /// A completed Controls change closes the latest pending snapshot by taking its after
            /// state. Anything else, including a Controls change with no pending snapshot, is
            /// appended as a PropertyChange.
            /// </summary>
            public override void ComponentChanged(ComponentChangedEventArgs e)
            {
                if (undoType != UndoType.Change)
                    return;

                if (changes == null)
                    changes = new List<IPropertyChange>();

                if (e.Member != null && e.Member.Name == "Controls" && changes.Count > 0 && changes[changes.Count - 1] is ControlsZOrderChange)
                    (changes[changes.Count - 1] as ControlsZOrderChange).Commit();
                else
                    changes.Add(new PropertyChange(e));
            }

            /// <summary>
            /// Redo reapplies changes in recorded order, and undo restores them in reverse order,
            /// so a property changed twice ends at its first old value. For example, changes 1 to 2
            /// and then 2 to 3 are undone as 3 to 2 and then 2 to 1.
            /// </summary>
            protected override void UndoCore()
            {
                switch (undoType)
                {
                    case UndoType.Change:
                        if (changes == null)
                        {
                            // A change unit with nothing recorded falls back to the base undo.
                            // Returning here, like the returns for a null controls list, skips the
                            // toggle below.
                            base.UndoCore();
                            return;
                        }
                        else if (bRedo)
                            changes.ForEach(c => c.Update(bRedo));
                        else
                            InverseForEach(changes, c => c.Update(bRedo));
                        break;

                    case UndoType.Add:
                        if (controls == null)
                            return;

                        if (bRedo)
                            controls.ForEach(ctrl => AddView(ctrl));
                        else
                            InverseForEach(controls, ctrl => RemoveView(ctrl));
                        break;

                    case UndoType.Remove:
                        if (controls == null)
                            return;

                        if (bRedo)
                            controls.ForEach(ctrl => RemoveView(ctrl));
                        else
                            InverseForEach(controls, ctrl => AddView(ctrl));
                        break;
                }

                // toggle
                bRedo = !bRedo;
            }

            /// <summary>
            /// Runs when the unit leaves the history. It disposes views only while the unit's
            /// controls are off the surface, which means an add that has been undone or a removal
            /// still in effect.
            /// </summary>
            public void Discard()
            {
                if ((undoType == UndoType.Add && bRedo) || (undoType == UndoType.Remove && !bRedo))
                {
                    controls.ForEach(
                                ctrl =>
                                {
                                    IView view = PlrSurface.GetViewFromControl(ctrl);
                                    if (view != null)
                                        view.Dispose();
                                }
                                );
                }
            }

            /// <summary>
            /// Registers the control with the designer container and then places it on the root
            /// control. RemoveView undoes both steps in the opposite order.
            /// </summary>
            void AddView(Control ctrl)
            {
                IDesignerHost host = GetService(typeof(IDesignerHost)) as IDesignerHost;
                host.Container.Add(ctrl);
                UserControl plr = host.RootComponent as UserControl;
                plr.Controls.Add(ctrl);
            }

            void RemoveView(Control ctrl)
            {
                IDesignerHost host = GetService(typeof(IDesignerHost)) as IDesignerHost;
                UserControl plr = host.RootComponent as UserControl;
                plr.Controls.Remove(ctrl);
                host.Container.Remove(ctrl);
            }

            void InverseForEach<T>(List<T> list, Action<T> action)
            {
                for (int i = list.Count - 1; i >= 0; i--)
                    action(list[i]);
            }
        }

        public PlrUndoEngine(IServiceProvider provider)
            : base(provider)
        {
        }

        /// <summary>
        /// Undoes the unit just before the cursor and moves the cursor back one place. At the start
        /// of the history only the menu state is refreshed.
        /// </summary>
        public void DoUndo()
        {
            if (currentPos > 0)
            {
                UndoUnit unit = undoUnitList[currentPos - 1];
                unit.Undo();
                currentPos--;
            }
            UpdateUndoRedoMenuCommandsStatus();
        }

        /// <summary>
        /// Calls Undo on the unit at the cursor, because each unit alternates direction and its
        /// second call reapplies it.
        /// </summary>
        public void DoRedo()
        {
            if (currentPos < undoUnitList.Count)
            {
                UndoUnit unit = undoUnitList[currentPos];
                unit.Undo();
                currentPos++;
            }
            UpdateUndoRedoMenuCommandsStatus();
        }

        /// <summary>
        /// Enables Undo when any unit is in effect and Redo when any unit lies past the cursor.
        /// Without a menu service this does nothing.
        /// </summary>
        private void UpdateUndoRedoMenuCommandsStatus()
        {
            IMenuCommandService menu = GetService(typeof(IMenuCommandService)) as IMenuCommandService;
            if (menu == null)
                return;

            MenuCommand undo = menu.FindCommand(PlrMenuCommands.Undo);
            MenuCommand redo = menu.FindCommand(PlrMenuCommands.Redo);

            if (undo != null)
                undo.Enabled = currentPos > 0;
            if (redo != null)
                redo.Enabled = currentPos < undoUnitList.Count; 
        }

		/// <summary>
		/// Discards every redoable unit, from the end backward, before appending the new one. For
		/// example, with five units and the cursor at 3, units 5 and 4 are discarded, the new unit
		/// becomes the fourth, and the cursor becomes 4.
		/// </summary>
		protected override void AddUndoUnit(UndoEngine.UndoUnit unit)
		{
            while (currentPos <= (undoUnitList.Count - 1))
            {
                DiscardUndoUnit(undoUnitList[undoUnitList.Count - 1]);
            }

            undoUnitList.Add(unit);
            currentPos = undoUnitList.Count;
            UpdateUndoRedoMenuCommandsStatus();
		}

		protected override UndoEngine.UndoUnit CreateUndoUnit(string name, bool primary)
		{
			return new PlrUndoUnit(this, name);
		}

        /// <summary>
        /// Takes the unit out of the list before the base handling. A PlrUndoUnit then disposes the
        /// views that are off the surface.
        /// </summary>
        protected override void DiscardUndoUnit(UndoEngine.UndoUnit unit)
        {
            undoUnitList.Remove(unit);
            base.DiscardUndoUnit(unit);
            PlrUndoUnit mu = unit as PlrUndoUnit;
            if (mu != null)
            {
                mu.Discard();
            }
        }

        /// <summary>
        /// Discards units newest first. If any discard throws, the remaining entries are cleared
        /// without being discarded.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    for (int i = undoUnitList.Count - 1; i >= 0; i--)
                    {
                        DiscardUndoUnit(undoUnitList[i]);
                    }
                }
                catch (Exception)
                {
                    undoUnitList.Clear();
                }

                currentPos = 0;
            }
            base.Dispose(disposing);
        }
    }
}
