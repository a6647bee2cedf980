/*
 * Holds the archiver settings for one QDR level and its list of measuring locations, and writes
 * and reads them as XML. The constructor sets defaults. LoadFromXml builds a fresh instance and
 * overwrites each setting from the matching element, passing the current default to the helper for
 * most settings. It picks MLConfiguration, MLOffsetConfiguration or MLPreWelderConfiguration for
 * each location by element name. SaveToXml writes the element names LoadFromXml looks up, and
 * IsSame compares two levels setting by setting, including each location in list order. Several
 * setters clamp their input, so a loaded value can differ from the stored text.
 */
using System;
using System.Xml;
using System.Collections;
using System.IO;
using qualelia.Utility;

namespace qualelia.Server.Archiver
{
	[Serializable()]
	public class QdrLevelConfiguration
	{		
        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        public bool Locked
        {
            get { return locked; }
            set { locked = value; }
        }
        
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public SignalId Shear1Signal
        {
            get { return shear1Signal; }
            set { shear1Signal = value; }
        }

        public bool Shear2Active
        {
            get { return shear2Active; }
            set { shear2Active = value; }
        }
        
        public SignalId Shear2Signal
        {
            get { return shear2Signal; }
            set { shear2Signal = value; }
        }
        
        public int Shear2ML
        {
            get { return shear2ML; }
            set { shear2ML = value; }
        }

        /// <summary>
        /// There is only a getter, so callers change the list in place; SaveToXml and IsSame cast
        /// each item to MLConfiguration, so any other item type makes those casts throw.
        /// </summary>
        public ArrayList MLs
        {
            get { return mls; }
        }

        public ArchiverFileConfiguration FileConfig
        {
            get { return fileConfig; }
            set { fileConfig = value; }
        }

        public bool EntryProductFilesActive
        {
            get { return entryProductFilesActive; }
            set { entryProductFilesActive = value; }
        }

        public ArchiverFileConfiguration EntryProductFileConfig
        {
            get { return entryProductFileConfig; }
            set { entryProductFileConfig = value; }
        }

        public string ECBaseDirectory
        {
            get { return ecBaseDirectory; }
            set { ecBaseDirectory = value; }
        }
        
        public int ECDaysToKeep
        {
            get { return ecDaysToKeep; }
            set { ecDaysToKeep = value; }
        }
        
        public int ECQuota
        {
            get { return ecQuota; }
            set { ecQuota = value; }
        }

        public bool TempDisabled
        {
            get { return tempDisabled; }
            set { tempDisabled = value; }
        }
        
        /// <summary>
        /// Null or empty input falls back to "m", the constructor default, so the unit is never
        /// empty; setting "" stores "m".
        /// </summary>
        public string UnitOfLength
        {
            get { return unitOfLength; }
            set
            {
                if (value == null || value.Length == 0)
                    unitOfLength = "m";
                else
                    unitOfLength = value;
            }
        }

        public bool CutWhenIdle
        {
            get { return cutWhenIdle; }
            set { cutWhenIdle = value; }
        }

        public TimeSpan CutIdleTime
        {
            get { return cutIdleTime; }
            set { cutIdleTime = value; }
        }
        
        public float ProductFileMinLength
        {
            get { return productFileMinLength; }
            set { productFileMinLength = value; }
        }

        /// <summary>
        /// Clamped to at least 1: setting 0.5 stores 1. The constructor default is 5.
        /// </summary>
        public float MinEcLength
        {
            get { return minEcLength; }
            set { minEcLength = Math.Max(1, value); }
        }

        /// <summary>
        /// Same floor of 1 as MinEcLength; the default is 10.
        /// </summary>
        public float MaxLengthDiff
        {
            get { return maxLengthDiff; }
            set { maxLengthDiff = Math.Max(1, value); }
        }

        /// <summary>
        /// Floor of 0.1: setting 0.05 stores 0.1. Neither jitter setter compares the warning level
        /// with the error level.
        /// </summary>
        public float JitterWarningLevel
        {
            get { return jitterWarningLevel; }
            set { jitterWarningLevel = Math.Max(0.1f, value); }
        }

        /// <summary>
        /// Floor of 1: setting 0.5 stores 1. The default is 10.
        /// </summary>
        public float JitterErrorLevel
        {
            get { return jitterErrorLevel; }
            set { jitterErrorLevel = Math.Max(1f, value); }
        }

