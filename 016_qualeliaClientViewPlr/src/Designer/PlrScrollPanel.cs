/*
 * Fills its parent as a non-scrolling panel that, once given a designer host, turns key-down
 * presses into designer menu commands. ProcessCmdKey fetches the host's menu command service on
 * each press. Arrow keys, alone or with Control and Shift, map to move, nudge and resize commands.
 * Other shortcuts map to cancel, default action, delete, clipboard, layering, stop-design, undo
 * and redo. Until DesignerHost is set, every key goes to normal panel processing.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.ComponentModel;
using Microsoft.Win32;

namespace qualelia.Client.View.Plr.Designer
{
	#region internal class PlrScrollPanel : Panel
	
	internal class PlrScrollPanel  : Panel 
	{
        /// <summary>
        /// Null until assigned through DesignerHost; the key mapping is skipped while it is null.
        /// </summary>
        IDesignerHost dh;
        
        public PlrScrollPanel()
		{
            AutoScroll = false;
			Dock = DockStyle.Fill;

            dh = null;
        }
        public IDesignerHost DesignerHost
        {
            get { return dh; }
            set { dh = value; }
        }


        // These commands normally doesn't work when in the Visual Studio Gui Designer.
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
           // Only key-down messages are mapped, so key-up and character messages always reach base
           // processing.
           if((dh != null) && (msg.Msg == 256 /* WM_KEYDOWN */))
           {
               IMenuCommandService s = dh.GetService(typeof(IMenuCommandService)) as IMenuCommandService;
               // Starts as handled; only the default branch clears it, so unmapped keys fall
               // through.
               bool bFound = true;

               // MenuCommands' meanings in Visual Studio:
               // + Nudge means that you move or resize the selected objects by changing their properties.
               // + Move  means that you just move the selected objects.

               switch(keyData)
               {
                   // Move Commands:
                   case Keys.Up:
                       // keyData is the key combined with its modifier flags, so each case matches
                       // one exact combination: plain Up gives KeyMoveUp, while Alt+Up matches no
                       // case.
                       s.GlobalInvoke(MenuCommands.KeyMoveUp);
                       break;

                   case Keys.Down:
                       s.GlobalInvoke(MenuCommands.KeyMoveDown);
                       break;

                   case Keys.Right:
                       s.GlobalInvoke(MenuCommands.KeyMoveRight);
                       break;

                   case Keys.Left:
                       s.GlobalInvoke(MenuCommands.KeyMoveLeft);
                       break;

                   // Nudge Commands:
                   case Keys.Control | Keys.Up:
                       // Control with an arrow picks the nudge form of the move.
                       s.GlobalInvoke(MenuCommands.KeyNudgeUp);
                       break;

                   case Keys.Control | Keys.Down:
                       s.GlobalInvoke(MenuCommands.KeyNudgeDown);
                       break;
                   
                   case Keys.Control | Keys.Right:
                       s.GlobalInvoke(MenuCommands.KeyNudgeRight);
                       break;
                   
                   case Keys.Control | Keys.Left:
                       s.GlobalInvoke(MenuCommands.KeyNudgeLeft);
                       break;
                    
                    // Size Commands:
                   case Keys.Shift | Keys.Up:
                       // Shift with an arrow resizes: Up and Right grow height and width, Down and
                       // Left shrink them.
                       s.GlobalInvoke(MenuCommands.KeySizeHeightIncrease);
                       break;

                   case Keys.Shift | Keys.Down:
                       s.GlobalInvoke(MenuCommands.KeySizeHeightDecrease);
                       break;

                   case Keys.Shift | Keys.Right:
                       s.GlobalInvoke(MenuCommands.KeySizeWidthIncrease);
                       break;
                   
                   case Keys.Shift | Keys.Left:
                       s.GlobalInvoke(MenuCommands.KeySizeWidthDecrease);
                       break;
                    
                   case Keys.Control | Keys.Shift | Keys.Down:
                       // Control+Shift with an arrow uses the nudge resize commands, with the same
                       // direction rules as Shift alone.
                       s.GlobalInvoke(MenuCommands.KeyNudgeHeightDecrease);
                       break;

                   case Keys.Control | Keys.Shift | Keys.Up:
                       s.GlobalInvoke(MenuCommands.KeyNudgeHeightIncrease);
                       break;

                   case Keys.Control | Keys.Shift | Keys.Right:
                       s.GlobalInvoke(MenuCommands.KeyNudgeWidthIncrease);
                       break;
                   
                   case Keys.Control | Keys.Shift | Keys.Left:
                       s.GlobalInvoke(MenuCommands.KeyNudgeWidthDecrease);
                       break;

                   case Keys.Escape:
                       s.GlobalInvoke(MenuCommands.KeyCancel);
                       break;

                   case Keys.Shift | Keys.Escape:
                       s.GlobalInvoke(MenuCommands.KeyReverseCancel);
                       break;

                   case Keys.Enter:
                       s.GlobalInvoke(MenuCommands.KeyDefaultAction);
                       break;

                   case Keys.Delete:
                       // Delete, copy, paste, stop-design, undo and redo go to the surface's own
                       // command IDs, not the standard designer ones.
                       s.GlobalInvoke(PlrMenuCommands.Delete);
                       break;

                   // Other Commands:
                   case Keys.Control | Keys.C:
                       s.GlobalInvoke(PlrMenuCommands.Copy);
                       break;

                   case Keys.V | Keys.Control:
                       s.GlobalInvoke(PlrMenuCommands.Paste);
                       break;

                   case Keys.D | Keys.Control:
                       s.GlobalInvoke(PlrMenuCommands.StopDesign);
                       break;

                   case Keys.Add | Keys.Control:
                       // Keys.Add and Keys.Subtract are the numeric keypad plus and minus, so
                       // Control with those keys changes the z-order of the selection.
                       s.GlobalInvoke(StandardCommands.BringToFront);
                       break;

                   case Keys.Subtract | Keys.Control:
                       s.GlobalInvoke(StandardCommands.SendToBack);
                       break;

                   case Keys.Z | Keys.Control:
                       s.GlobalInvoke(PlrMenuCommands.Undo);
                       break;

                   case Keys.Y | Keys.Control:
                       s.GlobalInvoke(PlrMenuCommands.Redo);
                       break;


                   default: 
                       // Combinations with no case fall through to the panel's normal key
                       // processing.
                       bFound = false;
                       break;
               }

               // Returning true marks the key handled, so neither the base panel nor the focused
               // control acts on it as well.
               if(bFound)
                   return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
	}

    #endregion
	
}
