/*
 * AnalyzerGroup keeps a locked list of S7Analyzer objects and passes calls on to each of them: it
 * starts their read threads, collects one statistics record per analyzer and flags them to stop.
 * Connection tests and disconnects go to the thread pool and report back through the callback in
 * their arguments. Each S7Analyzer owns a packed array of 18-byte raw read requests, filled by
 * InitRequest, and RequestComparer gives an order for their entries. ExecuteRequests turns the
 * requests' buffer offsets into addresses and issues one multi-variable read. It then copies each
 * request's result into its analog or digital operand through DataRequest.Update.
 */
using qualelia;

internal partial class AnalyzerGroup
{
	/// <summary>
	/// Guards the analyzer list. Each method here that walks the list holds it, and so does the
	/// whole connection test, so tests run one at a time and block those methods while they run.
	/// </summary>
	private object syncRoot = new object();
	/// <summary>
	/// Untyped list whose elements are all cast to S7Analyzer, so any other object in it makes
	/// these loops throw InvalidCastException.
	/// </summary>
	private System.Collections.ArrayList analyzers = new System.Collections.ArrayList();
	private unsafe sbyte* buffer;

	/// <summary>
	/// Calls Start on each analyzer in list order; an analyzer without requests starts no thread.
	/// </summary>
	public void StartAnalyzers()
	{
		int i;
		using (LockScope scope = new LockScope(syncRoot))
		{
			for (i = 0 ; i < analyzers.Count ; ++i)
			{
				((S7Analyzer)(analyzers[i])).Start();
			}
		}
	}

	/// <summary>
	/// U1 marshals the bool as a single byte. Returns false only for a null argument; true means
	/// the test was queued, not that it passed, and the outcome reaches the caller through
	/// State.Callback.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public bool QueueConnectionTest(S7AnaArgs State)
	{
		if (State == null)
		{
			return false;
		}
		// UnsafeQueueUserWorkItem does not carry the caller's execution context to the worker
		// thread.
		System.Threading.ThreadPool.UnsafeQueueUserWorkItem(
			new System.Threading.WaitCallback(this.ConnectionTestWorker), State);
		return true;
	}

	/// <summary>
	/// Same contract as QueueConnectionTest, but it queues DisconnectWorker.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public bool QueueDisconnect(S7AnaArgs State)
	{
		if (State == null)
		{
			return false;
		}
		System.Threading.ThreadPool.UnsafeQueueUserWorkItem(
			new System.Threading.WaitCallback(this.DisconnectWorker), State);
		return true;
	}

	/// <summary>
	/// Builds one record per analyzer, in list order, under the lock so the array length and the
	/// entries match; an empty list gives an empty array.
	/// </summary>
	public DeviceStatistics2[] GetCycleStatistics()
	{
		int i;
		using (LockScope scope = new LockScope(syncRoot))
		{
			DeviceStatistics2[] res = new DeviceStatistics2[analyzers.Count];
			S7Analyzer analyzer;
			for (i = 0; i < analyzers.Count ; ++i)
			{
				analyzer = (S7Analyzer)(analyzers[i]);
				res[i] = analyzer.GetStatistics();
			}
			return res;
		}
	}

	/// <summary>
	/// Only sets each analyzer's stop request flag and returns true; it neither wakes nor joins the
	/// read threads, which S7Analyzer.Stop does.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public bool RequestStopAll()
	{
		int i;
		using (LockScope scope = new LockScope(syncRoot))
		{
			for (i = 0 ; i < analyzers.Count ; ++i)
			{
				((S7Analyzer)(analyzers[i])).RequestStop();
			}
			return true;
		}
	}