        public bool CutOnlyWhenSynchronized
        {
            get { return cutOnlyWhenSynchronized; }
            set { cutOnlyWhenSynchronized = value; }
        }

        public bool DebugMode
        {
            get { return debugMode; }
            set { debugMode = value; }
        }

        /// <summary>
        /// Clamped to the range 2 to 1000: 0 stores 2, 5000 stores 1000, and the default 15 is kept
        /// as is.
        /// </summary>
        public int MaxNrLogFiles
        {
            get { return maxNrLogFiles; }
            set { maxNrLogFiles = Math.Max(2, Math.Min(1000, value)); }
        }

        /// <summary>
        /// The enabled state lives in the sign of lineStopTime, with no separate field: positive
        /// ticks mean enabled. The setter negates the time only when its sign disagrees with the
        /// request, so the magnitude is kept. For example, the default of -30 minutes reads as
        /// disabled; setting true makes it +30 minutes, and setting false again restores -30. A
        /// zero time always reads as disabled and neither branch changes it.
        /// </summary>
        public bool IsLineStopEnabled
        {
            get { return lineStopTime.Ticks > 0; }
            set
            {
                // && binds tighter than ||, so this reads as (enable requested and negative) or
                // (disable requested and positive).
                if (value && lineStopTime.Ticks < 0 || ! value && lineStopTime.Ticks > 0)
                    lineStopTime = lineStopTime.Negate();
            }
        }

        /// <summary>
        /// Assigning a time here also sets IsLineStopEnabled through its sign, so a negative value
        /// leaves line stop disabled.
        /// </summary>
        public TimeSpan LineStopTime
        {
            get { return lineStopTime; }
            set { lineStopTime = value; }
        }        

        private bool active;
        private bool locked;        
        
        /// <summary>
        /// SaveToXml does not write this flag and IsSame does not compare it.
        /// </summary>
        private bool tempDisabled; //only for runtime
        
        private string name;

        private float minEcLength;
        private ArrayList mls;
        private string ecBaseDirectory;
        private int ecDaysToKeep;
        private int ecQuota;      

        private SignalId shear1Signal;

        private bool shear2Active;        
        private SignalId shear2Signal;
        private int shear2ML;

        private ArchiverFileConfiguration fileConfig;

        private bool entryProductFilesActive;
        private ArchiverFileConfiguration entryProductFileConfig;

        private string unitOfLength;

        private bool cutWhenIdle;
        private TimeSpan cutIdleTime;
        private bool cutOnlyWhenSynchronized;
        private float productFileMinLength;

        private TimeSpan lineStopTime;

        private float maxLengthDiff;

        private float jitterWarningLevel;

        private float jitterErrorLevel;

        private bool debugMode;
        private int maxNrLogFiles;
        public QdrLevelConfiguration()
        : base()
        {
            name = "QDR";
            active = true;
            locked = false;
            tempDisabled = false;
            
            unitOfLength = "m";

            minEcLength = 5f;            
            
            shear1Signal = MLConfiguration.Unassigned;
            
            shear2Signal = MLConfiguration.Unassigned;
            shear2ML = -1;                     
            shear2Active = false;

            // The flags set on fileConfig below override what its constructor chose.
            fileConfig = new ArchiverFileConfiguration(0);
            fileConfig.TechnoFileNameAtStart = false;
            fileConfig.ReuseTechnoFileName = true;
            fileConfig.InfoFieldsAtStart = false;
            fileConfig.ReuseInfoFields = true;
            fileConfig.FileNaming = FileNamingEnum.Techno;

            entryProductFilesActive = false;
            entryProductFileConfig = new ArchiverFileConfiguration(0);
            // Entry product files default to an Entry subfolder of the default base directory, so
            // a base of X becomes X\Entry, and backups go to that same folder.
            entryProductFileConfig.BaseDirectory += "\\Entry";
            entryProductFileConfig.BackupDirectory = entryProductFileConfig.BaseDirectory;
            entryProductFileConfig.TechnoFileNameAtStart = false;
            entryProductFileConfig.ReuseTechnoFileName = true;
            entryProductFileConfig.InfoFieldsAtStart = false;
            entryProductFileConfig.ReuseInfoFields = true;

            // Derived once, at construction, from fileConfig's base directory; it is a separate
            // string, so later changes to FileConfig.BaseDirectory do not move it. LoadFromXml
            // reads it from its own element.
            ecBaseDirectory = Path.Combine(fileConfig.BaseDirectory, "EntryCoils");
            ecDaysToKeep = 3;
            ecQuota = 5000;

            cutWhenIdle = true;
            cutIdleTime = TimeSpan.FromHours(6);
            cutOnlyWhenSynchronized = true;
            productFileMinLength = -2;

            // Negative, so a new level starts with line stop disabled but keeps 30 minutes ready
            // for when it is enabled.
            lineStopTime = TimeSpan.FromMinutes(-30);

            // Two locations by default, named ML0 and ML1 by MLConfiguration from their index;
            // LoadFromXml clears them before reading the saved list.
            mls = new ArrayList();

            mls.Add(new MLConfiguration(0));
            mls.Add(new MLConfiguration(1));

            maxLengthDiff = 10;

            jitterWarningLevel = 0.5f;
            jitterErrorLevel = 10f;
            debugMode = false;
            maxNrLogFiles = 15; //old hcp behaviour;
        }        

