/*
 * Holds the serializable data objects a PDA server hands to its clients: version details, users
 * with their server and client rights, and file listing entries. Rights are bit flags, and
 * qualeliaPdaUser.HasRight checks that every bit of the requested right is set. The static masks
 * collect the individually named rights. PdaServerVersionInfo routes both directions of its custom
 * serialization through SerializationHelper.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Remoting.Messaging;

using System.Xml.Serialization;

using qualelia.IoConfiguration;
using qualelia.Server.Archiver;
using qualelia.Utility;
using qualelia.Driver;

namespace qualelia
{
 #region parameters of PdaServer
  /// <summary>
  /// Implementing ISerializable means serialization goes through GetObjectData and the protected
  /// constructor. Both pass this type explicitly to SerializationHelper.
  /// </summary>
  [Serializable]
  public class PdaServerVersionInfo : ISerializable
  {
    public string MainVersion;
    public string DongleVersion;
    public string DriverVersion;
    [Serializable]
    public struct LoadedDll
    {
      public string Name;
      public string Version;
    }
    public LoadedDll[] Dlls;

    public PdaServerVersionInfo()
    {
      // Starting with an empty array instead of null lets callers iterate Dlls without a null
      // check.
      Dlls = new LoadedDll[0];
    }

    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      SerializationHelper.Serialize(this, typeof(PdaServerVersionInfo), info);
    }

    protected PdaServerVersionInfo(SerializationInfo info, StreamingContext context)
    {
      SerializationHelper.Deserialize(this, typeof(PdaServerVersionInfo), info);
    }

  }

	[Serializable]
	public class qualeliaPdaUser
  {
    /// <summary>
    /// A single shared instance holding the Admin value of both flag sets. The property returns
    /// this same object, so any change to its fields is seen by every caller of Admin.
    /// </summary>
    private static qualeliaPdaUser admin = new qualeliaPdaUser("admin", PdaServerRightsFlag.Admin, PdaClientRightsFlag.Admin);
    public static qualeliaPdaUser Admin
    { get { return admin; } }

    /// <summary>
    /// Both rights fields stay 0, so HasRight returns false for any nonzero right until they are
    /// set.
    /// </summary>
    public qualeliaPdaUser(string userName)
    {
      UserName = userName;
    }

    public qualeliaPdaUser(string userName, PdaServerRightsFlag serverRights, PdaClientRightsFlag clientRights)
    {
      UserName = userName;
      ServerRigths = serverRights;
      ClientRights = clientRights;
    }

    public string UserName;
    public PdaServerRightsFlag ServerRigths;
    public PdaClientRightsFlag ClientRights;

    public bool HasRight(PdaServerRightsFlag right)
    {
      // Returns true only when all bits of right are present. For example, asking for
      // StopAcquisition|SetNewIoConfig (0x6) with rights 0x4 gives 0x4, which is not 0x6, so the
      // result is false. Asking for 0 always returns true.
      return ((right & ServerRigths) == right);
    }

    public bool HasRight(PdaClientRightsFlag right)
    {
      return ((right & ClientRights) == right);
    }

    /// <summary>
    /// The nine named client rights together make 0x1FF.
    /// </summary>
    public static PdaClientRightsFlag ClientRightsMask =
      PdaClientRightsFlag.CloseClient |
      PdaClientRightsFlag.SwitchBetweenLayouts |
      PdaClientRightsFlag.ChangeLayout |
      PdaClientRightsFlag.ChangeServer |
      PdaClientRightsFlag.SaveLayoutOnServer |
      PdaClientRightsFlag.ChangePassword |
      PdaClientRightsFlag.UseMenuAndToolbar |
      PdaClientRightsFlag.LoadLayoutFromServer |
      PdaClientRightsFlag.InteractWithViews;

    /// <summary>
    /// The seven named server rights together make 0x7F.
    /// </summary>
    public static PdaServerRightsFlag ServerRightsMask =
      PdaServerRightsFlag.UserAdministration |
      PdaServerRightsFlag.StopAcquisition |
      PdaServerRightsFlag.SetNewIoConfig |
      PdaServerRightsFlag.ChangeLockedModules |
      PdaServerRightsFlag.SetNewDataStoreConfig |
      PdaServerRightsFlag.ChangeLockedDataStores |
      PdaServerRightsFlag.DisconnectUser;
  }
  
  
  [Serializable]
  [Flags]
  public enum PdaServerRightsFlag
  {
    Admin = 0x7FFFFFFF,
    /// <summary>
    /// Clearing UserAdministration (0x1) and DisconnectUser (0x40) from 0x7FFFFFFF gives
    /// 0x7FFFFFBE.
    /// </summary>
    AllNonAdmin = 0x7FFFFFFF & ~(UserAdministration | DisconnectUser),

    UserAdministration = 0x1,
    StopAcquisition = 0x2,
    SetNewIoConfig = 0x4,
    ChangeLockedModules = 0x8,
    SetNewDataStoreConfig = 0x10,
    ChangeLockedDataStores = 0x20,
    DisconnectUser = 0x40,
  }

  [Serializable]
  [Flags]
  public enum PdaClientRightsFlag
  {
    Admin = 0x7FFFFF6F,
    AllNonAdmin = 0x7FFFFF6F,

    CloseClient = 0x1,
    SwitchBetweenLayouts = 0x2,
    ChangeLayout = 0x4,
    ChangeServer = 0x8,
    SaveLayoutOnServer = 0x10,
    ChangePassword = 0x20,
    UseMenuAndToolbar = 0x40,
    LoadLayoutFromServer = 0x80,
    InteractWithViews = 0x100,

  }

  [Serializable]
  public struct UserAccount
  {
    public string Domain;
    public string UserName;
    public string Password;
  }

  [Serializable]
  public class ServerFileInfo
  {
    public ServerFileInfo(string fileName)
    {
      LocalFileName = fileName;
      UNCFileName = qualelia.Utility.Shares.PathToUnc(fileName, true);
			// FileInfo reads the file's metadata at this point, and Length throws
			// FileNotFoundException when the file is missing. This constructor therefore needs an
			// existing file, while the second one takes the time and size from its caller.
			FileInfo info = new FileInfo(fileName);
			LastWriteTimeUtc = info.LastWriteTimeUtc;
      FileSize = info.Length;
    }

    public ServerFileInfo(string fileName, DateTime lastWrite, long size)
    {
      LocalFileName = fileName;
      UNCFileName = qualelia.Utility.Shares.PathToUnc(fileName, true);
      LastWriteTimeUtc = lastWrite;
      FileSize = size;
    }

    public string LocalFileName;
    public string UNCFileName;
    public DateTime LastWriteTimeUtc;
    public long FileSize;
  }

  [Serializable]
  public class FileSystemEntry
  {
    /// <summary>
    /// IsFile separates file entries from folder entries, which is what the includeFiles option of
    /// the browse call filters on.
    /// </summary>
    public FileSystemEntry(string name, bool isFile)
    {
      Name = name;
      IsFile = isFile;
    }

    public string Name;
    public bool IsFile;
  }



#endregion
}
