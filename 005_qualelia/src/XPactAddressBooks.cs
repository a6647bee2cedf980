/*
 * Process-wide registry of X-Pact address books, one AddressBookSymbols per .adr file in the
 * configured symbol folder, keyed by file name without extension. Load refreshes the registry
 * lazily through LoadConfigurations, which clears each entry's attached flag, visits every file to
 * create or update its entry, then removes entries still unattached and reports whether anything
 * changed. Reset deletes the stored files and empties the registry, so the next Load starts from
 * scratch.
 */
using System;
using System.Collections.Generic;
using System.IO;

using qualelia.Logging;

[System.Reflection.Obfuscation(Exclude=true)]
public class XPactAddressBooks
{
	public Dictionary<string, AddressBookSymbols> Configurations;

	protected static XPactAddressBooks current;
	protected string symbolPath;
	protected bool bLoaded;

	/// singleton object getter

	public static XPactAddressBooks Instance
	{
		get
		{
			if (current == null)
				current = new XPactAddressBooks();
			return current;
		}
	}

	/// <summary>
	/// Returns false when already loaded and not forced; otherwise returns the result of
	/// LoadConfigurations.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public virtual bool Load([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bLoadAlways)
	{
		if (bLoaded && !bLoadAlways) //lazy loading: don't reload if not needed
			return false;

		bLoaded = true;
		return LoadConfigurations();
	}


	public virtual void LogError(string error)
	{
		qualeliaLogger.DebugFormat("Error loading X-Pact symbols: {0}", error);
	}

	/// <summary>
	/// Deletes the stored address books and clears the loaded configurations.
	/// </summary>
	public void Reset()
	{
		Exception dirException, tableException;
		dirException = tableException = null;

		// Deletion and re-creation fail independently: each error is only logged, and the registry
		// in memory is cleared either way.
		try
		{
			Directory.Delete(symbolPath, true);
		}
		catch (Exception e)
		{
			dirException = e;
			LogError(string.Format("Error deleting addressbooks in {0} : {1}", symbolPath, dirException.Message));
		}

		try
		{
			Directory.CreateDirectory(symbolPath);
		}
		catch (Exception e)
		{
			tableException = e;
			LogError(string.Format("Error creating addressbookpath at {0} : {1}", symbolPath, tableException.Message));
		}


		Configurations.Clear();
		// Clearing bLoaded makes the next Load run even without bLoadAlways.
		bLoaded = false;
	}

	/// <summary>
	/// gets the config from the dictionary. 
	/// returns a configuration or null if not present
	/// </summary>
	/// <param name="configName"></param>
	/// <returns></returns>
	public AddressBookSymbols GetConfiguration(string configName)
	{
		AddressBookSymbols csConf = null;
		return Configurations.TryGetValue(configName, out csConf)? csConf : null;
	}

	protected XPactAddressBooks()
	{
		Configurations = new Dictionary<string, AddressBookSymbols>();

		symbolPath = ConfigLoader.GetSymbolPath("XPact"); //x-pact
		bLoaded = false;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	protected bool LoadConfigurations()
	{
		int i;
		bool dataChanged = false;
		AddressBookSymbols config;
		List<AddressBookSymbols> unattachedConfigurations;
		Exception dirException, loadException;
		dirException = loadException = null;

		//reset attaching of addressbooks
		Dictionary<string, AddressBookSymbols>.ValueCollection.Enumerator iter = Configurations.Values.GetEnumerator();
		while (iter.MoveNext())
		{
			config = iter.Current;
			config.addressbookAttached = false;
		}

		string[] fileList;
		try
		{
			if (!Directory.Exists(symbolPath))
				Directory.CreateDirectory(symbolPath);

			fileList = Directory.GetFiles(symbolPath, "*.adr");
		}
		catch (Exception e)
		{
			dirException = e;
			LogError(dirException.Message);

			// A folder error yields no files, so every entry stays unattached and is removed
			// below.
			fileList = new string[0];
		}

		string file;
		string configName;

		config = null;

		for (i = 0; i < fileList.Length; ++i)
		{
			try
			{
				file = fileList[i];
				configName = Path.GetFileNameWithoutExtension(file);
				DateTime dt = File.GetLastWriteTimeUtc(file);
				if (!Configurations.TryGetValue(configName, out config))
				{
					config = new AddressBookSymbols(this, configName);
					Configurations.Add(configName, config);
				}
				// The |= means one changed file is enough to report a change; a failure on one
				// file is logged and the loop goes on to the next.
				dataChanged |= config.SetFileInfo(file, dt);
			}
			catch (Exception e)
			{
				loadException = e;
				LogError(loadException.Message);
			}
		}

		unattachedConfigurations = new List<AddressBookSymbols>();

		iter = Configurations.Values.GetEnumerator();
		while (iter.MoveNext())
		{
			config = iter.Current;
			if (!config.addressbookAttached)
			{
				unattachedConfigurations.Add(config);
				dataChanged = true;
			}
		}

		// Removal waits until enumeration is over because a Dictionary cannot be modified while
		// its values are being enumerated.
		for (i = 0; i < unattachedConfigurations.Count; ++i)
		{
			Configurations.Remove(unattachedConfigurations[i].Name);
		}


		return dataChanged;
	}
}