        #region loading and saving

        /// <summary>
        /// Writes one QdrLevelConfiguration element with the name as an attribute and booleans as
        /// "1" or "0"; LoadFromXml looks up these same element names.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("QdrLevelConfiguration");
            xmlOut.WriteAttributeString("Name", name);
            xmlOut.WriteElementString("Active", active ? "1" : "0");
            xmlOut.WriteElementString("Locked", locked ? "1" : "0");
                        
            xmlOut.WriteStartElement("MeasuringLocations");
            // The Count attribute is written, but LoadFromXml iterates the child nodes and does
            // not read it.
            xmlOut.WriteAttributeString("Count", mls.Count.ToString());
            foreach (MLConfiguration ml in mls)
                ml.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();            
                                    
            xmlOut.WriteElementString("ECBaseDirectory", ecBaseDirectory);
            xmlOut.WriteElementString("ECDaysToKeep", ecDaysToKeep.ToString());
            xmlOut.WriteElementString("ECQuota", ecQuota.ToString());

            xmlOut.WriteElementString("Shear1Signal", shear1Signal.ToString());
            xmlOut.WriteElementString("Shear2Active", shear2Active ? "1" : "0");
            xmlOut.WriteElementString("Shear2Signal", shear2Signal.ToString());
            xmlOut.WriteElementString("Shear2ML", shear2ML.ToString());

            fileConfig.SaveToXml(xmlOut, "FileConfiguration");

            xmlOut.WriteElementString("UnitOfLength", UnitOfLength);

            xmlOut.WriteElementString("CutWhenIdle", cutWhenIdle ? "1" : "0");
            // Stored in hours, formatted with XmlHelper.numberFormat; LoadFromXml converts it back
            // with TimeSpan.FromHours.
            xmlOut.WriteElementString("CutIdleTime", cutIdleTime.TotalHours.ToString(XmlHelper.numberFormat));
            xmlOut.WriteElementString("CutOnlyWhenSynchronized", cutOnlyWhenSynchronized ? "1" : "0");
            xmlOut.WriteElementString("ProductFileMinLength", productFileMinLength.ToString(XmlHelper.numberFormat));
            xmlOut.WriteElementString("MinEcLength", minEcLength.ToString(XmlHelper.numberFormat));
            xmlOut.WriteElementString("MaxLengthDiff", MaxLengthDiff.ToString(XmlHelper.numberFormat));

            xmlOut.WriteElementString("JitterWarningLevel", jitterWarningLevel.ToString(XmlHelper.numberFormat));
            xmlOut.WriteElementString("JitterErrorLevel", jitterErrorLevel.ToString(XmlHelper.numberFormat));
            xmlOut.WriteElementString("DebugMode", debugMode ? "1" : "0");
            xmlOut.WriteElementString("MaxNrLogFiles", maxNrLogFiles.ToString());

            // The entry product settings and LineStopTime are always written, but LoadFromXml
            // reads them only when version is above 12.
            xmlOut.WriteElementString("EntryProductFilesActive", entryProductFilesActive ? "1" : "0");
            entryProductFileConfig.SaveToXml(xmlOut, "EntryProductFileConfiguration");

