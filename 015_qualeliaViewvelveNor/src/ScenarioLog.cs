using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Client.View;

namespace qualelia.View.velveNor
{
    /// <summary>One line of the scenario log (a rule or an action that fired, or what the view did).</summary>
    internal class LogEntry
    {
        public LogEntry(Rule rule, DateTime stamp, Color color, string message)
        {
            IdRule = rule.Id;
            Trigger = rule.Trigger.CreateSettings();
            Type = Properties.Resources.Rules;
            Stamp = stamp;
            Color = color;
            Message = message;
        }

        public LogEntry(Rule rule, Action action, DateTime stamp, Color color, string message)
        {
            IdRule = rule.Id;
            Trigger = action.Trigger.CreateSettings();
            Type = "Action";
            Stamp = stamp;
            Color = color;
            Message = message;
        }

        public DateTime Stamp { get; private set; }
        public string Type { get; private set; }
        public TriggerSettings Trigger { get; private set; }
        public string Message { get; private set; }
        public int IdRule { get; private set; }
        public Color Color { get; private set; }
    }

    /// <summary>
    /// Collects the scenario's log entries. Entries logged while the time runs are kept aside and
    /// moved into the shown list by Flush (on opening the properties or the log window, and while the
    /// log window is open).
    /// </summary>
    internal class ScenarioLog
    {
        private List<LogEntry> pending;
        private BindingList<LogEntry> entries;

        public ScenarioLog()
        {
            pending = new List<LogEntry>();
            entries = new BindingList<LogEntry>();
        }

        public BindingList<LogEntry> Entries
        {
            get { return entries; }
        }

        public void Log(LogEntry entry)
        {
            lock (pending)
                pending.Add(entry);
        }

        public void Flush()
        {
            LogEntry[] list;
            lock (pending)
            {
                list = pending.ToArray();
                pending.Clear();
            }
            foreach (LogEntry le in list)
                entries.Add(le);
        }

        public void ShowDialog(IViewHost3 host, Form owner, ScenarioSettings settings)
        {
            Flush();
            using (Form dlg = new Form())
            using (ControlRules rules = new ControlRules(host, settings, entries))
            using (Timer timer = new Timer())
            {
                dlg.Text = Properties.Resources.ScenarioLog;
                dlg.ShowInTaskbar = false;
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.ClientSize = rules.Size;
                rules.Dock = DockStyle.Fill;
                dlg.Controls.Add(rules);
                timer.Interval = 500;
                timer.Tick += delegate { Flush(); };
                timer.Start();
                dlg.ShowDialog(owner);
                timer.Stop();
            }
        }
    }
}
