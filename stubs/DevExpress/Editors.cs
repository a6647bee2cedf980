// Stand-in for DevExpress.XtraEditors (popup container control and edits), DevExpress.XtraEditors.Controls
// (editor buttons, query/button event args, combo items), DevExpress.XtraEditors.Popup (web colour list) and
// DevExpress.XtraEditors.Repository (the repository items that columns use as cell editors).
// The grid stand-in (Grid.cs) reads these items to pick the DataGridView cell kind and edit behaviour.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>
    /// Imitates the DevExpress editor types that the grid stub works with: editor buttons and their
    /// event args, image combo items, a web colour list, a popup container and the repository items
    /// that columns use as editors. The grid stub picks a DataGridView column kind from the
    /// repository item type, asks items for display text, clamps spin values and calls the internal
    /// Raise methods. A PopupContainerEdit hosts its PopupContainerControl in a ToolStripDropDown.
    /// When that drop-down closes, QueryResultValue may replace EditValue before the Closed event
    /// runs.
    /// </summary>
    public enum ButtonPredefines { Glyph, Close, Right, Left, Up, Down, Ellipsis, Combo, Delete, OK, Plus, Minus, Redo, Undo, DropDown, Search, Clear }
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
    public enum ExceptionMode { DisplayError, ThrowException, NoAction, Ignore }

    public class EditorButton
    {
        public EditorButton() : this(ButtonPredefines.Ellipsis) { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; set; }
        public string Caption { get; set; } = "";
        public object Tag { get; set; }
    }

    public class EditorButtonCollection : List<EditorButton> { }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; private set; }
    }
    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class QueryResultValueEventArgs : EventArgs
    {
        public object Value { get; set; }
    }
    public delegate void QueryResultValueEventHandler(object sender, QueryResultValueEventArgs e);

    public class QueryDisplayTextEventArgs : EventArgs
    {
        public QueryDisplayTextEventArgs(object editValue, string displayText) { EditValue = editValue; DisplayText = displayText; }
        public object EditValue { get; private set; }
        public string DisplayText { get; set; }
    }
    public delegate void QueryDisplayTextEventHandler(object sender, QueryDisplayTextEventArgs e);

    /// <summary>One entry of an image combo box: shown text, stored value, image index.</summary>
    public class ImageComboBoxItem
    {
        public ImageComboBoxItem() { }
        public ImageComboBoxItem(string description, object value, int imageIndex) { Description = description; Value = value; ImageIndex = imageIndex; }
        public string Description { get; set; }
        public object Value { get; set; }
        public int ImageIndex { get; set; }
        public override string ToString() { return Description; }
    }

    public class ImageComboBoxItemCollection : List<ImageComboBoxItem> { }
}

namespace DevExpress.XtraEditors.Popup
{
    public static class ColorListBoxViewInfo
    {
        /// <summary>The named web colours (all known non-system colours except Transparent).</summary>
        public static object[] WebColors
        {
            get
            {
                List<object> list = new List<object>();
                foreach (KnownColor k in Enum.GetValues(typeof(KnownColor)))
                {
                    Color c = Color.FromKnownColor(k);
                    if (!c.IsSystemColor && c.A == 255)
                        list.Add(c);
                }
                return list.ToArray();
            }
        }
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>Panel whose controls are shown as the drop-down of a popup container edit.</summary>
    public class PopupContainerControl : Panel
    {
        public PopupContainerControl() { BorderStyle = BorderStyle.FixedSingle; Size = new Size(200, 200); }
        /// <summary>The edit whose drop-down currently shows this control (null when closed).</summary>
        public PopupBaseEdit OwnerEdit { get; internal set; }
    }

    /// <summary>An editor with a value and a drop-down; the grid stand-in creates one for the cell being edited.</summary>
    public class PopupBaseEdit : Control
    {
        private ToolStripDropDown dropDown;
        internal RepositoryItem Properties;
        public object EditValue { get; set; }
        /// <summary>Raised after the drop-down closed and EditValue holds the result.</summary>
        internal event EventHandler Closed;

        internal void ShowDropDown(Control popup, Control owner, Point screenLocation)
        {
            ToolStripControlHost host = new ToolStripControlHost(popup) { AutoSize = false, Size = popup.Size, Margin = Padding.Empty, Padding = Padding.Empty };
            dropDown = new ToolStripDropDown { AutoSize = true, Padding = Padding.Empty };
            dropDown.Items.Add(host);
            dropDown.Closed += (s, e) =>
            {
                dropDown.Items.Clear();
                OnDropDownClosed();
                if (Closed != null) Closed(this, EventArgs.Empty);
            };
            dropDown.Show(screenLocation);
        }

        protected virtual void OnDropDownClosed() { }

        public void ClosePopup()
        {
            if (dropDown != null && dropDown.Visible)
                dropDown.Close();
        }

        /// <summary>
        /// ShowPopup has an empty body here, so calling it opens nothing, whereas in DevExpress it
        /// opens the editor's drop-down. In this stub, drop-downs open only through the internal
        /// ShowDropDown.
        /// </summary>
        public void ShowPopup() { }
    }