            // Written as the raw signed tick count, so the sign that holds the enabled state is
            // kept.
            xmlOut.WriteElementString("LineStopTime", LineStopTime.Ticks.ToString());

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Receives the parent node and steps into its QdrLevelConfiguration child. If that child
        /// or its Name attribute is missing, the indexer returns null and the next access throws
        /// NullReferenceException. Values go through the property setters, so clamps and the unit
        /// fallback apply to loaded data too.
        /// </summary>
        public static QdrLevelConfiguration LoadFromXml(ArchiverConfiguration archConfig, XmlNode qdrNode, int version)
        {
            qdrNode = qdrNode["QdrLevelConfiguration"];
            QdrLevelConfiguration newAr = new QdrLevelConfiguration();                                    
            newAr.Name = qdrNode.Attributes["Name"].Value;
            newAr.Active = XmlHelper.LoadElementBool(qdrNode, "Active", newAr.Active);
            newAr.Locked = XmlHelper.LoadElementBool(qdrNode, "Locked", newAr.Locked);
                         
            // Drops the two default locations so the list holds only saved ones; an empty
            // MeasuringLocations element leaves the level with none.
            newAr.MLs.Clear();

            XmlNode mlsNode = qdrNode["MeasuringLocations"];            
            // A child's position becomes its location index, so the third child gets index 2 and
            // starts named ML2. Its element name picks the class, and any other name yields a
            // plain MLConfiguration.
            for (int i = 0; i < mlsNode.ChildNodes.Count; i++)
            {
                MLConfiguration ml;
                if (mlsNode.ChildNodes[i].Name == "MLOffsetConfiguration")
                    ml = new MLOffsetConfiguration(i);
                else if (mlsNode.ChildNodes[i].Name == "MLPreWelderConfiguration")
                    ml = new MLPreWelderConfiguration(i);
                else
                    ml = new MLConfiguration(i);
                // Each location receives its own element and steps further in by itself: the
                // subclasses into a nested MLConfiguration element, MLConfiguration into
                // ArchiverLevelConfiguration.
                ml.LoadFromXml(archConfig, mlsNode.ChildNodes[i], version);
                newAr.MLs.Add(ml);
            }
            
            newAr.ECBaseDirectory = XmlHelper.LoadElementString(qdrNode, "ECBaseDirectory", newAr.ECBaseDirectory);            
            newAr.ECDaysToKeep = XmlHelper.LoadElementInt(qdrNode, "ECDaysToKeep", newAr.ECDaysToKeep);            
            newAr.ECQuota = XmlHelper.LoadElementInt(qdrNode, "ECQuota", newAr.ECQuota);

            // Unlike most settings, the shear signals get no default, so the result rests on
            // SignalId.Parse of whatever the helper returns.
            newAr.Shear1Signal = SignalId.Parse(XmlHelper.LoadElementString(qdrNode, "Shear1Signal"));
            newAr.Shear2Active = XmlHelper.LoadElementBool(qdrNode, "Shear2Active", newAr.Shear2Active);
            newAr.Shear2Signal = SignalId.Parse(XmlHelper.LoadElementString(qdrNode, "Shear2Signal"));
            newAr.Shear2ML = XmlHelper.LoadElementInt(qdrNode, "Shear2ML", newAr.Shear2ML);            

            newAr.FileConfig.LoadFromXml(qdrNode["FileConfiguration"], version);
            // ReuseTechnoFileName is forced back to true after loading, whatever the stored
            // configuration held.
            newAr.fileConfig.ReuseTechnoFileName = true;

            newAr.UnitOfLength = XmlHelper.LoadElementString(qdrNode, "UnitOfLength", newAr.UnitOfLength);

            newAr.CutWhenIdle = XmlHelper.LoadElementBool(qdrNode, "CutWhenIdle", newAr.CutWhenIdle);
            newAr.CutIdleTime = TimeSpan.FromHours(XmlHelper.LoadElementDouble(qdrNode, "CutIdleTime", newAr.CutIdleTime.TotalHours));
            newAr.CutOnlyWhenSynchronized = XmlHelper.LoadElementBool(qdrNode, "CutOnlyWhenSynchronized", newAr.CutOnlyWhenSynchronized);            
            newAr.ProductFileMinLength = (float)XmlHelper.LoadElementDouble(qdrNode, "ProductFileMinLength", newAr.ProductFileMinLength);
            // Goes through the clamping setter, so a stored 0.2 loads as 1.
            newAr.MinEcLength = (float)XmlHelper.LoadElementDouble(qdrNode, "MinEcLength", newAr.MinEcLength);
            newAr.MaxLengthDiff = (float)XmlHelper.LoadElementDouble(qdrNode, "MaxLengthDiff", newAr.MaxLengthDiff);

            newAr.JitterWarningLevel = (float)XmlHelper.LoadElementDouble(qdrNode, "JitterWarningLevel", newAr.JitterWarningLevel);
            newAr.JitterErrorLevel = (float)XmlHelper.LoadElementDouble(qdrNode, "JitterErrorLevel", newAr.JitterErrorLevel);
            newAr.DebugMode = XmlHelper.LoadElementBool(qdrNode, "DebugMode", newAr.DebugMode);
            newAr.MaxNrLogFiles = XmlHelper.LoadElementInt(qdrNode, "MaxNrLogFiles", newAr.MaxNrLogFiles);

            // For version 12 or below, the constructor defaults stay: entry product files off and
            // line stop disabled at 30 minutes.
            if (version > 12)
            {
                newAr.EntryProductFilesActive = XmlHelper.LoadElementBool(qdrNode, "EntryProductFilesActive", newAr.EntryProductFilesActive);
                newAr.EntryProductFileConfig.LoadFromXml(qdrNode["EntryProductFileConfiguration"], version);

                newAr.LineStopTime = XmlHelper.LoadElementTimeSpan(qdrNode, "LineStopTime", newAr.LineStopTime);
            }
            return newAr;
        }
        #endregion


