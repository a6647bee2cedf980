/*
 * Crypt turns a string into Base64 text and back with AES under a fixed key. An encrypted value is
 * a random 16-byte IV followed by the ciphertext, and Decrypt takes that IV from the front of the
 * data.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace qualelia.Utility
{
	/// <summary>
	/// Reversible encryption of passwords kept in configuration files (AES, Base64 text).
	/// </summary>
	public static class Crypt
	{
		/// <summary>
		/// SHA-256 gives a 32-byte key, so AES runs with a 256-bit key.
		/// </summary>
		private static readonly byte[] key = new SHA256Managed().ComputeHash(Encoding.UTF8.GetBytes("qualelia.Utility.Crypt"));

		public static string Encrypt(string text)
		{
			if (string.IsNullOrEmpty(text))
				return "";
			using (Aes aes = Aes.Create())
			{
				aes.Key = key;
				// A new IV is generated on every call, so the same password encrypts to different
				// text each time.
				aes.GenerateIV();
				using (MemoryStream ms = new MemoryStream())
				{
					ms.Write(aes.IV, 0, aes.IV.Length);
					using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
					{
						byte[] data = Encoding.UTF8.GetBytes(text);
						cs.Write(data, 0, data.Length);
					}
					return Convert.ToBase64String(ms.ToArray());
				}
			}
		}

		/// <summary>Text that is not of Encrypt's form gives an empty string.</summary>
		public static string Decrypt(string text)
		{
			// Null or empty input gives "", as it does in Encrypt.
			if (string.IsNullOrEmpty(text))
				return "";
			try
			{
				byte[] data = Convert.FromBase64String(text);
				using (Aes aes = Aes.Create())
				{
					aes.Key = key;
					byte[] iv = new byte[16];
					// Data shorter than 16 bytes, bad Base64, a wrong key or bad padding all throw
					// and end in the catch below.
					Array.Copy(data, iv, 16);
					aes.IV = iv;
					using (ICryptoTransform dec = aes.CreateDecryptor())
					{
						byte[] plain = dec.TransformFinalBlock(data, 16, data.Length - 16);
						return Encoding.UTF8.GetString(plain);
					}
				}
			}
			catch (Exception)
			{
				return "";
			}
		}
	}
}
