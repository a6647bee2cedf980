/*
 * Loads a firmware file into a PCLink board's memory window, starts it and checks that it runs,
 * keeping a timestamped log of each step. LoadFirmware does the work through IoMap port and memory
 * access. LoadFromJob and LoadStoredFirmware are the public entry points, and ResetBoard pulses a
 * control bit. The log text becomes readable through Log only after a LoadFirmware call has
 * finished.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

public class FirmwareLoader
{
	protected StringBuilder logBuilder;
	protected string logText;

   public FirmwareLoader()
   {
      logBuilder = new StringBuilder();
      logText = string.Empty;
   }

	/// <summary>
	/// Steps run in order: check the JTAG port, test bank switching, copy the file, verify it,
	/// clear the mailbox, boot, then wait for byte 27 from the mailbox. Every failing step logs,
	/// parks the ports where it can and returns false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
   protected unsafe bool LoadFirmware(int board, IoMap map, string fileName)
	{
      FileStream file = null;
      // A fresh builder per call means Log only shows the latest attempt.
      logBuilder = new StringBuilder();
      logBuilder.Append(string.Format("\r\nLoading firmware on PCLink board {0}\r\n", board.ToString()));
      try
      {
         // Only indices above 4 are rejected here, before any hardware access.
         if (board > 4)
            return false;

         byte* memory = map.GetStatusBuffer(board);
         if (memory == null)
         {
            map.FirmwareLoaded[board] = false;
            LogError("PcLink memory not available, check hardware!!");
            return false;
         }

         // The file name is resolved under the PcLink subfolder through
         // ConfigLoader.GetSymbolPath.
         string path = ConfigLoader.GetSymbolPath("PcLink\\" + fileName);
         LogInfo("Attempting to open file " + path);
         file = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
         LogInfo("File was opened successfully");
         // The loaded flag is cleared before any port is touched, so a failure at any later point
         // leaves it false.
         map.FirmwareLoaded[board] = false;
         map.WritePort((ushort) board, 0, 0);
         map.WritePort((ushort) board, 2, 0);
         map.WritePort((ushort) board, 1, 0);
         // Board detection requires port 3 to read back 224 after ports 0, 2 and 1 have been
         // cleared.
         if (map.ReadPort((ushort) board, 3) != 224)
         {
            LogError("PcLink not found: JTAG port not found!!");
            return false;
         }

         LogInfo("PCI Card detected by JTAG....");

         // Bank test: 243 is written in bank 128, 165 is written at the same address in bank
         // 128|1, and then bank 128 is selected again. Reading back anything other than 243 means
         // the window does not switch between separate banks.
         byte bank = 128;
         map.WritePort((ushort) board, 1, bank);
         *memory = 243;
         map.WritePort((ushort) board, 1, (byte) (bank | 1));
         *memory = 165;
         map.WritePort((ushort) board, 1, bank);
         if (*memory != 243)
         {
            LogError("Bad Port and/or Memory address , bank switching failed");
            map.WritePort((ushort) board, 1, 0);
            return false;
         }

         map.WritePort((ushort) board, 0, 0);
         // Copy pass: each byte is written and immediately read back. When 16384 bytes have been
         // written, the cursor wraps to the start and port 1 selects bank 128|1.
         byte* cursor = memory;
         LogInfo("Copying module ....");
         int data = file.ReadByte();
         while (data != -1)
         {
            byte written = (byte) data;
            *cursor = written;
            byte readBack = *cursor;
            cursor++;
            if (readBack != written)
            {
               // This is the host pointer value of the failing byte, not its position in the file.
               int errorAddress = (int) (cursor - 1);
               LogError(string.Format("Card Memory Direct Error at 0x{0}!\n", errorAddress.ToString("X8")));
               map.WritePort((ushort) board, 1, 0);
               return false;
            }

            if (cursor == memory + 16384)
            {
               cursor = memory;
               map.WritePort((ushort) board, 1, (byte) (bank | 1));
               Module1.Sleep(100U);
            }

            data = file.ReadByte();
         }

         // The verify pass rewinds the file, reselects bank 128 and writes and checks every byte
         // again, using the same 16384-byte wrap.
         LogInfo("Verifying module ....");
         file.Seek(0L, SeekOrigin.Begin);
         map.WritePort((ushort) board, 1, bank);
         cursor = memory;
         data = file.ReadByte();
         while (data != -1)
         {
            byte written = (byte) data;
            *cursor = written;
            byte readBack = *cursor;
            cursor++;
            if (readBack != written)
            {
               int errorAddress = (int) (cursor - 1);
               LogError(string.Format("Card Memory Secondary Error at 0x{0}!\n", errorAddress.ToString("X8")));
               map.WritePort((ushort) board, 1, 0);
               return false;
            }

            if (cursor == memory + 16384)
            {
               cursor = memory;
               map.WritePort((ushort) board, 1, (byte) (bank | 1));
               Module1.Sleep(100U);
            }

            data = file.ReadByte();
         }

         file.Close();
         file = null;
         // The mailbox sits 15872 bytes into the window. Bytes 0 to 255 are a ring of received
         // bytes, byte 256 is the read index and byte 257 the write index, and all of these plus
         // byte 258 and 259 start at zero.
         byte* mailbox = memory + 15872;
         mailbox[257] = 0;
         mailbox[256] = 0;
         mailbox[259] = 0;
         mailbox[258] = 0;
         for (int i = 0; i < 256; ++i)
            mailbox[i] = 0;

         Module1.Sleep(500U);
         // Port 0 gets 128, then 129 a second later. The board must answer 128 on port 0 within 99
         // reads spaced 200 ms apart.
         map.WritePort((ushort) board, 0, 128);
         Module1.Sleep(1000U);
         map.WritePort((ushort) board, 0, 129);
         byte received = 0;
         int retries = 100;
         while (received != 128)
         {
            --retries;
            if (retries == 0)
               break;

            received = map.ReadPort((ushort) board, 0);
            Module1.Sleep(200U);
         }

         if (retries == 0)
         {
            LogError("Boot Code Timed out, Application Program Did Not Run!");
            map.WritePort((ushort) board, 0, 0);
            map.WritePort((ushort) board, 1, 0);
            return false;
         }

         map.WritePort((ushort) board, 2, 0);
         map.WritePort((ushort) board, 1, (byte) (bank | 3));
         Module1.Sleep(100U);
         retries = 200;
         // Drains the mailbox ring until byte 27 arrives. The byte read index wraps from 255 to 0.
         // Only empty polls of 10 ms use up retries, so 200 idle polls in a row, about 2 s of
         // silence, end the wait.
         while (received != 27 && retries != 0)
         {
            if (mailbox[256] != mailbox[257])
            {
               received = mailbox[mailbox[256]];
               mailbox[256] = (byte) (mailbox[256] + 1);
            }
            else
            {
               Module1.Sleep(10U);
               --retries;
            }
         }

         if (received != 27)
         {
            LogError("Application Program Did Not Run!");
            map.WritePort((ushort) board, 1, 0);
            map.WritePort((ushort) board, 0, 0);
            return false;
         }

         LogInfo("Installation S U C C E S S F U L L !!");
         LogInfo("--------------------------------------");
         // Bank 128|2 and port 0 value 208 are the final settings, after which the log reports
         // word access as enabled.
         map.WritePort((ushort) board, 1, (byte) (bank | 2));
         map.WritePort((ushort) board, 0, 208);
         LogInfo("Word Access Enabled");

         // FirmwareLoaded is set to true only here, after the mailbox has delivered byte 27.
         map.FirmwareLoaded[board] = true;
         Module1.Sleep(500U);
         return true;
      }
      catch (Exception ex)
      {
         // Any exception, such as a missing file, clears the flag and is logged without a
         // timestamp; the method then falls through to return false.
         map.FirmwareLoaded[board] = false;
         logBuilder.AppendFormat("**** ERROR : {0}\r\n", ex.Message);
      }
      finally
      {
         // Runs on every exit path, including the early returns, so logText always reflects this
         // attempt and the file is closed.
         logText = logBuilder.ToString();
         if (file != null)
            file.Close();
      }

      return false;
   }
	
	/// <summary>
	/// On success, the file name is stored in setting "PCLink_FW&lt;board&gt;", which
	/// LoadStoredFirmware reads back. The two offsets are then written as 16-bit values at bytes 40
	/// and 24 of the status buffer, truncated to short. The log is returned whether or not the load
	/// succeeded.
	/// </summary>
	public unsafe string LoadFromJob(FirmwareJob job, IoMap map)
	{
      if (LoadFirmware(job.BoardIndex, map, job.FileName))
      {
         IoMap.GetSetting("PCLink_FW" + job.BoardIndex.ToString()).str = job.FileName;
         byte* status = map.GetStatusBuffer(job.BoardIndex);
         if (status != null)
         {
            *(short*) (status + 40) = (short) job.ControlOffset;
            *(short*) (status + 24) = (short) job.StatusOffset;
         }
      }

      return logText;
	}

   /// <summary>
   /// Reloads whatever file name LoadFromJob last stored for this board.
   /// </summary>
   [return: MarshalAs(UnmanagedType.U1)]
   public bool LoadStoredFirmware(int board, IoMap map)
   {
      string fileName = IoMap.GetSetting("PCLink_FW" + board.ToString()).str;
      return LoadFirmware(board, map, fileName);
   }
	
	public string Log
	{
		get
		{
			return logText;
		}
	}

   /// <summary>
   /// Accepts boards 0 to 3 that have a status buffer. Bit 16 of port 0 is cleared and then set 20
   /// times, each half taking 500 ms, so the call blocks for about 20 s. The original port value is
   /// restored at the end.
   /// </summary>
   [return: MarshalAs(UnmanagedType.U1)]
	public unsafe static bool ResetBoard(int board, IoMap map)
	{
      if (board < 0 || board >= 4)
         return false;

      if (map.GetStatusBuffer(board) == null)
         return false;

      byte original = map.ReadPort((ushort) board, 0);
      byte control = original;
      for (int i = 0; i < 20; ++i)
      {
         control = (byte) (control & 239);
         map.WritePort((ushort) board, 0, control);
         Module1.Sleep(500U);
         control = (byte) (control | 16);
         map.WritePort((ushort) board, 0, control);
         Module1.Sleep(500U);
      }

      map.WritePort((ushort) board, 0, original);
      return true;
	}

	/// <summary>
	/// Both log helpers append to the current builder with local time to the millisecond. The text
	/// reaches Log only when LoadFirmware's finally block copies it.
	/// </summary>
	protected void LogError(string message)
	{
		DateTime now = DateTime.Now;
		logBuilder.AppendFormat("{0} : **** ERROR ***** : {1}\r\n", now.ToString("HH:mm:ss.fff"), message);
	}

	protected void LogInfo(string message)
	{
		DateTime now = DateTime.Now;
		logBuilder.AppendFormat("{0} : {1}\r\n", now.ToString("HH:mm:ss.fff"), message);
	}
}