        /// <summary>
        /// Returns false for null and at the first differing setting. Float settings are compared
        /// with exact equality, so values differing only in a low digit count as different.
        /// </summary>
        public bool IsSame(QdrLevelConfiguration level)
        {
            if (level == null)
                return false;
            if (Name != level.Name)
                return false;
            if (Active != level.Active)
                return false;
            if (Locked != level.Locked)
                return false;
            
            if (UnitOfLength != level.UnitOfLength)
                return false;
                        
            if (MinEcLength != level.MinEcLength)
                return false;                      
        
            if (ECBaseDirectory != level.ECBaseDirectory)
                return false;
            if (ECDaysToKeep != level.ECDaysToKeep)
                return false;
            if (ECQuota != level.ECQuota)
                return false;

            if (Shear1Signal != level.Shear1Signal)
                return false;            
            if (Shear2Active != level.Shear2Active)
                return false;
            if (Shear2Signal != level.Shear2Signal)
                return false;
            if (Shear2ML != level.Shear2ML)
                return false;
          
            if (CutWhenIdle != level.CutWhenIdle)
                return false;
            if (CutIdleTime != level.CutIdleTime)
                return false;
            if (CutOnlyWhenSynchronized != level.CutOnlyWhenSynchronized)
                return false;          

            if (ProductFileMinLength != level.ProductFileMinLength)
                return false;

            if (MaxLengthDiff != level.MaxLengthDiff)
                return false;

            if (JitterWarningLevel != level.JitterWarningLevel)
                return false;
            if (JitterErrorLevel != level.JitterErrorLevel)
                return false;
            if (DebugMode != level.DebugMode)
                return false;
            if (MaxNrLogFiles != level.MaxNrLogFiles)
                return false;

            if (!FileConfig.IsSame(level.FileConfig))
                return false;
            if (EntryProductFilesActive != level.EntryProductFilesActive)
                return false;
            // The entry product configuration is compared only while entry product files are
            // active, so two levels with entry files off count as equal even when those
            // configurations differ.
            if (EntryProductFilesActive
                && !EntryProductFileConfig.IsSame(level.EntryProductFileConfig))
                return false;

            if (LineStopTime != level.LineStopTime)
                return false;

            // Locations are compared pairwise in list order, so the same locations in a different
            // order make the levels differ.
            if (mls.Count != level.MLs.Count)
                return false;
            for (int i = 0; i < mls.Count; i++)
            {
                MLConfiguration thisML = (MLConfiguration)mls[i];
                MLConfiguration otherML = (MLConfiguration)level.MLs[i];
                if (!thisML.IsSame(otherML))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the level name, "QDR" for a new instance.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }

    /// <summary>
    /// Settings of one measuring location: the SignalIds it reads and an enable signal, layered on
    /// ArchiverLevelConfiguration, which supplies the name, the temporary flag and further
    /// settings.
    /// </summary>
    [Serializable()]
    public class MLConfiguration : ArchiverLevelConfiguration
    {
        /// <summary>
        /// These static SignalIds serve as fixed markers compared by value: Enable defaults to
        /// AlwaysEnable, and the other signals to Unassigned.
        /// </summary>
        public static readonly SignalId AlwaysEnable 
            = new SignalId(UInt32.MaxValue);
        
        public static readonly SignalId NeverEnable 
            = new SignalId(4503599627370494UL);

        public static readonly SignalId Unassigned
            = new SignalId(65534, 259543, false);

        public SignalId L_In
        {
            get { return l_in; }
            set { l_in = value; }
        }

        public SignalId L_Out
        {
            get { return l_out; }
            set { l_out = value; }
        }

        public SignalId CoilId
        {
            get { return coilId; }
            set { coilId = value; }
        }

        public SignalId Enable
        {
            get { return enable; }
            set { enable = value; }
        }

        /// <summary>
        /// Negative values are clamped to 0.
        /// </summary>
        public int EstimatedElongation
        {
            get { return estimatedElongation; }
            set { estimatedElongation = Math.Max(0, value); }
        }

        protected SignalId l_in;
        protected SignalId l_out;
        protected SignalId coilId;
        protected SignalId enable;
        protected int estimatedElongation;

        public MLConfiguration(int index) : base(index)
        {
            name = "ML" + index.ToString();
            l_in = Unassigned;
            l_out = Unassigned;
            coilId = Unassigned;
            enable = AlwaysEnable;
            estimatedElongation = 0;
        }

        /// <summary>
        /// While Enable is AlwaysEnable the location is never disabled. Otherwise it is disabled if
        /// TempDisabled is set or Enable is NeverEnable, so Enable set to NeverEnable with the flag
        /// clear still gives true, and any other signal leaves the result to TempDisabled alone.
        /// </summary>
        public virtual bool IsDisabled
        {
            get 
            {
                return enable != AlwaysEnable && (TempDisabled || enable == NeverEnable);
            }
        }

        /// <summary>
        /// The stored flag is masked: while Enable is AlwaysEnable the getter reads false even
        /// after setting true, and the stored true shows again once Enable changes.
        /// </summary>
        public override bool TempDisabled
        {
            get
            {
                return tempDisabled && enable != AlwaysEnable;
            }
            set
            {
                tempDisabled = value;
            }         
        }

        /// <summary>
        /// The base output is written last, inside this element; LoadFromXml reads it back from a
        /// child named ArchiverLevelConfiguration.
        /// </summary>
        public override void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("MLConfiguration");
            xmlOut.WriteElementString("L_In", l_in.ToString());
            xmlOut.WriteElementString("L_Out", l_out.ToString());
            xmlOut.WriteElementString("CoilId", coilId.ToString());
            xmlOut.WriteElementString("Enable", enable.ToString());
            xmlOut.WriteElementString("EstimatedElongation", estimatedElongation.ToString());
            base.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Receives the MLConfiguration element itself. The signals are parsed without defaults,
        /// and only EstimatedElongation falls back to its current value.
        /// </summary>
        public override void LoadFromXml(ArchiverConfiguration archConfig, XmlNode mlNode, int version)
        {
            L_In = SignalId.Parse(XmlHelper.LoadElementString(mlNode, "L_In"));
            L_Out = SignalId.Parse(XmlHelper.LoadElementString(mlNode, "L_Out"));
            CoilId = SignalId.Parse(XmlHelper.LoadElementString(mlNode, "CoilId"));
            Enable = SignalId.Parse(XmlHelper.LoadElementString(mlNode, "Enable"));
            EstimatedElongation = XmlHelper.LoadElementInt(mlNode, "EstimatedElongation", EstimatedElongation);
            base.LoadFromXml(archConfig, mlNode["ArchiverLevelConfiguration"], version);
        }

        /// <summary>
        /// Returns false unless the other object is an MLConfiguration or a subclass, compares this
        /// class's fields, then leaves the inherited fields to the base comparison.
        /// </summary>
        public override bool IsSame(ArchiverLevelConfiguration level)
        {
            MLConfiguration otherML = level as MLConfiguration;
            if (otherML == null)
                return false;
            if (L_In != otherML.L_In)
                return false;
            if (L_Out != otherML.L_Out)
                return false;
            if (CoilId != otherML.CoilId)
                return false;
            if (Enable != otherML.Enable)
                return false;
            if (EstimatedElongation != otherML.EstimatedElongation)
                return false;
            return base.IsSame(level);
        }
    }    

    /// <summary>
    /// Adds an Offset with a floor of 1 and nests the inherited MLConfiguration data one level
    /// deeper in the XML.
    /// </summary>
    [Serializable()]
    public class MLOffsetConfiguration : MLConfiguration
    {
        protected float offset;

        public MLOffsetConfiguration(int index)
            : base(index)
        {
            offset = 1;
        }
        
        public float Offset
        {
            get { return offset; }
            set { offset = Math.Max(1, value); }
        }

        /// <summary>
        /// Depends only on TempDisabled, so an Enable of NeverEnable does not disable this kind of
        /// location; with AlwaysEnable, TempDisabled reads false and the location stays enabled.
        /// </summary>
        public override bool IsDisabled
        {
            get
            {
                return TempDisabled;
            }
        }

        /// <summary>
        /// Produces MLOffsetConfiguration holding Offset followed by the MLConfiguration element;
        /// LoadFromXml mirrors this by handing mlNode["MLConfiguration"] to the base.
        /// </summary>
        public override void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("MLOffsetConfiguration");
            xmlOut.WriteElementString("Offset", offset.ToString(XmlHelper.numberFormat));
            base.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
        }

        public override void LoadFromXml(ArchiverConfiguration archConfig, XmlNode mlNode, int version)
        {
            // No fallback is passed for Offset; the helper's result goes through the setter, so
            // anything below 1 becomes 1.
            Offset = (float)XmlHelper.LoadElementDouble(mlNode, "Offset");
            base.LoadFromXml(archConfig, mlNode["MLConfiguration"], version);
        }
        /// <summary>
        /// The other object must be an MLOffsetConfiguration too, not just an MLConfiguration.
        /// </summary>
        public override bool IsSame(ArchiverLevelConfiguration level)
        {
            MLOffsetConfiguration other = level as MLOffsetConfiguration;
            if (other == null)
                return false;
            if (Offset != other.Offset)
                return false;
            return base.IsSame(level);
        }        
    }

