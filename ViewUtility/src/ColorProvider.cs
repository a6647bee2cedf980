/*
 * Holds the 16 custom colours of the colour dialogs and keeps them in the registry, one value per
 * index. A preferences page shows them as colour buttons. A click on a button stores its colour at
 * once, and SaveProperties writes all of them again. Each ColorProvider reads the stored colours
 * when it is created, so it does not see later changes made through another instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>
    /// The custom colours offered in the colour dialogs of the views, kept in the registry.
    /// </summary>
    public class ColorProvider
    {
        private const string section = "Colors";
        private static readonly Profiler profiler = new Profiler(@"Software\qualelia\qualeliaPda\Preferences");
        /// <summary>
        /// ColorDialog.CustomColors holds 16 entries, which fixes this count; index arguments
        /// outside 0..15 throw.
        /// </summary>
        public const int Count = 16;

        /// <summary>
        /// Stored as OLE colour ints, the form ColorDialog.CustomColors uses.
        /// </summary>
        private readonly int[] customColors = new int[Count];

        public ColorProvider()
        {
            for (int i = 0; i < Count; i++)
                customColors[i] = ColorTranslator.ToOle(profiler.ReadProfileColor(section, "Custom" + i, Color.White));
        }

        /// <summary>The custom colours in the form ColorDialog.CustomColors takes.</summary>
        public int[] CustomColors
        {
            // A copy, so changes made through the dialog do not alter the provider.
            get { return (int[])customColors.Clone(); }
        }

        public Color GetColor(int index)
        {
            return ColorTranslator.FromOle(customColors[index]);
        }

        public void SetColor(int index, Color color)
        {
            customColors[index] = ColorTranslator.ToOle(color);
            profiler.WriteProfileColor(section, "Custom" + index, color);
        }
    }

    /// <summary>
    /// Preferences page for the custom colours of <see cref="ColorProvider"/>.
    /// </summary>
    public class ColorProviderControl : UserControl, IViewPreferencesNode, IViewPropertyControl
    {
        private readonly ColorProvider provider = new ColorProvider();
        private readonly ButtonColorEdit[] buttons = new ButtonColorEdit[ColorProvider.Count];
        private readonly List<IViewPreferencesNode> nodes = new List<IViewPreferencesNode>();

        public ColorProviderControl()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                ButtonColorEdit b = new ButtonColorEdit();
                // Eight buttons per row at a 35-pixel pitch: index 9 sits at (45, 45), the second
                // in the second row.
                b.Bounds = new Rectangle(10 + (i % 8) * 35, 10 + (i / 8) * 35, 30, 30);
                // The tag holds the index that button_Click passes to SetColor.
                b.Tag = i;
                b.Click += new EventHandler(button_Click);
                buttons[i] = b;
                Controls.Add(b);
            }
            Size = new Size(300, 90);
            LoadProperties();
        }

        private void button_Click(object sender, EventArgs e)
        {
            ButtonColorEdit b = (ButtonColorEdit)sender;
            // The button has already set SelectedColor before Click, so this stores the picked
            // colour; a cancelled dialog stores the unchanged one.
            provider.SetColor((int)b.Tag, b.SelectedColor);
        }

        public string NodeName { get { return "Colors"; } }

        public Image NodeImage { get { return null; } }

        public Control PreferencesControl { get { return this; } }

        public List<IViewPreferencesNode> Nodes { get { return nodes; } }

        public void LoadProperties()
        {
            for (int i = 0; i < buttons.Length; i++)
                buttons[i].SelectedColor = provider.GetColor(i);
        }

        public void SaveProperties()
        {
            for (int i = 0; i < buttons.Length; i++)
                provider.SetColor(i, buttons[i].SelectedColor);
        }

        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }
    }
}
