using System;
using System.Collections.Generic;

namespace qualelia.View.velveNor
{
	internal class ScenarioPlayer
	{
		private bool enabled;
		private long timePrev;
		private List<Rule> rules;
		private List<Layout> layouts;
		private CamView view;
		private ScenarioLog logger;
		private TwoPassProvider provider;

		public ScenarioPlayer(CamView view, qualelia.Client.View.IViewHost host)
		{
			timePrev = 0;
			enabled = false;

			rules = new List<Rule>();
			layouts = new List<Layout>();
			this.view = view;
			logger = new ScenarioLog();
			provider = new TwoPassProvider(host);
		}

		public bool Enableable
		{
			get { return layouts.Count > 0 && rules.Count > 0; }
		}

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = Enableable ? value : false; }
		}

		public TwoPassProvider Provider
		{
			get { return provider; }
		}

		public ScenarioLog Logger
		{
			get { return logger; }
		}

		public Layout GetLayout(String name)
		{
			return layouts.Find(l => l.Name == name);
		}

		public void ShowLog()
		{
			logger.ShowDialog(view.Host, view.FindForm(), CreateSettings());
		}

        /// <summary>
        /// Processes a new timestamp and executes the most recent applicable rule, if enabled.
        /// </summary>
		public void AdvanceTime(long timeRef)
		{
			Rule mostRecentRuleFired = new Rule();
			
			foreach (Rule r in rules)
			{
				r.AdvanceTime(timeRef, logger);

				if (mostRecentRuleFired.LastFired < r.LastFired)
				{
					mostRecentRuleFired = r;
				}
			}

			if (enabled) // in prepare mode it might be desired to wait until all rules are adjusted
			{
				if (timePrev < mostRecentRuleFired.LastFired.Ticks)
				{
					view.Activate(mostRecentRuleFired);
				}
			}

			timePrev = timeRef;
		}

		public ScenarioSettings CreateSettings()
		{
			ScenarioSettings s = new ScenarioSettings();

			s.enabled = Enabled;

			foreach (Layout layout in layouts)
			{
				s.Layouts.Add(layout.Clone());
			}

			for (int i = 0; i < rules.Count; ++i)
			{
				RuleSettings ruleSettings = rules[i].CreateSettings(i);
				s.Rules.Add(ruleSettings);
			}

			return s;
		}

		public void ApplySettings(ScenarioSettings s)
		{
			layouts.Clear();
			foreach (Layout layout in s.Layouts)
			{
				layouts.Add(layout.Clone());
			}

			// we need to remember the currently applied rules as they have the propper channel references
			List<Rule> oldRules = new List<Rule>(rules);
			rules.Clear();

			// find the next free id we can assign if we need to add rules
			int idNext = 0;
			foreach (RuleSettings rs in s.Rules)
			{
				idNext = Math.Max(idNext, rs.Id + 1);
			}

			provider.StartReferenceChange();

			for (int i = 0; i < s.Rules.Count; ++i)
			{
				Rule newRule = oldRules.Find(r => r.Id == s.Rules[i].Id);
				if (newRule == null)
				{
					newRule = new Rule();
				}
				else
				{
					oldRules.Remove(newRule);
				}

				s.Rules[i].Id = idNext + i; // enforce ids to be unique
				newRule.ApplySettings(this, s.Rules[i]);

				rules.Add(newRule);
			}

			foreach (Rule oldRule in oldRules)
			{
				oldRule.Dispose(provider);
			}

			provider.StopReferenceChange();

			Enabled = s.enabled;
		}
	}
}
