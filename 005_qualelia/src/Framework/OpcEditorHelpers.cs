/*
 * Helpers of the OPC property editors (OpcModule.cs): ComputerBrowser asks for the name of the
 * computer the OPC server runs on (empty when cancelled); Misc.HandleMouseWheel lets a drop-down
 * list scroll with the mouse wheel as soon as the pointer is over it.
 */
using System;
using System.Windows.Forms;

public static class ComputerBrowser
{
    public static string BrowseForComputer(IntPtr owner)
    {
        using (Form form = new Form())
        using (TextBox tbComputer = new TextBox())
        using (Button btOk = new Button())
        using (Button btCancel = new Button())
        {
            form.Text = "Computer";
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterParent;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.ClientSize = new System.Drawing.Size(260, 70);
            tbComputer.SetBounds(10, 10, 240, 20);
            tbComputer.Text = Environment.MachineName;
            btOk.SetBounds(94, 40, 75, 23);
            btOk.Text = "OK";
            btOk.DialogResult = DialogResult.OK;
            btCancel.SetBounds(175, 40, 75, 23);
            btCancel.Text = "Cancel";
            btCancel.DialogResult = DialogResult.Cancel;
            form.Controls.AddRange(new Control[] { tbComputer, btOk, btCancel });
            form.AcceptButton = btOk;
            form.CancelButton = btCancel;
            IWin32Window parent = owner == IntPtr.Zero ? null : Control.FromHandle(owner);
            if (form.ShowDialog(parent) != DialogResult.OK)
                return string.Empty;
            return tbComputer.Text.Trim();
        }
    }
}

public static class Misc
{
    public static void HandleMouseWheel(Control control)
    {
        control.MouseEnter += delegate (object sender, EventArgs e) { control.Focus(); };
    }
}