    /// <summary>
    /// Adds an Offset with the same floor of 1 plus the ML_Active and ML_Speed signals, both
    /// Unassigned by default; unlike MLOffsetConfiguration it keeps the inherited IsDisabled rule.
    /// </summary>
    [Serializable()]
    public class MLPreWelderConfiguration : MLConfiguration
    {
        protected float offset;
        protected SignalId ml_active;
        protected SignalId ml_speed;

        public MLPreWelderConfiguration(int index)
            : base(index)
        {
            offset = 1;
            ml_active = MLConfiguration.Unassigned;
            ml_speed = MLConfiguration.Unassigned;
        }

        public float Offset
        {
            get { return offset; }
            set { offset = Math.Max(1, value); }
        }

        public SignalId ML_Active
        {
            get { return ml_active; }
            set { ml_active = value; }
        }

        public SignalId ML_Speed
        {
            get { return ml_speed; }
            set { ml_speed = value; }
        }

        /// <summary>
        /// Offset and the two signals come first, then the nested MLConfiguration element that
        /// LoadFromXml passes to the base.
        /// </summary>
        public override void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("MLPreWelderConfiguration");
            xmlOut.WriteElementString("Offset", offset.ToString(XmlHelper.numberFormat));
            xmlOut.WriteElementString("ML_Active", ML_Active.ToString());
            xmlOut.WriteElementString("ML_Speed", ML_Speed.ToString());
            base.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
        }

        public override void LoadFromXml(ArchiverConfiguration archConfig, XmlNode mlNode, int version)
        {
            Offset = (float)XmlHelper.LoadElementDouble(mlNode, "Offset");
            ML_Active = SignalId.Parse(XmlHelper.LoadElementString(mlNode, "ML_Active"));
            ML_Speed = SignalId.Parse(XmlHelper.LoadElementString(mlNode, "ML_Speed"));
            base.LoadFromXml(archConfig, mlNode["MLConfiguration"], version);
        }
        /// <summary>
        /// Returns false unless the other object is also an MLPreWelderConfiguration, then checks
        /// Offset and both signals before the inherited fields.
        /// </summary>
        public override bool IsSame(ArchiverLevelConfiguration level)
        {
            MLPreWelderConfiguration other = level as MLPreWelderConfiguration;
            if (other == null)
                return false;
            if (Offset != other.Offset)
                return false;
            if (ML_Active != other.ML_Active)
                return false;
            if (ML_Speed != other.ML_Speed)
                return false;

            return base.IsSame(level);
        }       
    }
}
