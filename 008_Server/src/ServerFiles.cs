// The server-side file handler a client gets from IPdaServerManager2.GetServerSideFileHandler: browse
// the server's drives and folders, list, download, upload and delete files,
// test paths and free space.
using System;
using System.Collections.Generic;
using System.IO;
using qualelia;
using qualelia.Utility;

internal class ServerFiles : MarshalByRefObject, IPdaServerFiles3
{
	public virtual string GetUNCPath(string localPath)
	{
		return Shares.PathToUnc(localPath, true);
	}

	public virtual string GetLocalPath(string uncPath)
	{
		// Null or non-UNC input is returned unchanged.
		if (uncPath == null || !uncPath.StartsWith("\\\\"))
		{
			return uncPath;
		}
		// \\machine\X$\dir -> X:\dir
		string[] parts = uncPath.Substring(2).Split(new char[] { '\\' }, 3);
		// Only drive-letter shares convert: \\host\D$\data\x splits into host, D$ and data\x and
		// becomes D:\data\x, while \\host\share\x comes back unchanged. The split limit of 3 keeps
		// the rest of the path in one piece.
		if (parts.Length >= 2 && parts[1].Length == 2 && parts[1][1] == '$')
		{
			return parts[1][0] + ":\\" + (parts.Length > 2 ? parts[2] : string.Empty);
		}
		return uncPath;
	}

	public virtual ServerFileInfo[] GetFilesInfo(string basePath, string extension)
	{
		List<ServerFileInfo> result = new List<ServerFileInfo>();
		// A missing folder gives an empty array rather than an exception.
		if (!Directory.Exists(basePath))
		{
			return result.ToArray();
		}
		// Extension "txt" or ".txt" both give "*.txt"; null or empty lists every file.
		string pattern = string.IsNullOrEmpty(extension) ? "*" : "*" + (extension.StartsWith(".") ? extension : "." + extension);
		foreach (string file in Directory.GetFiles(basePath, pattern))
		{
			FileInfo info = new FileInfo(file);
			result.Add(new ServerFileInfo(file, info.LastWriteTimeUtc, info.Length));
		}
		return result.ToArray();
	}

	public virtual IFileDownload DownloadFile(string localFileName, out long fileSize)
	{
		// FileShare.ReadWrite lets the file open while another process still writes it; fileSize
		// is the length at open time.
		FileStream stream = File.Open(localFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
		fileSize = stream.Length;
		return new InstallerStream(stream);
	}

	public virtual void UploadFile(string destPath, IFileDownload file, long fileSize)
	{
		string folder = Path.GetDirectoryName(destPath);
		if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
		{
			Directory.CreateDirectory(folder);
		}
		// File.Create replaces an existing file; FileUpload receives the stream, the expected size
		// and the client's source.
		new FileUpload(File.Create(destPath), fileSize, file);
	}

	public virtual string[] BrowseForDrives(bool onlyFixed)
	{
		List<string> drives = new List<string>();
		foreach (DriveInfo drive in DriveInfo.GetDrives())
		{
			// With onlyFixed false every drive is listed, including removable and network drives.
			if (!onlyFixed || drive.DriveType == DriveType.Fixed)
			{
				drives.Add(drive.Name);
			}
		}
		return drives.ToArray();
	}

	public virtual FileSystemEntry[] Browse(string basePath, bool includeFiles)
	{
		List<FileSystemEntry> entries = new List<FileSystemEntry>();
		// Folders come first, then files when asked; entries hold bare names, and true marks a
		// file.
		foreach (string dir in Directory.GetDirectories(basePath))
		{
			entries.Add(new FileSystemEntry(Path.GetFileName(dir), false));
		}
		if (includeFiles)
		{
			foreach (string file in Directory.GetFiles(basePath))
			{
				entries.Add(new FileSystemEntry(Path.GetFileName(file), true));
			}
		}
		return entries.ToArray();
	}

	public virtual bool TestPath(string path, string username, string password, bool bCreatePath, out string errorMsg)
	{
		return TestPath(path, username, password, bCreatePath, false, out errorMsg);
	}

	public virtual bool TestPath(string path, string username, string password, bool bCreatePath, bool bWriteAccess, out string errorMsg)
	{
		errorMsg = string.Empty;
		try
		{
			// UNC paths are connected with the given credentials first; a nonzero result becomes
			// the Win32 message for that code.
			if (path.StartsWith("\\\\"))
			{
				int error = Shares.ConnectToComputer(path, username, password);
				if (error != 0)
				{
					errorMsg = new System.ComponentModel.Win32Exception(error).Message;
					return false;
				}
			}
			if (!Directory.Exists(path))
			{
				if (!bCreatePath)
				{
					errorMsg = ResourceText.GetFormatted1("ErrPathNotFound", path);
					return false;
				}
				Directory.CreateDirectory(path);
			}
			if (bWriteAccess)
			{
				// Write access is proven by creating and deleting a randomly named empty temp
				// file.
				string probe = Path.Combine(path, Guid.NewGuid().ToString("N") + ".tmp");
				File.WriteAllText(probe, string.Empty);
				File.Delete(probe);
			}
			return true;
		}
		catch (Exception ex)
		{
			// Any exception from connecting, creating the folder or the probe becomes false with
			// its message.
			errorMsg = ex.Message;
			return false;
		}
	}

	public virtual bool GetFreeSpace(string path, string username, string password, out ulong avBytes, out ulong totalBytes)
	{
		avBytes = 0;
		totalBytes = 0;
		string error;
		// Calls TestPath without creating the folder, so a missing path returns false with both
		// outputs at 0.
		if (!TestPath(path, username, password, false, out error))
		{
			return false;
		}
		// Free space is read from the drive that holds the path's root.
		DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path)));
		avBytes = (ulong)drive.AvailableFreeSpace;
		totalBytes = (ulong)drive.TotalSize;
		return true;
	}

	public virtual void DeleteFiles(string[] files)
	{
		// Deletes in order and stops at the first exception; files deleted before it stay deleted.
		foreach (string file in files)
		{
			File.Delete(file);
		}
	}

	public virtual void DeleteFiles(string path, string filter)
	{
		// The filter is a Directory.GetFiles pattern such as *.log, and only the folder itself is
		// searched, not its subfolders.
		foreach (string file in Directory.GetFiles(path, filter))
		{
			File.Delete(file);
		}
	}
}
