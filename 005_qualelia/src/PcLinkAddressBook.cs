/*
 * Keeps a process-wide cache of PC-Link symbols, one list per drop, read from the .dbf tables in
 * the configured symbol folder. Callers go through Instance, call Load to fill or refresh the
 * cache, then query it with GetSymbols, FindSymbol or FindSymbolByName. LoadSymbols rereads a
 * table only when its last write time differs from the one stored in fileTimes, and it drops
 * entries whose table has gone, so Symbols and fileTimes are shared state that each load keeps in
 * step. Lookups by name depend on every list being sorted by name once loading ends.
 */
using System;
using System.Collections.Generic;
using System.IO;

using qualelia;
using qualelia.IoConfiguration;
using qualelia.Logging;

public class PcLinkAddressBook
{
	/// <summary>
	/// Maps a lower-cased file name (the drop) to its symbols; the dictionary uses the default
	/// case-sensitive comparer, so callers must pass the drop in lower case to get a hit.
	/// </summary>
	public Dictionary<string, List<CPcLinkSymbol>> Symbols;

	protected static PcLinkAddressBook current;

	public static PcLinkAddressBook Instance
	{
		get
		{
			if(current == null)
				current = new PcLinkAddressBook();
			return current;
		}
	}

	protected string SymbolPath;
	protected bool bLoaded;

	/// <summary>
	/// Holds the write time per drop from when its table was last read; LoadSymbols compares
	/// against it to skip unchanged files.
	/// </summary>
	protected Dictionary<string, DateTime> fileTimes;

	/// <summary>
	/// For an unknown drop this returns a new empty list that is not stored in Symbols, so callers
	/// never get null.
	/// </summary>
	public List<CPcLinkSymbol> GetSymbols(string drop)
	{
		List<CPcLinkSymbol> list = null;
		if(!Symbols.TryGetValue(drop, out list))
			list = new List<CPcLinkSymbol>();
		return list;
	}

	/// <summary>
	/// Scans the drop's list in order and returns the first symbol whose drop, register and bit
	/// numbers all match, or null.
	/// </summary>
	public CPcLinkSymbol FindSymbol(string drop, int DropNr, int RegisterNr, int BitNr)
	{
		foreach(CPcLinkSymbol symbol in GetSymbols(drop))
		{
			if(symbol.DropNr == DropNr && symbol.RegisterNr == RegisterNr && symbol.BitNr == BitNr)
			{
				return symbol;
			}
		}
		return null;
	}

	/// <summary>
	/// Builds a probe symbol that carries only the name and binary-searches the drop's list, which
	/// works because LoadSymbols sorts each list by CPcLinkSymbol.CompareTo; with duplicate names
	/// any one of them may be returned.
	/// </summary>
	public CPcLinkSymbol FindSymbolByName(string drop, string name)
	{
		List<CPcLinkSymbol> list = null;
		CPcLinkSymbol ret = null;

		list = null;
		ret = new CPcLinkSymbol();
		ret.Name = name;
		list = GetSymbols(drop); //list lookup is faster
		
		int index = list.BinarySearch(ret);
		if(index >= 0)
			return list[index];
		else
			return null;
	}

	/// <summary>
	/// Returns false without touching the cache when already loaded and not forced; otherwise
	/// returns whether any drop was added, reread or removed.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public virtual bool Load([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bLoadAlways)
	{
		if(!bLoadAlways && bLoaded) //lazy loading: don't reload if not needed
			return false;

		bLoaded = true;
		return LoadSymbols();

	}

