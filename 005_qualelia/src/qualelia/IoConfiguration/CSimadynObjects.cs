/*
 * Holds the tree of controller, points, blocks and connectors read from one address-book file,
 * loading each level lazily by reopening the file at a remembered position. When its book is
 * attached, a CpuInfo records where the point list begins. On first use it reads a binary index
 * file kept beside the book, or scans the book once to build that index, creating a FieldPoint for
 * each point. A FieldPoint later reads its FunctionBlocks from its position, and each
 * FunctionBlock reads its own connector lines. Every reopen checks that the file's timestamp still
 * equals the one seen at attach time.
 */
using System;
using System.Data;
using System.Windows.Forms;
using qualelia;
using System.Collections;
using System.ServiceProcess;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;


namespace qualelia.IoConfiguration
{
	public class CpuInfo:CSymbolObject
	{
		/// <summary>
		/// LoadCpus clears this before each pass, and AttachAddressbook sets it when a file claims
		/// this controller; controllers still unset afterwards are removed.
		/// </summary>
		public bool addressbookAttached;
		public ArrayList FPs;
		private ConfigBase simadynConfiguration;
		private string fileName;
		private DateTime fileTime;
		/// <summary>
		/// Nonzero while points are still to be read, holding the reader position just after the FP
		/// header line; LoadPointsWithProgress and ResetIndex clear it.
		/// </summary>
		private int firstFPoffset;
		private int firstLineNr;
		private static char[] separators = new char[]{'\\'};

		public CpuInfo(ConfigBase parent, string name):base(null,name)
		{
			this.name = name;
			this.simadynConfiguration = parent;
			addressbookAttached = false;
			firstFPoffset = 0;
			firstLineNr = 0;
			FPs = new ArrayList();
		}

		#region public OPC methods

		/// <summary>
		/// A second file naming the same controller in one pass throws and leaves the flag cleared,
		/// so LoadCpus drops the controller unless a later file claims it. A new file name or write
		/// time discards the points and stores the header's point count as FPs.Capacity, which the
		/// scan later uses as its stop count. Returns true only in that case.
		/// </summary>
		public bool AttachAddressbook(CAddressBook ab, int numFPs)
		{
			if(addressbookAttached && String.Compare(ab.FileName,fileName,true) != 0) // reeds andere adresbook toegevoegd
			{
				addressbookAttached = false;
				throw new ConfigException("ErrDoubleAddressbook",Name,fileName,ab.FileName);
			}

			addressbookAttached = true;
			if(String.Compare(ab.FileName,fileName,true) != 0 || ab.FileTime != fileTime)
			{
				FPs.Clear();
                FPs.Capacity = numFPs;
				fileName = ab.FileName;
				fileTime = ab.FileTime;
				firstFPoffset = (int) ab.GetPosition();
				firstLineNr = ab.LineNr;
				return true;
			}
			return false;
		}

		public void ResetIndex()
		{
			// Forgets the attached file, so the next attach of a named file takes the reload
			// branch; a zero offset also keeps LoadPoints from reading.
			addressbookAttached = false;
			FPs.Clear();
			fileName = String.Empty;
			fileTime = DateTime.Now;
			firstFPoffset = 0;
		}

		public void LoadPointsWithProgress(StepChangedHandler progress)
		{
			// Runs once per attach: the offset is cleared as soon as the file opens, so a failed
			// load is not retried until a later attach sees a changed file. Points come from the
			// index file when it matches, otherwise from a scan that also writes the index, and
			// they are sorted afterwards.
			if (firstFPoffset <= 0)
				return;
			CAddressBook addressbook = null;
			try
			{
				addressbook = new CSimadynAddressBook(fileName,firstFPoffset,firstLineNr);
				firstFPoffset = 0;

				// A different timestamp means the book changed after attach, so the stored
				// position is not used. The index name replaces the book's last character with 6,
				// so "plant.adr" becomes "plant.ad6".
				if (addressbook.FileTime != fileTime)
					throw new ConfigException("ErrInvalidFile",fileName);
				
				// we hebben een indexbestand met dezelfde datum
				string indexFileName = addressbook.FileName.Substring(0,addressbook.FileName.Length-1)+"6";
				// indexbestand kan al aangemaakt zijn door A&C component
				if(! LoadSignalsFromIndexFile(indexFileName,progress))
				{
					// probeer te lezen
					CreateIndexFileForAddressbook(addressbook,indexFileName,progress);
				}
				FPs.Sort();
			}
			catch(Exception ex)
			{
				simadynConfiguration.Log(true, ex.Message);
			}
			finally
			{
				if(addressbook != null)
					addressbook.Close();
			}
		}
		#endregion

		#region public properties

        public void LoadPoints()
        {
            this.LoadPointsWithProgress(null);
        }


