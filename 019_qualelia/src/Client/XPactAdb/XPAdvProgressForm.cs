/*
 * Builds one address book file per resource, and one per configuration's reflective-memory
 * variables, on a thread-pool worker. Meanwhile a UI timer polls shared progress fields and draws
 * them into two progress bars. The worker writes those fields through StartPartial and StartPhase,
 * the generator gets this form as its progress reporter, and updateTimer_Tick copies the fields
 * under updateLock before rendering them on the UI thread. After the files, the worker writes
 * toc.ini, deletes .adr files that no configuration names, and can zip the directory. The finished
 * flag is set in the worker's finally block, and the next timer tick then closes the dialog with
 * OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Resources;
using System.IO;
using qualelia.IoConfiguration;
using ICSharpCode.SharpZipLib.Zip;

namespace qualelia.Client.XPactAdb
{
    public partial class XPAdvProgressForm : Form, IXPAdvProgressReporter
    {
        CXPAdvProject project;
        List<CXPAdvResource> resources;
        List<CXPAdvRfmVars> rfms;
        string destDir, destZip;
        /// <summary>
        /// Signalled together with finished when the worker exits, whether it completed, returned
        /// early or threw.
        /// </summary>
        ManualResetEvent finishedEvent;
        bool finished;
        bool bAbort;
        XPAdvAdbGen generator;
        /// <summary>
        /// Caller-owned array filled by the worker: resources first, in list order, followed by the
        /// reflective-memory entries in project-number order.
        /// </summary>
        bool[] success;
        /// <summary>
        /// Number of progress slots the total bar is divided into; reflective memory takes one
        /// extra slot for its loading phase.
        /// </summary>
        int totalParts;

        /// <summary>
        /// Guards currentIndex, partialName, partialStatus, partialProgress and the phase offsets,
        /// which the worker writes and the timer reads.
        /// </summary>
        object updateLock = new object();
        /// <summary>
        /// One-based number of the current part, raised by every StartPartial; zero means nothing
        /// has started yet.
        /// </summary>
        int currentIndex;
        string partialName, partialStatus;
        int partialProgress;

        /// <summary>
        /// Start and width of the current phase within the 0–100 range of the partial bar.
        /// </summary>
        int curPartialOffset, curPartialSize;

        public XPAdvProgressForm(CXPAdvProject project, List<CXPAdvResource> resources, List<CXPAdvRfmVars> rfms, string destDir, string destZip, bool[] success)
        {
            InitializeComponent();

            this.project = project;
            this.resources = resources;
            this.rfms = rfms;
            this.destDir = destDir;
            this.destZip = destZip;
            this.success = success;

            finishedEvent = new ManualResetEvent(false);
            // Example: 3 resources and 2 reflective-memory sets give 3 + 2 + 1 = 6 slots.
            totalParts = resources.Count;
            if (rfms.Count > 0)
                totalParts += rfms.Count + 1;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Starts polling before the worker is queued, so the first part's progress is picked
            // up.
            updateTimer.Enabled = true;
            ThreadPool.QueueUserWorkItem(new WaitCallback(CreateAddressbooks));
        }

        private void btAbort_Click(object sender, EventArgs e)
        {
            // The worker checks this flag only between parts; generator.Abort is meant to stop the
            // part in progress.
            bAbort = true;
            XPAdvAdbGen gen = generator;
            if (gen != null)
                gen.Abort();
        }

        void CreateAddressbooks(object t)
        {
            try
            {
                generator = new XPAdvAdbGen();

                foreach (CXPAdvResource res in resources)
                {
                    try
                    {
                        string name = res.GetFullSymbolName();
                        StartPartial(name);

                        // Stored on the resource so IsValidAdrFile keeps this file during cleanup
                        // and toc.ini can refer to it.
                        res.FileName = res.Parent.Name + "-" + res.Name + ".adr";
                        res.LastModifiedTime = DateTime.Now;
                        res.Blocks.Clear();
                        string dest = Path.Combine(destDir, res.FileName);

                        // ProjectNr 0 selects the first project path; any other value selects
                        // ProjectPath2.
                        string projPath = ((CXPAdvConfig)res.Parent).ProjectNr == 0 ? project.ProjectPath : project.ProjectPath2;
                        string rtNameFile = Path.Combine(projPath, res.Parent.Name + ".L2C\\" + res.Name + ".L2R\\public\\_code\\mbrt\\RTNameSF_PDA.csv");
                        if (!File.Exists(rtNameFile))
                        {
                            ShowMessageBox(string.Format(Properties.Resources.ResourceFileNotFound, rtNameFile, res.GetFullSymbolName()),
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                            // Leaves the whole run, so no later resource, toc.ini, cleanup or zip
                            // is processed; the finally block still sets finished.
                            return;
                        }

                        generator.CreateAddressbook(res, dest, rtNameFile, this);
                        // StartPartial has already advanced currentIndex, so the slot for resource
                        // k (1-based) is k - 1.
                        success[currentIndex - 1] = true;                        
                    }
                    catch (Exception ex)
                    {
                        // The message box is modal and reached through Invoke, so the worker waits
                        // here until the user dismisses it, then continues with the next resource.
                        ShowMessageBox(String.Format(Properties.Resources.ErrorAdbCreate, res.GetFullSymbolName(), ex.Message),
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    if (bAbort)
                    {
                        return;
                    }
                }
                if (rfms.Count > 0)
                {
                    try
                    {
                        // Takes the extra slot counted in the constructor, and its single 100-unit
                        // phase covers the loading of the project variables.
                        StartPartial("Reflective memory");
                        StartPhase(Properties.Resources.LoadingProjVars, 100);

                        // Handles both projects in turn and groups the sets by ProjectNr, so each
                        // project database is opened only once.
                        for (int projNr = 0; projNr < 2; ++projNr)
                        {
                            List<CXPAdvRfmVars> list = new List<CXPAdvRfmVars>(rfms.Count);
                            foreach (CXPAdvRfmVars r in rfms)
                            {
                                if (((CXPAdvConfig)r.Parent).ProjectNr == projNr)
                                    list.Add(r);
                            }
                            if (list.Count == 0)
                                continue;

                            string projPath = projNr == 0 ? project.ProjectPath : project.ProjectPath2;
                            string dbPath = Path.Combine(projPath, "db\\proj.mdb");

                            // One database connection and variable pool are shared by every set of
                            // this project and released after the last one.
                            using (CMBRTCom com = new CMBRTCom())
                            {
                                com.ConnectDb(dbPath);
                                CDBVariablesList dataPool = new CDBVariablesList(com);

                                foreach (CXPAdvRfmVars r in list)
                                {
                                    try
                                    {
                                        StartPartial(r.Parent.Name + ": Reflective memory");
                                        r.FileName = r.Parent.Name + "-RfmVars.adr";
                                        r.LastModifiedTime = DateTime.Now;
                                        r.Blocks.Clear();
                                        string dest = Path.Combine(destDir, r.FileName);

                                        generator.CreateRfmAddressbook(r, dest, com, dataPool, this);
                                        // Subtracts 2 because the loading slot also raised
                                        // currentIndex. Example: with 3 resources, the first set
                                        // has currentIndex 5 and writes success[3].
                                        success[currentIndex - 2] = true;
                                    }
                                    catch (Exception ex)
                                    {
                                        ShowMessageBox(String.Format(Properties.Resources.ErrorAdbCreateRfm, r.Parent.Name, ex.Message),
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                    if (bAbort)
                                        return;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowMessageBox(String.Format(Properties.Resources.ErrorAdbCreateRfm, "Reflective memory", ex.Message),
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }

                // create toc.ini
                project.SaveIniFile(Path.Combine(destDir, "toc.ini"));

                // cleanup destination directory
                CleanupDestinationDirectory();

                // make zip
                if (destZip != null)
                    CreateZipFile();
            }
            catch (Exception ex)
            {
                // Reports errors that escape the per-part handlers, such as failures while writing
                // toc.ini, cleaning up or zipping.
                ShowMessageBox(ex.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                generator = null;
                finished = true;
                finishedEvent.Set();
            }
        }

        void CleanupDestinationDirectory()
        {
            // Files whose delete fails are skipped silently.
            string[] files = Directory.GetFiles(destDir, "*.adr");
            for (int i = files.Length - 1; i >= 0; --i)
            {
                if (!IsValidAdrFile(files[i]))
                {
                    try
                    {
                        File.Delete(files[i]);
                    }
                    catch (Exception) { }
                }
            }
        }

        bool IsValidAdrFile(string file)
        {
            // Compares file names without regard to case against every configuration, so files of
            // resources that were not regenerated in this run are kept.
            string fileName = Path.GetFileName(file).ToLower();

            foreach (CXPAdvConfig config in project.Configurations)
            {
                foreach (CXPAdvResource res in config.Resources)
                {
                    if (res.FileName.ToLower() == fileName)
                        return true;
                }

                if (config.RfmVars != null && config.RfmVars.FileName.ToLower() == fileName)
                    return true;
            }
            return false;
        }

        void CreateZipFile()
        {
            Stream destStream = File.Create(destZip);
            try
            {
                ZipOutputStream zipStream = new ZipOutputStream(destStream);
                // Maximum Deflate compression; with Zip64 disabled, the entries use the classic ZIP
                // headers.
                zipStream.SetLevel(9);
                zipStream.UseZip64 = UseZip64.Off;

                // toc.ini
                AddFileToZip(zipStream, Path.Combine(destDir, "toc.ini"));

                // *.adr
                string[] files = Directory.GetFiles(destDir, "*.adr");
                for (int i = 0; i < files.Length; ++i)
                    AddFileToZip(zipStream, files[i]);

                // Finish writes the central directory; Close also closes the underlying file stream.
                zipStream.Finish();
                zipStream.Close();
            }
            finally
            {
                destStream.Close();
            }
        }

        void AddFileToZip(ZipOutputStream zip, string filePath)
        {
            FileStream f = File.OpenRead(filePath);
            byte[] data = new byte[f.Length];
            f.Read(data, 0, data.Length);
            f.Close();                                                    

            // Entries are stored flat under their bare file names, with no directory part.
            ZipEntry zipEntry = new ZipEntry(Path.GetFileName(filePath));
            zip.PutNextEntry(zipEntry);
            zip.Write(data, 0, data.Length);
        }

        delegate DialogResult ShowMessageBoxDelegate(string msg, MessageBoxButtons buttons, MessageBoxIcon icon);
        DialogResult ShowMessageBox(string msg, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (InvokeRequired)
            {
                // Calls back onto the UI thread and returns the result that the user picked there.
                return (DialogResult)Invoke(new ShowMessageBoxDelegate(ShowMessageBox), msg, buttons, icon);
            }

            return MessageBox.Show(this, msg, Text, buttons, icon);
        }

        void StartPartial(string partialName)
        {
            lock (updateLock)
            {
                // Moves to the next slot and resets the phase bookkeeping, so later phases start
                // again from zero.
                ++currentIndex;
                this.partialName = partialName;
                partialStatus = "";
                partialProgress = 0;
                curPartialOffset = 0;
                curPartialSize = 0;
            }
        }

        public void StartPhase(string phase, int phaseSize)
        {
            lock (updateLock)
            {
                partialStatus = phase;

                // Each new phase begins where the previous one ended. Example: a 30-unit phase
                // followed by a 70-unit phase begins the second at offset 30.
                curPartialOffset += curPartialSize;
                partialProgress = curPartialOffset;
                curPartialSize = phaseSize;
            }
        }

        public void UpdateProgress(int progress)
        {
            lock (updateLock)
            {
                // Maps a 0–100 value onto the current phase. Example: offset 30, size 70 and
                // progress 50 give 30 + 35 = 65.
                partialProgress = (int)(curPartialOffset + progress * curPartialSize / 100.0);
            }
        }

        void updateTimer_Tick(object sender, EventArgs e)
        {
            // Turned off while the tick runs and turned on again only if work remains, so ticks
            // cannot pile up.
            updateTimer.Enabled = false;

            string name, status;
            int progress, index;
            lock (updateLock)
            {
                name = partialName;
                status = partialStatus;
                progress = partialProgress;
                index = currentIndex;
            }

            if (index > 0)
            {
                if (lbPartialName.Text != name)
                    lbPartialName.Text = name;
                if (lbPartialStatus.Text != status)
                    lbPartialStatus.Text = status;
                pbPartial.Value = progress;
                double step = 100.0 / totalParts;
                // Adds the completed slots to the current slot's fraction. Example: 4 slots, index
                // 2 and progress 50 give 25 + 12.5 = 37.5, shown as 37.
                double percentage = Math.Min(100, step * (index - 1) + step * progress / 100.0);
                pbTotal.Value = (int)percentage;                
            }

            if (finished)
            {
                // Setting DialogResult closes the modal dialog.
                DialogResult = DialogResult.OK;
            }
            else
                updateTimer.Enabled = true;
        }
    }
}
