/*
 * Holds rule configuration in two forms: RuleSettings is a plain settings record written to and
 * read from XML, while Rule is the live object that advances its trigger and command actions over
 * time and logs each firing. Rule.CreateSettings builds a RuleSettings from the live state and
 * gives both the same id. Rule.ApplySettings goes the other way: it resolves the layout by name
 * through a ScenarioPlayer and resizes the command list to fit the settings and the layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace qualelia.View.velveNor
{
    internal class RuleSettings
    {
        public int Id;
        public string Layout;
        public TriggerSettings Trigger;
        public List<CommandSettings> Commands;

        /// <summary>
        /// Shared by both constructors, so Id starts at -1 and Commands is never null; Layout and
        /// Trigger stay unset here until a caller or LoadFromXml fills them.
        /// </summary>
        private RuleSettings()
        {
            Id = -1;
            Commands = new List<CommandSettings>();
        }
        public RuleSettings(TriggerSettings ts) : this()
        {
            this.Layout = "";
            this.Trigger = ts;
        }

        public void SaveToXml(System.Xml.XmlTextWriter xmlOut)
        {
            // Everything a rule owns is nested inside one Rule element, which is the node
            // LoadFromXml later receives.
            xmlOut.WriteStartElement("Rule");

            this.Trigger.SaveToXml(xmlOut);

            qualelia.View.Utility.XmlHelper.AddElement(xmlOut, "Layout", this.Layout);

            foreach (CommandSettings c in this.Commands)
            {
                c.SaveToXml(xmlOut);
            }
            xmlOut.WriteEndElement();
        }
        public static RuleSettings LoadFromXml(System.Xml.XmlNode xmlIn)
        {
            RuleSettings rs = new RuleSettings();

            // The trigger is read from the rule node itself, not from a child node. Id is not
            // read, so a loaded instance keeps -1.
            rs.Trigger = TriggerSettings.LoadFromXml(xmlIn);

            // The fallback passed is the current Layout, which the private constructor leaves
            // unset.
            rs.Layout = qualelia.View.Utility.XmlHelper.LoadElementString(xmlIn, "Layout",
                rs.Layout);

            // Only direct Command children are taken, in document order, so command order survives
            // a save and load.
            System.Xml.XmlNodeList commandNodes = xmlIn.SelectNodes("child::Command");
            foreach (System.Xml.XmlNode commandNode in commandNodes)
            {
                rs.Commands.Add(CommandSettings.LoadFromXml(commandNode));
            }

            return rs;
        }

        public override string ToString()
        {
            return this.Trigger.ToString();
        }
    }

    internal class Rule
    {
        private int id;
        private DateTime lastFired;
        private Layout layout;
        private Trigger trigger;
        private List<Command> commands;

        public Rule()
        {
            id = -1;
            lastFired = DateTime.MinValue;
            layout = new Layout("");
            trigger = new Trigger();
            commands = new List<Command>();
        }

        public int Id { get { return id; } }
        public Trigger Trigger { get { return trigger; } }
        public Layout Layout { get { return layout; } }
        public List<Command> Commands { get { return commands; } }
        public DateTime LastFired { get { return lastFired; } }

        public void AdvanceTime(long timeRef, ScenarioLog log)
        {
            // The trigger reports each time it fired up to timeRef; the last entry becomes
            // lastFired, and each one is logged in white.
            List<DateTime> timesFired = trigger.AdvanceTime(timeRef);
            if (timesFired.Count > 0)
                lastFired = timesFired[timesFired.Count - 1];
            for (int i = 0; i < timesFired.Count; i++)
            {
                log.Log(new LogEntry(this, timesFired[i], Color.White,
                    qualelia.View.velveNor.Properties.Resources.RuleFired));
            }

            // Each command's action keeps its own timing, so its firings are logged separately in
            // light blue, tagged with both the rule and the action.
            foreach (Command c in commands)
            {
                timesFired = c.Action.AdvanceTime(timeRef);
                for (int i = 0; i < timesFired.Count; i++)
                {
                    log.Log(new LogEntry(this, c.Action, timesFired[i], Color.FromArgb(190, 230, 255),
                        qualelia.View.velveNor.Properties.Resources.RuleFired));
                }
            }
        }

        public RuleSettings CreateSettings(int id)
        {
            RuleSettings rs = new RuleSettings(this.trigger.CreateSettings());
            rs.Id = id;
            // The live rule adopts the id it is given, so it and the returned settings agree.
            this.id = id;
            rs.Layout = this.layout == null ? "" : this.layout.Name;

            foreach (Command c in commands)
            {
                rs.Commands.Add(c.CreateSettings());
            }

            return rs;
        }
        public void ApplySettings(ScenarioPlayer player, RuleSettings s)
        {
            this.id = s.Id;
            this.layout = player.GetLayout(s.Layout);
            trigger.ApplySettings(player.Provider, s.Trigger.Clone());

            int i = 0;

            // Three passes reconcile the command list, capped by the layout's leaf count (0 when
            // no layout is found): reuse existing commands, create missing ones, then dispose the
            // surplus. Example: 3 existing, 2 leaves and 4 settings leave i = 2 after the first
            // loop, add nothing, and dispose and remove command 2.
            for (; i < commands.Count && i < (layout == null ? 0 : layout.LeafCount) &&
                i < s.Commands.Count; i++)
            {
                commands[i].ApplySettings(player.Provider, s.Commands[i]);
            }

            for (; i < (layout == null ? 0 : layout.LeafCount) && i < s.Commands.Count; i++)
            {
                Command c = new Command();
                c.ApplySettings(player.Provider, s.Commands[i]);
                commands.Add(c);
            }

            // Counts down so RemoveAt does not shift entries still to be visited; every command at
            // index i or above is released through the provider before removal.
            for (int j = commands.Count - 1; j >= i; j--)
            {
                commands[j].Dispose(player.Provider);
                commands.RemoveAt(j);
            }
        }

        public override string ToString()
        {
            // A rule that has never fired shows DateTime.MinValue here.
            return trigger.ToString() + " -> " + lastFired.ToString("dd/MM/yyy HH:mm:ss");
        }
        
        public void Dispose(TwoPassProvider provider)
        {
            trigger.Dispose(provider);
            foreach (Command c in commands)
            {
                c.Dispose(provider);
            }
        }
    }
}