		public string FileName
		{
			get
			{
				return this.fileName;
			}
		}

		public DateTime FileTime
		{
			get
			{
				return this.fileTime;
			}
		}

		public bool IsLoaded
		{
			get
			{
				// True once the points have been read or none are pending, since the offset is
				// zero in both cases.
				return this.firstFPoffset <= 0;
			}
		}

		public static string GetCpuName(string path)
		{
            // Returns the text before the first backslash, so "A\B\C" gives "A"; GetFieldPointName
            // gives the second part, "B", or an empty string when there is none.
            string[] aa = path.Split(separators);

			string CpuCncName = aa[0];
			return CpuCncName;
		}

		public static string GetFieldPointName(string path)
		{
            string[] aa = path.Split(separators);

			string SubGroup= aa.Length>1?aa[1]:string.Empty;
			return SubGroup;
		}

		public ConfigBase SimadynConfiguration
		{
			get
			{
				return this.simadynConfiguration;
			}
		}
		#endregion



		#region private methods
		// zoekt of juiste versie index bestand in de lokale map staat
		// retourneert true wanneer symbol oplijsten voldoende succesvol was
		// also returns true if nothing was added.
		// Attention when only some FPs were added because arrived at end of file (but 6 file should match anyway so should not be a big problem...)
		private bool LoadSignalsFromIndexFile(string fileName, StepChangedHandler progress)
		{
            FileStream stream = null;
			try
			{
				// Opens the index with no sharing, so any other open of that file fails while this
				// runs. Deserialization goes through IndexFileBinder. Any error, an unexpected
				// type, or a timestamp other than the attached one gives false.
				stream = File.Open(fileName,FileMode.Open,FileAccess.ReadWrite,FileShare.None);
                
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Binder = new IndexFileBinder();
				SourceFileIndex index = (SourceFileIndex) formatter.Deserialize(stream);

				if(index.fileTime != fileTime)
					return false;
				
				for(int i=0;i<index.FilePoints.Count;i++)
				{
					 // dit kan nogal lang duren (meer dan 30 seconden...)
					if(progress != null)
                        progress(i,index.FilePoints.Count);

					SourceFileIndex.FilePointEntry entry = (SourceFileIndex.FilePointEntry) index.FilePoints[i];
					FPs.Add(entry.ToSdfp(this));
				}
				return true;
			}
			catch(Exception)
			{
				FPs.Clear();
			}
			finally
			{
				if(stream != null)
					stream.Close();
			}
			return false;
		}

		/// <summary>
		/// Scans from the first point line until FPs.Count reaches the header's point count. Each
		/// counted FP line records the name, block count, reader position and line number.
		/// fbsToSkip then counts down the FB sections that follow, and each FB line's fourth token
		/// gives the number of connector lines to skip. Example: a point with two blocks of three
		/// connectors each skips six lines before the next FP line counts.
		/// </summary>
		private void CreateIndexFileForAddressbook(CAddressBook addressbook, string indexFileName, StepChangedHandler progress)
		{
			int fbsToSkip;
            FileStream stream = null;
            SourceFileIndex.FilePointEntry entry = null;
            SourceFileIndex index = null;
            
			// The old index is removed first, and a failed scan deletes the partial file again, so
			// no index survives a failed rebuild.
			this.DeleteFile(indexFileName);
			try
			{
				simadynConfiguration.Log(false, String.Format("Creating index file for addressbook {0}",addressbook.FileName));
				index = new SourceFileIndex(fileTime);
				fbsToSkip = 0;
				while(FPs.Count < FPs.Capacity)
				{
					addressbook.NextNonEmptyLine();
					if(String.Compare(addressbook[0],"FB") == 0)
					{
						if(fbsToSkip > 0)
						{
							fbsToSkip--;
							int numConnectors = int.Parse(addressbook[3]);
							for(int i=0;i<numConnectors;i++)
								addressbook.NextNonEmptyLine();
						}
					}
					else if(String.Compare(addressbook[0],"FP") == 0)
					{
						if(fbsToSkip == 0)
						{
							fbsToSkip = int.Parse(addressbook[2]);
							int position = (int) addressbook.GetPosition();
							entry = new SourceFileIndex.FilePointEntry(addressbook[1],fbsToSkip,position,addressbook.LineNr);
							index.FilePoints.Add(entry);
							FPs.Add(entry.ToSdfp(this));
							if(progress != null)
								progress(FPs.Count,FPs.Capacity);
						}
					}
				}

				// The index is written only after the scan has reached the point count.
				stream = File.Create(indexFileName);
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Serialize(stream, index);
				stream.Close();
				simadynConfiguration.Log(false, "Index file created successfully");
			}
			catch(System.Exception fex)
			{
				simadynConfiguration.Log(true,Localizer.GetString("ErrCreateIndexFile",Name,fex.Message));
				if(stream != null)
					stream.Close();
				this.DeleteFile(indexFileName);
			}
        }

