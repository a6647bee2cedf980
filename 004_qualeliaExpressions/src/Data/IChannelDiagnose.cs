/*
 * Lets a channel add its diagnosis to a Windows Forms tree node collection and return a bool
 * result.
 */
using System.Windows.Forms;

namespace qualelia.Expressions.Data
{
    public interface IChannelDiagnose
    {
        bool Diagnose(TreeNodeCollection Nodes);
    }
}
