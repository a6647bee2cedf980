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
				int num = qualelia.Utility.Shares.ConnectToComputer(pathRoot, userName, password);
				if (num != 0)
				{
					string message = new Win32Exception(num).Message;
					if (shouldThrow)
					{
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
				return false;
			}
		}
		IntPtr intPtr = Marshal.StringToHGlobalAnsi(AppPaths.c("MMC\\MmcAdbGen.txt"));
		Module1.OpenAddressbookLog((sbyte*)intPtr.ToPointer());
		Marshal.FreeHGlobal(intPtr);
		string text = configSettings.AddressbookPath;
		string text2 = AppPaths.c("MMC");
		bool flag = false;
		try
		{
			if (!Directory.Exists(text))
			{
				if (shouldThrow)
				{
					throw new Exception(ResourceText.GetString("ErrDirectoryDoesNotExist"));
				}
				AppLog.LogError("Symbol directory {0} does not exist", text);
				return false;
			}
			string[] directories = Directory.GetDirectories(text);
			for (int m = 0; m < directories.Length; m++)
			{
				string text3 = directories[m];
				string text4 = Path.Combine(text2, Path.GetFileName(text3));
				if (!Directory.Exists(text4))
				{
					flag = true;
					Directory.CreateDirectory(text4);
				}
				string[] files = Directory.GetFiles(text3, "*.loc");
				for (int n = 0; n < files.Length; n++)
				{
					string text5 = files[n];
					string text6 = Path.Combine(text4, Path.GetFileNameWithoutExtension(text5) + ".adr");
					if (File.Exists(text6))
					{
						DateTime date = File.GetLastWriteTimeUtc(text5);
						if (File.GetLastWriteTimeUtc(text6) == date)
						{
							continue;
						}
					}
					flag = true;
					IntPtr intPtr2 = Marshal.StringToHGlobalAnsi(text5);
					IntPtr intPtr3 = Marshal.StringToHGlobalAnsi(text6);
					try
					{
						AppLog.LogInfo("Creating addressbook for {0}", text5);
						int result = Module1.GenerateAddressbook((sbyte*)intPtr2.ToPointer(), (sbyte*)intPtr3.ToPointer());
						if (result != 0)
						{
							AppLog.LogError("Error occurred when creating addressbook for " + text5 + " " + result);
						}
					}
					catch (Exception ex2)
					{
						AppLog.LogError("Generating addressbook {0} from {1} failed: {2}", text6, text5, ex2.ToString());
					}
					finally
					{
						Marshal.FreeHGlobal(intPtr2);
						Marshal.FreeHGlobal(intPtr3);
					}
					DateTime lastWriteTimeUtc = File.GetLastWriteTimeUtc(text5);
					File.SetLastWriteTimeUtc(text6, lastWriteTimeUtc);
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
				qualelia.Utility.Shares.DisconnectFromComputer(Path.GetPathRoot(configSettings.AddressbookPath), false);
			}
		}
		Module1.CloseAddressbookLog();
		if (flag)
		{
			AppLog.LogInfo("Addressbooks have changed");
		}
		else
		{
			AppLog.LogInfo("No changes in addressbooks");
		}
		return flag;
	}
}