	public virtual void Log([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool error, string message)
	{
		qualeliaLogger.Log(error ? Level.Exception : Level.Info, "PCLink addressbook : " + message);
	}

	protected PcLinkAddressBook()
	{
		bLoaded = false;
		SymbolPath = ConfigLoader.GetSymbolPath("PcLink");

		fileTimes = new Dictionary<string, DateTime>(4);
		Symbols = new Dictionary<string, List<CPcLinkSymbol>>(4);
	}


	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	protected bool LoadSymbols()
	{
		Exception dirException = null;
		bool changesDone = false;
        List<CPcLinkSymbol> internalSymbols = null;
        DbfReader table = null;

        List<string> removeList = null;
		string[] fileList = null;
        string dropName;
		
		DbfField tableRegister = null;
		DbfField tableBit = null;
		DbfField tableMember = null;
		DbfField tableDescription = null;
		DbfField tableDataType = null;
		CPcLinkSymbol actualSymbol = null;
		string actualDescription;
		int i;
		IoDataType partialType;
		int register;

		//see if path exists
		if(!Directory.Exists(SymbolPath))
		{
			try
			{
				Directory.CreateDirectory(SymbolPath);
			}
			catch(Exception e)
			{
				dirException = e;
				Log(true, dirException.Message);
				// When the folder cannot be created the whole cache is emptied, and the result is
				// true only if there were entries to lose.
				changesDone = (Symbols.Count > 0);
				Symbols.Clear();
				return changesDone;
			}
		}

		// Starts with every known drop; each drop whose table is still present is struck off, and
		// any left at the end are removed.
		removeList = new List<string>(Symbols.Keys);

        fileList = Directory.GetFiles(SymbolPath, "*.dbf");
		foreach(string file in fileList)
		{
			dropName = Path.GetFileNameWithoutExtension(file).ToLower();
			
			if(Symbols.ContainsKey(dropName))
			{
				DateTime dt = File.GetLastWriteTimeUtc(file);
				if(fileTimes[dropName] == dt)
				{
					removeList.Remove(dropName);
					continue;
				}
			}

			changesDone = true;
			internalSymbols = new List<CPcLinkSymbol>();

			table = null;
			try
			{
				table = new DbfReader(file);
				fileTimes[dropName] = table.FileTime;
				// The list is stored before rows are read, so a read that fails midway leaves the
				// rows parsed so far in the cache; if the reader cannot be opened at all, an older
				// entry stays in removeList and is removed at the end.
				Symbols[dropName]= internalSymbols;
				removeList.Remove(dropName);

				tableRegister = table.GetField("REGISTER");
				tableBit = table.GetField("BIT");
				tableMember = table.GetField("GVAR_NAME");
				tableDescription = table.GetField("DESC");
				tableDataType = table.GetField("DATA_TYPE");
				while(table.Next())
				{
					actualSymbol = new CPcLinkSymbol();
					// A DATA_TYPE that int.Parse rejects throws into the catch below and ends
					// reading of this table.
					i = int.Parse(tableDataType.value);

					// Only the codes 8, 16, 32 and 64 pick a real type; any other code falls to
					// eUInt8, and those rows are skipped below.
					switch(i)
					{
						case 8: 
							partialType = IoDataType.eF32;
							break;
						case 16: 
							partialType = IoDataType.eInt32;
							break;
						case 32: 
							partialType = IoDataType.eInt16;
							break;
						case 64: 
							partialType = IoDataType.eDigital;
							break;
						default: 
							partialType = IoDataType.eUInt8;
							break;
					}

					// The name gets a suffix by type: none for eF32, '!' for eInt32, '%' for
					// eInt16 and '@' for eDigital, so a member MOTOR with code 32 becomes MOTOR%.
					switch(partialType)
					{
						case IoDataType.eF32:
							actualSymbol.DType = IoDataType.eF32;
							actualSymbol.Name = tableMember.value.Trim();
							break;
						case IoDataType.eInt32:
							actualSymbol.DType = IoDataType.eInt32;
							actualSymbol.Name = tableMember.value.Trim() + '!';
							break;
						case IoDataType.eInt16:
							actualSymbol.DType = IoDataType.eInt16;
							actualSymbol.Name = tableMember.value.Trim() + '%';
							break;
						case IoDataType.eDigital:
							actualSymbol.DType = IoDataType.eDigital;
							actualSymbol.Name = tableMember.value.Trim() + '@';
							break;
						default:
							actualSymbol.DType = IoDataType.eUInt8;
							actualSymbol.Name = tableMember.value.Trim(); //just for symbolic purposes
							break;
					}

					if(actualSymbol.DType == IoDataType.eUInt8) //symbolic struct, 
						continue; //--> don't process

					actualSymbol.Description = actualDescription = tableDescription.value.Trim();
					// REGISTER packs drop and register at 64 registers per drop: a value of 130
					// gives DropNr 2 and RegisterNr 2.
					register = int.Parse(tableRegister.value);
					actualSymbol.DropNr = register/64;
					actualSymbol.RegisterNr = register % 64;
					actualSymbol.BitNr = int.Parse(tableBit.value);

					internalSymbols.Add(actualSymbol);
				}				
			}

			catch(Exception e)
			{
				dirException = e;
				Log(true, dirException.Message);
			}
			finally
			{
				if(table != null)
					table.Close();
			}
			// Sorting after the finally keeps even a partly read list searchable by
			// FindSymbolByName.
			internalSymbols.Sort();
		}
		if(removeList.Count > 0)
		{
			changesDone = true;
			foreach(string file in removeList)
			{
				Symbols.Remove(file);
			}
		}
		return changesDone;
	}
}