    public class PopupContainerEdit : PopupBaseEdit
    {
        protected override void OnDropDownClosed()
        {
            RepositoryItemPopupContainerEdit item = Properties as RepositoryItemPopupContainerEdit;
            if (item == null) return;
            if (item.PopupControl != null) item.PopupControl.OwnerEdit = null;
            QueryResultValueEventArgs e = new QueryResultValueEventArgs { Value = EditValue };
            item.RaiseQueryResultValue(this, e);
            EditValue = e.Value;
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Base of all cell editors kept in a grid's RepositoryItems.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public bool ReadOnly { get; set; }
        public bool AutoHeight { get; set; } = true;
        public DefaultBoolean AllowNullInput { get; set; } = DefaultBoolean.Default;
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo EditFormat { get; } = new FormatInfo();
        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>Text shown for a value; items with their own rules override it.</summary>
        public virtual string GetDisplayText(object value)
        {
            return DisplayFormat.Format(value);
        }
    }

    public class RepositoryItemCollection : List<RepositoryItem>
    {
        public void AddRange(RepositoryItem[] items) { base.AddRange(items); }
    }

    public class MaskProperties
    {
        public string EditMask { get; set; } = "";
        public bool UseMaskAsDisplayFormat { get; set; }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        public bool ValidateOnEnterKey { get; set; }
        /// <summary>Edit mask; the stand-in keeps it but edits free text.</summary>
        public MaskProperties Mask { get; } = new MaskProperties();
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public event ButtonPressedEventHandler ButtonClick;
        internal void RaiseButtonClick(object sender, EditorButton button)
        {
            if (ButtonClick != null) ButtonClick(sender, new ButtonPressedEventArgs(button));
        }
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        public bool IsFloatValue { get; set; } = true;
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        public decimal Increment { get; set; } = 1m;

        /// <summary>Keeps a typed value inside MinValue..MaxValue when a range is set.</summary>
        internal decimal Clamp(decimal v)
        {
            if (MinValue != 0 || MaxValue != 0)
                v = Math.Min(MaxValue, Math.Max(MinValue, v));
            if (!IsFloatValue) v = Math.Round(v);
            return v;
        }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        public bool FullFocusRect { get; set; }
    }

    public class RepositoryItemPopupBase : RepositoryItemButtonEdit
    {
        public bool ShowPopupCloseButton { get; set; } = true;
        public event CancelEventHandler QueryPopUp;
        internal void RaiseQueryPopUp(object sender, CancelEventArgs e) { if (QueryPopUp != null) QueryPopUp(sender, e); }
    }

    public class RepositoryItemColorEdit : RepositoryItemPopupBase
    {
        public HorzAlignment ColorAlignment { get; set; }
        /// <summary>
        /// These flags are kept but never read here, whereas the DevExpress colour edit uses them
        /// to show or hide its custom and system colour tabs.
        /// </summary>
        public bool ShowCustomColors { get; set; } = true;
        public bool ShowSystemColors { get; set; } = true;

        public override string GetDisplayText(object value)
        {
            return value is Color ? ((Color)value).Name : base.GetDisplayText(value);
        }
    }

    public class RepositoryItemDateEdit : RepositoryItemPopupBase
    {
        public override string GetDisplayText(object value)
        {
            if (value is DateTime && DisplayFormat.FormatType == FormatType.None)
                return ((DateTime)value).ToString("G");
            return base.GetDisplayText(value);
        }
    }

    public class RepositoryItemPopupContainerEdit : RepositoryItemPopupBase
    {
        public PopupContainerControl PopupControl { get; set; }
        public event QueryResultValueEventHandler QueryResultValue;
        public event QueryDisplayTextEventHandler QueryDisplayText;

        internal void RaiseQueryResultValue(object sender, QueryResultValueEventArgs e) { if (QueryResultValue != null) QueryResultValue(sender, e); }

        public override string GetDisplayText(object value)
        {
            QueryDisplayTextEventArgs e = new QueryDisplayTextEventArgs(value, base.GetDisplayText(value));
            if (QueryDisplayText != null) QueryDisplayText(this, e);
            return e.DisplayText;
        }
    }

    public class RepositoryItemComboBox : RepositoryItemPopupBase
    {
        public int DropDownRows { get; set; } = 7;
        public event EventHandler SelectedValueChanged;
        internal void RaiseSelectedValueChanged(object sender) { if (SelectedValueChanged != null) SelectedValueChanged(sender, EventArgs.Empty); }
    }

    public class RepositoryItemImageComboBox : RepositoryItemComboBox
    {
        public ImageComboBoxItemCollection Items { get; } = new ImageComboBoxItemCollection();
        public object SmallImages { get; set; }

        public override string GetDisplayText(object value)
        {
            foreach (ImageComboBoxItem it in Items)
                if (Equals(it.Value, value)) return it.Description;
            return base.GetDisplayText(value);
        }
    }
}
