// The rest of DeviceDriver (the user store): loading users.pda, sign-in and passwords.
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using qualelia;
using qualelia.Logging;

internal partial class DeviceDriver
{
    /// <summary>Reads users.pda; without it the store holds only "admin" with an empty password.</summary>
    private void Load()
    {
        // Empty lists are created before the file is read, so a missing or unreadable file still
        // leaves valid stores for the admin fallback below.
        m_users = new ArrayList();
        m_userPasswords = new ArrayList();
        string path = AppPaths.GetDataPath("Users\\users.pda");
        try
        {
            if (File.Exists(path))
            {
                // The file is decrypted in machine scope with m_entropy. It then holds, in order,
                // the user list, the password list (one entry per user, at the same index), and
                // two Int32 rights masks.
                byte[] data = DPAPI.Decrypt(File.ReadAllBytes(path), m_entropy);
                MemoryStream ms = new MemoryStream(data);
                BinaryFormatter f = new BinaryFormatter();
                ArrayList users = (ArrayList)f.Deserialize(ms);
                ArrayList passwords = (ArrayList)f.Deserialize(ms);
                BinaryReader rd = new BinaryReader(ms);
                qualeliaPdaUser.ClientRightsMask = (PdaClientRightsFlag)rd.ReadInt32();
                qualeliaPdaUser.ServerRightsMask = (PdaServerRightsFlag)rd.ReadInt32();
                // The lists are swapped in only after every part has been read, so a failure
                // partway through keeps the empty lists.
                m_users = users;
                m_userPasswords = passwords;
            }
        }
        catch (Exception ex)
        {
            // Any read or decrypt failure is only logged, and loading goes on with the default
            // admin entry.
            qualeliaLogger.DebugFormat("Error loading users : {0}", ex.Message);
        }
        // From here on "admin" always exists. It is added with an empty password when the file has
        // no such user.
        if (IndexFromName("admin") < 0)
        {
            m_users.Add(qualeliaPdaUser.Admin);
            m_userPasswords.Add(string.Empty);
        }
    }

    public bool CheckPassword(string name, string password)
    {
        int index = IndexFromName(name);
        if (index < 0)
            return false;
        string stored = (string)m_userPasswords[index];
        // An empty or null stored password accepts only an empty or null entry. Any other stored
        // password needs an exact, case-sensitive match.
        return string.IsNullOrEmpty(stored) ? string.IsNullOrEmpty(password) : stored == password;
    }

    /// <summary>The user with that name and password; a QualeliaLoginException otherwise.</summary>
    public qualeliaPdaUser Login(string name, string password)
    {
        if (!CheckPassword(name, password))
            throw new QualeliaLoginException(ResourceText.GetString("ErrInvalidUserOrPassword"));
        // The name is looked up again here. CheckPassword has just found it, so the index is
        // valid.
        return (qualeliaPdaUser)m_users[IndexFromName(name)];
    }

    public void SetPassword(string name, string password)
    {
        int index = IndexFromName(name);
        if (index < 0)
            throw new QualeliaLoginException(ResourceText.GetString("ErrInvalidUserOrPassword"));
        // A null password is stored as an empty string, which CheckPassword treats as no password.
        // Save writes the store straight away.
        m_userPasswords[index] = password ?? string.Empty;
        Save();
    }

    /// <summary>True when "admin" has a password.</summary>
    public bool IsPasswordProtected()
    {
        // Admin counts as unprotected exactly when the empty password is accepted.
        return !CheckPassword("admin", string.Empty);
    }
}

/// <summary>Encryption of the user store with the data protection API (machine scope).</summary>
internal static class DPAPI
{
    public enum KeyType
    {
        UserKey = 1,
        LocalMachineKey = 4
    }

    public static byte[] Encrypt(KeyType keyType, byte[] data, byte[] entropy, string description)
    {
        // Any key type other than LocalMachineKey maps to the current-user scope. description is
        // not used.
        System.Security.Cryptography.DataProtectionScope scope = keyType == KeyType.LocalMachineKey
            ? System.Security.Cryptography.DataProtectionScope.LocalMachine
            : System.Security.Cryptography.DataProtectionScope.CurrentUser;
        return System.Security.Cryptography.ProtectedData.Protect(data, entropy, scope);
    }

    public static byte[] Decrypt(byte[] data, byte[] entropy)
    {
        // Decryption always uses machine scope, and it needs the same entropy that was given to
        // Encrypt.
        return System.Security.Cryptography.ProtectedData.Unprotect(data, entropy, System.Security.Cryptography.DataProtectionScope.LocalMachine);
    }
}
