/*
 * Brings generated addressbooks up to date. For each subdirectory of the configured path, it
 * converts every *.loc file into a same-named .adr file in a matching subdirectory under MMC,
 * using the native GenerateAddressbook call. A file is skipped when its .adr already has exactly
 * the same write time as the source. A path starting with two backslashes is connected with the
 * configured credentials first and disconnected in a finally block. shouldThrow decides whether
 * failures are thrown or logged with a false return. The result is true when any target directory
 * was created or any file was generated or attempted.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

public class AddressbookUpdater
{
	[return: MarshalAs(UnmanagedType.U1)]
	public static unsafe bool UpdateAddressbooks(MmcSettings configSettings, [MarshalAs(UnmanagedType.U1)] bool shouldThrow)
	{
		AppLog.LogInfo("Checking if addressbooks are up to date");
		bool isRemote = configSettings.AddressbookPath.StartsWith("\\\\");
		if (isRemote)
		{
			try
			{
				string pathRoot = Path.GetPathRoot(configSettings.AddressbookPath);
				string userName = configSettings.AddressbookUserName;
				string password = configSettings.AddressbookPassword;
				AppLog.LogInfo("Connecting to {0}", pathRoot);
				// A nonzero return is treated as a Win32 error code and turned into its system
				// message.
				int num = qualelia.Utility.Shares.ConnectToComputer(pathRoot, userName, password);
				if (num != 0)
				{
					string message = new Win32Exception(num).Message;
					if (shouldThrow)
					{
						// This is thrown inside the try, so it passes through the catch below,
						// which rethrows it because shouldThrow is set.
						throw new Exception(message);
					}
					AppLog.LogError("Error accessing remote path {0} : {1}", configSettings.AddressbookPath, message);
					return false;
				}
				AppLog.LogInfo("Successfully connected to {0}", pathRoot);
			}
			catch (Exception ex)
			{
				if (shouldThrow)
				{
					throw;
				}
				AppLog.LogError("Error accessing remote path {0} : {1}", configSettings.AddressbookPath, ex.Message);
				// These early returns happen before the addressbook log is opened and before the
				// try whose finally disconnects.
				return false;
			}
		}
		IntPtr logFilePtr = Marshal.StringToHGlobalAnsi(AppPaths.GetFullPath("MMC\\MmcAdbGen.txt"));
		Module1.OpenAddressbookLog((sbyte*)logFilePtr.ToPointer());
		Marshal.FreeHGlobal(logFilePtr);
		string symbolDirectory = configSettings.AddressbookPath;
		string mmcDirectory = AppPaths.GetFullPath("MMC");
		bool changed = false;
		try
		{
			if (!Directory.Exists(symbolDirectory))
			{
				if (shouldThrow)
				{
					throw new Exception(ResourceText.GetString("ErrDirectoryDoesNotExist"));
				}
				AppLog.LogError("Symbol directory {0} does not exist", symbolDirectory);
				return false;
			}
			string[] directories = Directory.GetDirectories(symbolDirectory);
			for (int m = 0; m < directories.Length; m++)
			{
				string sourceDirectory = directories[m];
				// Mirrors the subdirectory name under MMC, e.g. Books\Plant1\Line.loc becomes
				// MMC\Plant1\Line.adr.
				string targetDirectory = Path.Combine(mmcDirectory, Path.GetFileName(sourceDirectory));
				if (!Directory.Exists(targetDirectory))
				{
					// Creating a target directory counts as a change even if it holds no .loc
					// files.
					changed = true;
					Directory.CreateDirectory(targetDirectory);
				}
				string[] files = Directory.GetFiles(sourceDirectory, "*.loc");
				for (int n = 0; n < files.Length; n++)
				{
					string sourceFile = files[n];
					string targetFile = Path.Combine(targetDirectory, Path.GetFileNameWithoutExtension(sourceFile) + ".adr");
					if (File.Exists(targetFile))
					{
						DateTime date = File.GetLastWriteTimeUtc(sourceFile);
						// Up to date means exactly equal UTC write times; a target either older or
						// newer than its source is regenerated.
						if (File.GetLastWriteTimeUtc(targetFile) == date)
						{
							continue;
						}
					}
					// Set before generation, so a failed attempt still reports a change.
					changed = true;
					IntPtr sourcePtr = Marshal.StringToHGlobalAnsi(sourceFile);
					IntPtr targetPtr = Marshal.StringToHGlobalAnsi(targetFile);
					try
					{
						AppLog.LogInfo("Creating addressbook for {0}", sourceFile);
						int result = Module1.GenerateAddressbook((sbyte*)sourcePtr.ToPointer(), (sbyte*)targetPtr.ToPointer());
						if (result != 0)
						{
							AppLog.LogError("Error occurred when creating addressbook for " + sourceFile + " " + result);
							// Skipping the timestamp copy leaves the target out of date, so the
							// next run retries it.
							continue;
						}
					}
					catch (Exception ex2)
					{
						AppLog.LogError("Generating addressbook {0} from {1} failed: {2}", targetFile, sourceFile, ex2.ToString());
						continue;
					}
					finally
					{
						Marshal.FreeHGlobal(sourcePtr);
						Marshal.FreeHGlobal(targetPtr);
					}
					DateTime lastWriteTimeUtc = File.GetLastWriteTimeUtc(sourceFile);
					// Stamping the source's time onto the target is what lets the equality check
					// above skip it next time.
					File.SetLastWriteTimeUtc(targetFile, lastWriteTimeUtc);
				}
			}
		}
		catch (Exception ex3)
		{
			if (shouldThrow)
			{
				throw;
			}
			AppLog.LogError("Error generating addressbooks: {0}", ex3.ToString());
		}
		finally
		{
			if (isRemote)
			{
				// Disconnects the same root used for connecting, also when the loop threw or the
				// missing-directory branch returned.
				qualelia.Utility.Shares.DisconnectFromComputer(Path.GetPathRoot(configSettings.AddressbookPath), false);
			}
		}
		Module1.CloseAddressbookLog();
		if (changed)
		{
			AppLog.LogInfo("Addressbooks have changed");
		}
		else
		{
			AppLog.LogInfo("No changes in addressbooks");
		}
		return changed;
	}
}
