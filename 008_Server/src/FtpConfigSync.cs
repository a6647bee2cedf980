/*
 * Moves the device configuration file daqservr.ini between this machine and the FTP directory
 * named in the DaqServerConfig. Each public method opens its own FtpClient, sets the remote path,
 * logs in and transfers the file. The client is closed in a finally block, so the connection is
 * closed even when the transfer fails. An FtpException whose message is "ConnectError" is replaced
 * by an exception carrying the localized FtpConnectError text with the server address; other
 * FtpExceptions propagate.
 */
using System;
using System.IO;
using qualelia.Logging;
using qualelia.Utility;


	partial class FtpConfigSync
	{
		#region c-tors, d-tors
		public FtpConfigSync(DaqServerConfig cfg)
		{
            ftpConfig = cfg;
		}
		#endregion

		#region public methods
		public void DownloadIniFile(string sTargetTempFile)
		{
			try
			{
				FtpClient objFTP = new FtpClient(ftpConfig.FtpIpAddr, ftpConfig.FtpUser, ftpConfig.FtpPass);
				try
				{
					objFTP.RemotePath = ftpConfig.FtpRemote;	// remote path

					objFTP.Login();
					objFTP.Download("daqservr.ini", sTargetTempFile);
				}
				finally
				{
					objFTP.Close();
				}
			}
			catch(FtpClient.FtpException e)
			{
				if(e.Message == "ConnectError")
				{
					throw new Exception(ResourceText.GetFormatted1("FtpConnectError", ftpConfig.FtpIpAddr));
				}
				else
				{
					throw e;
				}
			}
		}

		public void UploadIniFile(string sTargetTempFile)
		{
			try
			{
				FtpClient objFTP = new FtpClient(ftpConfig.FtpIpAddr, ftpConfig.FtpUser, ftpConfig.FtpPass);
				try
				{
					objFTP.RemotePath = ftpConfig.FtpRemote;	// remote path
					objFTP.Login();
					objFTP.Upload(sTargetTempFile, "daqservr.ini", false); // Upload local daqservr.ini to PDA as daqservr.ini
				}
				finally
				{
					objFTP.Close();
				}
			}
			catch(FtpClient.FtpException e)
			{
				if(e.Message == "ConnectError")
				{
					throw new Exception(ResourceText.GetFormatted1("FtpConnectError", ftpConfig.FtpIpAddr));
				}
				else
				{
					throw e;
				}
			}
		}

		/// <summary>
		/// Sends the device config, doing a backup of the existing configuration
		/// </summary>
		public void BackupIniFile(string sNewConfig, string sOldDevId)
		{
			try
			{
				// The backup directory is created on demand before the download writes into it.
				string sBackupPath = AppPaths.GetFullPath("XPact\\Backup");
				string sBackupFile = Path.Combine(sBackupPath, sOldDevId + ".ini");
				if (!Directory.Exists(sBackupPath))
				{
					Directory.CreateDirectory(sBackupPath);
				}

				FtpClient objFTP = new FtpClient(ftpConfig.FtpIpAddr, ftpConfig.FtpUser, ftpConfig.FtpPass);
				objFTP.DebugMessageEvent += new qualelia.Utility.FtpClient.DebugMessageHandler(FTPMessage);
				try
				{
					objFTP.VerboseDebugging = true;
					objFTP.RemotePath = ftpConfig.FtpRemote;	// remote path
					objFTP.Login();
					// The current remote file is downloaded before the upload, so the old
					// configuration is on disk before it is replaced. If the download throws, the
					// upload does not run.
					objFTP.Download("daqservr.ini", sBackupFile);
					objFTP.Upload(sNewConfig, "daqservr.ini", false); // Upload local daqservr.ini to PDA as daqservr.ini
				}
				finally
				{
					objFTP.Close();
					// A new delegate for the same method and target compares equal to the one that
					// was added, so this line removes the handler.
					objFTP.DebugMessageEvent -= new qualelia.Utility.FtpClient.DebugMessageHandler(FTPMessage);
				}

				if (File.Exists(sBackupFile))
				{
					// The downloaded copy is handed to FileBackup under the name sOldDevId, then
					// deleted from the backup directory.
					FileBackup.Backup(sBackupFile, sBackupPath, sOldDevId, 10);
					File.Delete(sBackupFile);
				}
			}
			catch(FtpClient.FtpException e)
			{
				if(e.Message == "ConnectError")
				{
					throw new Exception(ResourceText.GetFormatted1("FtpConnectError", ftpConfig.FtpIpAddr));
				}
				else
				{
					throw e;
				}
			}
		}
		#endregion

		#region private methods

		// Send Debug messages from the FtpClient class to the Debug facility.
		private void FTPMessage(string dbgMessage)
		{
			qualeliaLogger.Log(Level.Debug, "FTP: " + dbgMessage);
		}

		#endregion

		#region Datas
		DaqServerConfig ftpConfig = null;
		#endregion
	}
