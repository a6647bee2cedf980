/*
 * A composite control with a text box, a "..." button and a drop-down list; EditedType decides
 * whether the text box and button or the list is shown. Value flows out to the visible part
 * through UpdateText, using the type's TypeConverter and the current culture. User input flows
 * back through SetValue, which stores it, redraws and raises ValueChanged. The updating flag marks
 * changes made by code so they are not read back as input.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Edits a value of the given type: the value is shown as text (through the type's
    /// converter); fonts and colours are chosen with their dialogs, enumerations from a list,
    /// other types are typed in.
    /// </summary>
    public class GenericValueEditor : Control
    {
        private Type editedType;
        private object value;
        private readonly TextBox textBox;
        private readonly Button button;
        private readonly ComboBox comboBox;
        /// <summary>
        /// True while code fills the list or writes the shown value, and the list and text handlers
        /// ignore events meanwhile.
        /// </summary>
        private bool updating;

        /// <summary>
        /// Raised only for changes the user makes, not when Value is assigned.
        /// </summary>
        public event EventHandler ValueChanged;

        public GenericValueEditor()
        {
            textBox = new TextBox();
            textBox.Leave += new EventHandler(textBox_Leave);
            textBox.KeyDown += new KeyEventHandler(textBox_KeyDown);
            button = new Button();
            button.Text = "...";
            button.Click += new EventHandler(button_Click);
            comboBox = new ComboBox();
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.SelectedIndexChanged += new EventHandler(comboBox_SelectedIndexChanged);
            Controls.Add(textBox);
            Controls.Add(button);
            Controls.Add(comboBox);
            Size = new Size(200, 21);
            EditedType = typeof(string);
        }

        public GenericValueEditor(Type type)
            : this()
        {
            EditedType = type;
        }

        public Type EditedType
        {
            get { return editedType; }
            set
            {
                editedType = value;
                bool isEnum = value != null && value.IsEnum;
                comboBox.Visible = isEnum;
                textBox.Visible = !isEnum;
                // Fonts and colours are chosen only through their dialogs, so their text box is
                // read-only and ParseText skips it.
                button.Visible = value == typeof(Font) || value == typeof(Color);
                textBox.ReadOnly = button.Visible;
                if (isEnum)
                {
                    updating = true;
                    comboBox.Items.Clear();
                    // The list holds the enum values themselves, so SelectedItem is a value of the
                    // edited type.
                    foreach (object o in Enum.GetValues(value))
                        comboBox.Items.Add(o);
                    updating = false;
                }
                PerformLayout();
                // Refreshes the shown value for the new type; changing the type doesn't convert or
                // clear Value.
                UpdateText();
            }
        }

        public object Value
        {
            get { return value; }
            set
            {
                this.value = value;
                UpdateText();
            }
        }

        private TypeConverter Converter
        {
            // A null type is converted as a string.
            get { return TypeDescriptor.GetConverter(editedType ?? typeof(string)); }
        }

        private void UpdateText()
        {
            updating = true;
            if (comboBox.Visible)
                comboBox.SelectedItem = value;
            else
                textBox.Text = value == null ? "" : Converter.ConvertToString(null, CultureInfo.CurrentCulture, value);
            updating = false;
        }

        private void SetValue(object newValue)
        {
            value = newValue;
            UpdateText();
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // The button width is at most 24 and at most a third of the width, so 200 gives 24 and
            // 60 gives 20. When the button is hidden, the text box takes the whole width.
            int bw = button.Visible ? Math.Min(24, Width / 3) : 0;
            textBox.Bounds = new Rectangle(0, 0, Width - bw, Height);
            button.Bounds = new Rectangle(Width - bw, 0, bw, textBox.Height);
            // The list covers the whole control, and only one of the list and the text box is
            // visible.
            comboBox.Bounds = new Rectangle(0, 0, Width, Height);
            // The control grows to at least the text box's height.
            if (Height < textBox.Height)
                Height = textBox.Height;
        }

        private void button_Click(object sender, EventArgs e)
        {
            if (editedType == typeof(Font))
            {
                using (FontDialog dlg = new FontDialog())
                {
                    // The dialog starts at the current value when it has the right type, and its
                    // owner is this control's form.
                    if (value is Font)
                        dlg.Font = (Font)value;
                    if (dlg.ShowDialog(FindForm()) == DialogResult.OK)
                        SetValue(dlg.Font);
                }
            }
            else if (editedType == typeof(Color))
            {
                using (ColorDialog dlg = new ColorDialog())
                {
                    if (value is Color)
                        dlg.Color = (Color)value;
                    if (dlg.ShowDialog(FindForm()) == DialogResult.OK)
                        SetValue(dlg.Color);
                }
            }
        }

        private void ParseText()
        {
            // Text is parsed only on Enter or when the box loses focus, not on each keystroke.
            if (updating || textBox.ReadOnly)
                return;
            try
            {
                object v = Converter.ConvertFromString(null, CultureInfo.CurrentCulture, textBox.Text);
                // Equal values raise no event.
                if (!Equals(v, value))
                    SetValue(v);
            }
            catch (Exception ex)
            {
                // For these conversion errors the last valid value is shown again, and any other
                // exception propagates.
                if (ex is NotSupportedException || ex is FormatException || ex is ArgumentException)
                    UpdateText();
                else
                    throw;
            }
        }

        private void textBox_Leave(object sender, EventArgs e)
        {
            ParseText();
        }

        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
                ParseText();
        }

        private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!updating && comboBox.SelectedItem != null)
                SetValue(comboBox.SelectedItem);
        }
    }
}