	private void ConnectionTestWorker(object state)
	{
		S7AnaArgs State = state as S7AnaArgs;
		if (State != null)
		{
			IQualeliaCallback cb;
			// The lock is held for the whole test, so a second queued test waits until this one
			// ends.
			using (LockScope scope = new LockScope(syncRoot))
			{
				cb = State.Callback;
				CallbackReporter.Report(null, 
					string.Format("Testing connection to device {0}", State.DeviceNr), false);
				try
				{
					// The configuration type picks the path: TCP parameters use PLC number 0 and
					// their own destination, PCCP parameters depend on ProtType, and any other
					// type throws and is reported below.
					object conn = State.Config;
					TcpConnectionParams tcpConn = conn as TcpConnectionParams;
					if (tcpConn != null)
					{
						ConfigureDevice(State.DeviceNr, tcpConn);
						TestConnection(State.DeviceNr, 0, tcpConn.Rack, tcpConn.Slot, cb, tcpConn.Dest);
					}
					else 
					{
						PccpConnectionParams pConn = conn as PccpConnectionParams;
						if (pConn != null)
						{
							ConfigureDevice(State.DeviceNr, pConn);
							int plcNr ;
							string dest;
							// With ProtType 1 the PLC number also serves as the destination text,
							// e.g. PLCNr 5 gives plcNr 5 and dest "5"; other protocol types use
							// PLC number 0 and the configured Dest.
							if (pConn.ProtType == 1)
							{
								plcNr = pConn.PLCNr;
								dest = plcNr.ToString();

							}
							else
							{
								plcNr = 0;
								dest = pConn.Dest;
							}
							TestConnection(State.DeviceNr, plcNr, pConn.Rack, pConn.Slot, cb, dest);
						}                				
						else
						{
							throw new System.Exception("Unknow connection type");
						}                			
					}
				}
				catch (System.Exception ex)
				{
					// Any failure, including the unknown type, becomes a message to the callback
					// instead of leaving the pool thread as an exception.
					CallbackReporter.Report(cb, ex.Message);
				}
				// Finished follows both the success path and the caught failure path, whenever a
				// callback was given.
				if (cb != null)
				{
					cb.Finished();
				}
			}
		}
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool IsOrderNumberFamilyA(string orderNumber)
	{
		// Plain prefix test; a null order number throws NullReferenceException.
		return orderNumber.StartsWith("6DD1607-0AA");
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool IsOrderNumberFamilyB(string orderNumber)
	{
		return orderNumber.StartsWith("6DD1600-0BA0");
	}

	/// <summary>
	/// Records a lost connection: with write set it first marks the write start for the PLC, then
	/// adds one to the status counter, updates the cycle time and waits the write interval; the log
	/// line is written only when reconnecting.
	/// </summary>
	internal static void HandleDisconnect(int deviceNr, int plcNr, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool write, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool reconnecting)
	{
		if (write)
		{
			LPBRead.SetWriteStart(deviceNr, plcNr, 1);
		}
		LPBRead.IncStatusCounter(deviceNr, 1);
		LPBRead.UpdateCycleTime(deviceNr, 1);
		LPBRead.WaitWriteInterval(deviceNr);
		if (reconnecting)
		{
			CallbackReporter.Report(null, string.Format("Disconnected from device {0} plcnr {1}", deviceNr.ToString(), plcNr.ToString()), false);
		}
	}

}

internal partial class S7Analyzer
{
	private S7DeviceModule device;
	private AnalyzerGroup group;
	private int deviceNr;
	private int hardwareNr;
	/// <summary>
	/// Byte offset of this analyzer's area in the group's buffer; ExecuteRequests adds it to the
	/// buffer pointer to get bufferStart.
	/// </summary>
	private int bufferOffset;
	private int dataLength;
	private unsafe sbyte* bufferStart;
	private bool stopping;
	private System.Threading.AutoResetEvent wakeEvent;
	private System.Threading.Thread thread;
	private float actCycle;
	private float avgCycle;
	private float minCycle;
	private float maxCycle;
	private float updateTime;
	private uint readErrors;
	private bool stopRequested;
	/// <summary>
	/// Packed array of requestCount RawRequest entries, 18 bytes each: seven shorts, then the int
	/// offset at byte 14.
	/// </summary>
	private unsafe RawRequest* requests;
	private int requestCount;
	/// <summary>
	/// Paired by index with analogRequests: ExecuteRequests walks the request array's length and
	/// reads the operand at the same index. The digital pair works the same way.
	/// </summary>
	private S7ReadResult[] analogOperands;
	private DataRequest[] analogRequests;
	private S7ReadResult[] digitalOperands;
	private DataRequest[] digitalRequests;

	public unsafe S7Analyzer(S7DeviceModule device, AnalyzerGroup group)
	{
		this.device = device;
		this.group = group;
		deviceNr = 
			device.GetDeviceNr();
		hardwareNr =
			device.GetHardwareNr();
		actCycle = 0.0F;
		avgCycle = 0.0F;
		// Starting the minimum at float.MaxValue lets the first measured cycle replace it.
		minCycle = System.Single.MaxValue;
		maxCycle = 0.0F;
		updateTime = 0.0F;
		stopRequested = false;
		requestCount = 0;
		requests = null;
		// Empty arrays keep the loops in ExecuteRequests and SelectOperands at zero passes until
		// requests are set up.
		analogOperands = new S7ReadResult[0];
		analogRequests = new DataRequest[0];
		digitalOperands = new S7ReadResult[0];
		digitalRequests = new DataRequest[0];
		stopping = false;
		thread = null;
		wakeEvent = null;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public unsafe bool ExecuteRequests(sbyte* buffer, IMessageSink sink)
	{
		// Logged before the offsets are patched, so the printout shows the offset fields as they
		// stand on entry.
		PrintRequests();
		bufferStart = buffer + bufferOffset;
		int i , j;
		DataRequest[] dataRequests;
		S7ReadResult[] operands;
		int index = 0;
		if (0 < requestCount)
		{
			// Entry i's offset field sits at byte i*18+14, e.g. entry 2 at byte 50. Adding
			// bufferStart, cast to int, makes the field an address in the buffer for the read to
			// fill.
			do
			{
				// add the buffer address to the offset field of each request
				int* offsetField = (int*)((byte*)requests + index * 18 + 14);
				*offsetField += (int) bufferStart;
				++ index;
			}
			while (index < requestCount);
		}
		// One multi-variable read covers all requests. A nonzero code is logged as its error text,
		// and the operand results are then left unchanged.
		int retVal = LPBHARDWARE.ReadMultiVarReq(deviceNr, hardwareNr, requests, requestCount, 1);
		if (retVal != 0)
		{
			sink.AddMessage(qualeliaMessageType.Error, AnalyzerGroup.GetErrorText(retVal));
			return false;
		}
		bool allOK = true;
		string name;
		// Pass 0 handles the analog pair, pass 1 the digital pair.
		for (j = 0 ; j < 2 ; ++j)
		{
			if (j == 0)
			{
				operands = analogOperands;
			}
			else
			{
				operands = digitalOperands;
			}
			if (j == 0)
			{
				dataRequests = analogRequests;
			}
			else
			{
				dataRequests = digitalRequests;
			}
			for (i = 0; i < dataRequests.Length; ++i)
			{               
				// Update copies a nonzero raw result code into the operand's ErrorMsg as error
				// text.
				dataRequests[i].Update();
				if (operands[i].ErrorMsg != null)
				{
					if (j == 0)
					{
						// The name is taken from the first module's signal at the same index, so
						// operand order is matched to that module's signal order.
						name = device.GetModules()[0].Analog[i].Id.ToString();                        
					}
					else
					{
						name = device.GetModules()[0].Digital[i].Id.ToString();                        
					}

					S7ReadResult operand = operands[i];
					sink.AddMessage(qualeliaMessageType.Error,
						string.Format("{0} {1} : {2}",
						name, operand.S7Operand, operand.ErrorMsg));
					allOK = false;
				}
			}
		}

		// True only when the read succeeded and no operand holds an error message.
		return allOK;
	}

	public void Start()
	{
		// An analyzer with no requests gets no thread, and Stop then finds thread null and does
		// nothing.
		if (requestCount != 0)
		{
			stopping = false;
			// The wake event has to exist before the thread starts, since the read loop waits on
			// it between cycles.
			wakeEvent = new System.Threading.AutoResetEvent(false);
			thread =  new System.Threading.Thread(new System.Threading.ThreadStart(this.Run));
			thread.ApartmentState =  System.Threading.ApartmentState.MTA;
			thread.Priority = System.Threading.ThreadPriority.Highest;
			thread.Name = ("S7 analyzer thread for device "+deviceNr.ToString());
			thread.Start();
		}
	}

	/// <summary>
	/// Order matters: set stopping, signal the event so the loop leaves its 100 ms wait early,
	/// join, and only then close the event the loop was using; statistics are cleared afterwards.
	/// </summary>
	public void Stop()
	{
		if (thread != null)
		{
			CallbackReporter.Report(null, string.Format("Cleaning up connection with device nr {0} : {1}", 
				deviceNr.ToString(), device.GetName()), false);
			stopping = true;
			wakeEvent.Set();
			thread.Join();
			thread = null;
			wakeEvent.Close();
			wakeEvent = null;
			actCycle = 0.0F;
			avgCycle = 0.0F;
			minCycle = 0.0F;
			maxCycle = 0.0F;
			updateTime = 0.0F;
			readErrors = 0;
		}
	}

	public S7DeviceModule Device
	{
		get
		{
			return device;
		}
	}

	public int DeviceNr
	{
		get
		{
			return deviceNr;
		}
	}

	/// <summary>
	/// Refreshes each operand's ErrorMsg from its raw request, then returns the analyzer's own
	/// array rather than a copy, so callers see later updates.
	/// </summary>
	public S7ReadResult[] SelectOperands(
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool digital)
	{
		int i; 
		if (digital)
		{
			for (i = 0;i < digitalRequests.Length;i++)
			{
				digitalRequests[i].Update();
			}
			return digitalOperands;
		}

		for (i = 0; i < analogRequests.Length; i++)
		{
			analogRequests[i].Update();
		}
		return analogOperands;            
	}

	/// <summary>
	/// The float cycle values are truncated to int, e.g. 12.9 becomes 12.
	/// </summary>
	public DeviceStatistics2 GetStatistics()
	{
		DeviceStatistics2 res = new DeviceStatistics2(device.GetName());
		res.DeviceNr = deviceNr;
		res.ReadErrors = readErrors;
		res.ActCycle = (int) actCycle;
		res.AvgCycle = (int) avgCycle;
		res.MinCycle = (int) minCycle;
		res.MaxCycle = (int) maxCycle;
		res.UpdateTime = (int) updateTime;
		return res;
	}

	/// <summary>
	/// Only sets stopRequested; unlike Stop, it neither wakes nor waits for the thread.
	/// </summary>
	public void RequestStop()
	{
		stopRequested = true;
	}

	/// <summary>
	/// Fills one 18-byte entry from the operand's type table row: area code at byte 0, 1 at byte 2
	/// (printed as BYTE), element count at byte 4, two address words at bytes 6 and 8, and a zero
	/// buffer offset at byte 14.
	/// </summary>
	private unsafe void InitRequest(RawRequest* request, RequestEntry entry)
	{
		S7Tables.OperandTypeInfo typeInfo = S7Tables.OperandTypes[entry.Operand.GetOperandTypeIndex()];
		*(short*)request = (short)typeInfo.agLinkType;
		*(short*)((byte*)request+2) = 1;
		ushort size = (ushort)typeInfo.size;
		*(ushort*)((byte*)request+4) = size;
		// A table size of 0 is written as a count of 1.
		if (size == 0)
		{
			*(short*)((byte*)request+4) = 1;
		}
		// Area 3 (printed as DATA) takes two address parts, the first going to the DBNr field;
		// other areas write 0 there and put their single address part in the ByteNr field.
		if (*(ushort*)request == 3)
		{
			*(short*)((byte*)request+6) = (short)entry.Operand.GetOffset(0);
			*(short*)((byte*)request+8) = (short)entry.Operand.GetOffset(1);
		}
		else
		{
			*(short*)((byte*)request+6) = 0;
			*(short*)((byte*)request+8) = (short)entry.Operand.GetOffset(0);
		}
		*(int*)((byte*)request+14) = 0;
	}

	/// <summary>
	/// Builds one line per request for the callback log, stepping j by 18 bytes per entry while i
	/// counts entries; codes outside the known area and type ranges print as UNKNOWN.
	/// </summary>
	private unsafe void PrintRequests()
	{
		System.Text.StringBuilder sbuilder = new System.Text.StringBuilder();
		sbuilder.Append("Printout of data requests\r\n********************************************\r\n");
		int reqCount = requestCount;
		int devNr = deviceNr;
		sbuilder.AppendFormat("deviceNr = {0}\tdevice Name = {1}\tentries = {2}\r\n", devNr.ToString(), device.GetName(), reqCount.ToString());
		object[] tagBuf = new object[8];
		int i = 0;
		if (0 < requestCount)
		{
			int j = 0 ;
			do
			{
				RawRequest* request = (RawRequest*)((byte*)requests + j);
				tagBuf[0] = i.ToString();
				switch ((*(ushort*)request))
				{
					case 0:
						tagBuf[1] = ("IN ");
						break;

					case 1:
						tagBuf[1] = ("OUT");
						break;

					case 2:
						tagBuf[1] = ("FLAG");
						break;

					case 3:
						tagBuf[1] = ("DATA");
						break;

					case 4:
						tagBuf[1] = ("TIMER");
						break;

					case 5:
						tagBuf[1] = ("COUNTER");
						break;

					case 6:
						tagBuf[1] = ("SFLAG");
						break;

					case 7:
						tagBuf[1] = ("VAR");
						break;

					case 8:
						tagBuf[1] = ("TIMER_200");
						break;

					case 9:
						tagBuf[1] = ("COUNTER_200");
						break;

					case 10:
						tagBuf[1] = ("PERIPHERIE");
						break;

					default:
						tagBuf[1] = ("UNKNOWN");
						break;
				}
				switch ((*(ushort*)((byte*)request+2)))
				{
					case 0:
						tagBuf[2] = ("BIT");
						break;

					case 1:
						tagBuf[2] = ("BYTE");
						break;
					case 2:
						tagBuf[2] = ("WORD");
						break;
					case 3:
						tagBuf[2] = ("DWORD");
						break;
					default:
						tagBuf[2] = ("UNKNOWN");
						break;
				}
				ushort iHold = (*(ushort*)((byte*)request+4));
				tagBuf[3] = iHold.ToString();
				ushort iHold1 = (*(ushort*)((byte*)request+6));
				tagBuf[4] = iHold1.ToString();
				ushort iHold2 = (*(ushort*)((byte*)request+8));
				tagBuf[5] = iHold2.ToString();
				ushort iHold3 = (*(ushort*)((byte*)request+10));
				tagBuf[6] = iHold3.ToString();
				int iHold4 = (*(int*)((byte*)request+14));
				tagBuf[7] = iHold4.ToString();
				sbuilder.AppendFormat("{0} --> OpType {1}\tOpSize {2}\tOpAnz {3}\tDBNr {4}\tByteNr {5}\tBitNr {6}\tBufferOffset {7}\r\n", tagBuf);
				i++;
				j+=18;
			}
			while (i < requestCount);
		}
		sbuilder.Append("********************************************\r\n");
		CallbackReporter.Report(null, sbuilder.ToString(), false);
	}
}

internal partial class DataRequest
{
	protected S7ReadResult operand;
	/// <summary>
	/// Points at one RawRequest entry; Update reads its result code.
	/// </summary>
	protected unsafe RawRequest* Request;
	protected int Length;
	protected byte Flags;

	public unsafe DataRequest(S7ReadResult operand, RawRequest* request, int length, byte flags)
	{
		this.operand = operand;
		Request = request;
		Length = length;
		Flags = flags;
	}

	/// <summary>
	/// Same as the four-argument constructor with flags 0.
	/// </summary>
	public unsafe DataRequest(S7ReadResult operand, RawRequest* request, int length)
	{
		this.operand = operand;
		Request = request;
		Length = length;
		Flags = 0;
	}
}

/// <summary>
/// Order for request entries: inactive before active; active ones by area code, first and second
/// address, larger size first, bit index, analog before digital, then signal number; inactive ones
/// by analog before digital, then signal number.
/// </summary>
internal class RequestComparer : System.Collections.IComparer
{
	public virtual int Compare(object o1, object o2)
	{
		RequestEntry entry1 = o1 as RequestEntry;
		RequestEntry entry2 = o2 as RequestEntry;
		SignalBase channel1 = entry1 as SignalBase;
		SignalBase channel2 = entry2 as SignalBase;
		if (channel1.Active == channel2.Active)
		{
			if (channel1.Active)
			{
				S7Operand operand1 = entry1.Operand;
				S7Operand operand2 = entry2.Operand;
				int linkType1 = S7Tables.OperandTypes[operand1.GetOperandTypeIndex()].agLinkType;
				int linkType2 = S7Tables.OperandTypes[operand2.GetOperandTypeIndex()].agLinkType;
				int typeDiff = linkType1 - linkType2;
				if (typeDiff != 0)
				{
					return typeDiff;
				}
				int firstDiff = operand1.GetOffset(0) - operand2.GetOffset(0);
				if (firstDiff != 0)
				{
					return firstDiff;
				}
				int secondDiff = operand1.GetOffset(1) - operand2.GetOffset(1);
				if (secondDiff != 0)
				{
					return secondDiff;
				}
				// The operands are reversed to put the larger size first: sizes 4 and 2 give 2 - 4
				// = -2, so the 4-byte entry sorts ahead.
				int sizeDiff = operand2.GetSize() - operand1.GetSize();
				if (sizeDiff != 0)
				{
					return sizeDiff;
				}
				int bitDiff = operand1.GetBitIndex() - operand2.GetBitIndex();
				if (bitDiff != 0)
				{
					return bitDiff;
				}
				// A non-digital first entry gives -1, so analog sorts before digital.
				if (channel1.Digital != channel2.Digital)
				{
					int digitalOrder = 1;
					if (!channel1.Digital)
					{
						digitalOrder = -digitalOrder;
					}
					return digitalOrder;
				}
				SignalId operandId1 = channel1.Id;
				SignalId operandId2 = channel2.Id;
				return (int)(operandId1.SignalNr - operandId2.SignalNr);

			}

			if (channel1.Digital != channel2.Digital)
			{
				int result = 1;
				if (!channel1.Digital)
				{
					result = -result;
				}
				return result;
			}
			SignalId id1 = channel1.Id;
			SignalId id2 = channel2.Id;
			return (int)(id1.SignalNr - id2.SignalNr);

		}
		// Reached only when activity differs: an inactive first entry gives -1, so inactive
		// entries sort first.
		int order = 1;
		if (!channel1.Active)
		{
			order = -order;
		}
		return order;
	}
}
