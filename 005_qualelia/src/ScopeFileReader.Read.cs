/*
 * The missing half of ScopeFileReader: Read, which takes the modules, channels and triggers of a
 * scope ".setup" file into an IO configuration.
 */
using System;
using System.Collections.Generic;

internal partial class ScopeFileReader
{
	/// <summary>the triggers of the file: name and expression</summary>
	public readonly List<KeyValuePair<string, string>> Triggers = new List<KeyValuePair<string, string>>();

	public void Read(IoConfig config)
	{
		string line = reader.ReadLine();
		while (line != null)
		{
			ModuleSpec moduleSpec = new ModuleSpec();
			ChannelSpec channelSpec = new ChannelSpec();
			TriggerSpec triggerSpec = new TriggerSpec();
			if (moduleSpec.TryParseModule(line))
			{
				ModuleBase module = ImportModule(config, moduleSpec);
				if (module != null)
					config.AddModule(module);
			}
			else if (channelSpec.TryParseChannel(line))
			{
				SignalBase signal = config.FindSignal(channelSpec.Id);
				if (signal != null)
				{
					signal.Name = channelSpec.Name;
					signal.Comment1 = channelSpec.Comment;
					ScaledSignal analog = signal as ScaledSignal;
					if (analog != null)
					{
						signal.Unit = channelSpec.Unit;
						analog.X1 = channelSpec.Max;
						analog.X2 = channelSpec.Min;
					}
				}
			}
			else if (triggerSpec.TryParseTrigger(reader, ref line, config))
			{
				Triggers.Add(new KeyValuePair<string, string>(triggerSpec.Name, triggerSpec.Expression));
				continue;
			}
			line = reader.ReadLine();
		}
	}
}
