/*
 * Keeps the PDA users and their passwords in two parallel lists and rewrites an encrypted file
 * after every change. Save serializes both lists and two rights masks into memory and encrypts the
 * result with the local machine key, using fixed entropy. It then overwrites users.pda in the
 * Users data folder.
 */
using System;
using System.Collections;
using System.IO;
using qualelia;
using qualelia.Utility;
using qualelia.Logging;

/// <summary>
/// The class used to manage the users of PDA.
/// </summary>
internal partial class DeviceDriver
{
    /// <summary>
    /// Index i in m_users and in m_userPasswords always refers to the same user; add and remove
    /// change both together.
    /// </summary>
    ArrayList m_users; //qualeliaPdaUser
    ArrayList m_userPasswords; //strings
    readonly byte[] m_entropy;

    public DeviceDriver()
    {
        // These bytes are passed as entropy to every encryption, and decryption needs the same
        // entropy.
        Guid g = new Guid("{D618A39A-1D42-4fcd-87F6-DD200A0B205D}");
        m_entropy = g.ToByteArray();
        Load();
    }

    public qualeliaPdaUser[] GetUsers()
    {
        // Returns a new typed array, so changing the array does not change the list.
        return (qualeliaPdaUser[])m_users.ToArray(typeof(qualeliaPdaUser));
    }

    public void UpdateUser(qualeliaPdaUser user)
    {
        // Only the user object is replaced; the stored password stays. Unknown names cause no
        // save.
        int index = IndexFromName(user.UserName);
        if (index >= 0)
        {
            m_users[index] = user;
            Save();
        }
    }

    public void AddUser(qualeliaPdaUser user, string password)
    {
        // Names are compared case-insensitively, so "Bob" and "bob" count as duplicates.
        if (IndexFromName(user.UserName) >= 0)
            throw new Exception(ResourceText.GetString("ErrDuplicateUser"));
        m_users.Add(user);
        m_userPasswords.Add(password);
        Save();
    }

    public void RemoveUser(string name)
    {
        // "admin" in any casing is never removed.
        if (String.Compare(name, "admin", true) != 0)
        {//can't delete admin
            int i = IndexFromName(name);
            if (i >= 0)
            {
                m_users.RemoveAt(i);
                m_userPasswords.RemoveAt(i);
                Save();
            }
        }
    }

    private void Save()
    {
        try
        {
            MemoryStream ms = new MemoryStream();
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter f =
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // Write order: users, passwords, client rights mask, then server rights mask; reading
            // must follow the same order.
            f.Serialize(ms, m_users);
            f.Serialize(ms, m_userPasswords);
            BinaryWriter wr = new BinaryWriter(ms);
            wr.Write((int)qualeliaPdaUser.ClientRightsMask);
            wr.Write((int)qualeliaPdaUser.ServerRightsMask);
            wr.Flush();
            byte[] data = ms.ToArray();
            // The machine key ties the file to this computer rather than to one account.
            byte[] encrData = DPAPI.Encrypt(DPAPI.KeyType.LocalMachineKey, data, m_entropy, "qualeliaPDA users");

            string path = AppPaths.GetDataPath("Users");
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            path = AppPaths.GetDataPath("Users\\users.pda");
            using (FileStream fs = File.Create(path))
            {
                fs.Write(encrData, 0, encrData.Length);
            }
        }
        catch (Exception ex)
        {
            // Failures are logged and passed on to the caller; the in-memory lists keep the change.
            qualeliaLogger.DebugFormat("Error saving users : {0}", ex.Message);
            throw;
        }
    }

    private int IndexFromName(string name)
    {
        for (int i = 0; i < m_users.Count; i++)
        {
            if (String.Compare(((qualeliaPdaUser)m_users[i]).UserName, name, true) == 0)
                return i;
        }
        return -1;
    }
}