		private void DeleteFile(string path)
		{
			try
			{
				File.Delete(path);
			}
			catch(System.Exception)
			{
			}
		}

		/// <summary>
		/// Restricts deserialization to types found by name in the assembly of SourceFileIndex and
		/// to the listed core-library types. Anything else throws, and LoadSignalsFromIndexFile
		/// turns that into a rebuild.
		/// </summary>
		private sealed class IndexFileBinder : SerializationBinder
		{
			private static readonly Type[] allowedSystemTypes = new Type[]
			{
				typeof(ArrayList), typeof(object[]), typeof(string), typeof(string[]),
				typeof(int), typeof(int[]), typeof(long), typeof(bool), typeof(DateTime)
			};

			public override Type BindToType(string assemblyName, string typeName)
			{
				Assembly ownAssembly = typeof(SourceFileIndex).Assembly;
				if (assemblyName == ownAssembly.FullName)
				{
					Type type = ownAssembly.GetType(typeName, false);
					if (type != null)
						return type;
				}
				else if (assemblyName == typeof(object).Assembly.FullName)
				{
					foreach (Type type in allowedSystemTypes)
						if (type.FullName == typeName)
							return type;
				}
				throw new SerializationException("Unexpected type in index file: " + typeName);
			}
		}

		#endregion

	}

	
	public class FieldPoint:CSymbolObject
	{
		public ArrayList FBs;
		private int fpLineCount;
		private int fplineNr;

		public FieldPoint(CpuInfo parent, string name, int numFBs, int fpLineCount, int fplineNr):base(parent,name)
		{
			this.FBs = new ArrayList(numFBs);
			this.fpLineCount = fpLineCount;
			this.fplineNr = fplineNr;
		}

		public void LoadBlocksWithProgress(StepChangedHandler progress)
		{
			
			// Blocks load only while the list is empty. The book is reopened at the values stored
			// for this point and its timestamp is checked against the controller's. Reading stops
			// when FBs reaches its capacity, which was set from the block count. Lines other than
			// FB are skipped, and a count of zero reads nothing.
			if(this.FBs.Count > 0)
				return;
			CAddressBook addressbook = null;
			CpuInfo cpu = (CpuInfo) this.parent;
			try
			{
				addressbook = new CSimadynAddressBook(cpu.FileName,fpLineCount,fplineNr);
				DateTime fileTime = cpu.FileTime;
				if(addressbook.FileTime != fileTime)
					throw new ConfigException("ErrInvalidFile",addressbook.FileName);

				while(FBs.Count < FBs.Capacity)
				{
					addressbook.NextNonEmptyLine();
					if(String.Compare(addressbook[0],"FB") == 0)
					{
						this.FBs.Add(new FunctionBlock(this,addressbook));
						if(progress != null)
							progress(this.FBs.Count,this.FBs.Capacity);
					}
				}
			}
			catch(Exception ex)
			{
				((CpuInfo) parent).SimadynConfiguration.Log(true, ex.Message);
			}
			finally
			{
				if(addressbook != null)
					addressbook.Close();
			}
        }

        public void LoadBlocks()
        {
            this.LoadBlocksWithProgress(null);
        }

		public override string GetFullSymbolName()
		{
			// Returns the bare name without any parent prefix.
			return name;
		}

	}

	public class FunctionBlock:CSymbolObject
	{
		public ArrayList Connectors;

		public FunctionBlock(FieldPoint parent, CAddressBook addressbook):base(parent,addressbook[1])
		{
            // The name comes from the second token and the connector count from the fourth token
            // of the current FB line. The constructor then consumes exactly that many following
            // non-empty lines, one SDConnector each, and leaves the reader on the last connector
            // line.
            int numConnectors = int.Parse(addressbook[3]);
			Connectors = new ArrayList(numConnectors);
			while(Connectors.Count < numConnectors)
			{
				addressbook.NextNonEmptyLine();
				Connectors.Add(new SDConnector(this,addressbook));
			}
		}


		/// <summary>
		/// Mode 0 accepts any supported connector, mode 2 a supported digital one, and any other
		/// value a supported non-digital one; for example, mode 1 on a block with only digital
		/// connectors returns false.
		/// </summary>
		public bool MatchesConnectorMode(int mode)
		{
            bool anyMode = (mode == 0);
            bool digital = (mode == 2);

			SDConnector connector =  null;
			for(int i=0;i<Connectors.Count;i++)
			{
				connector = (SDConnector)Connectors[i];
                if (
                    connector.IsSupported && (
                        (anyMode) || (connector.IsDigital == digital)
                    )
                )
                    return true;
			}
			return false;
		}
      
	}
}
