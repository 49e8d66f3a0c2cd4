// Stand-in for the Anti-Cheat Toolkit's ObscuredPrefs (CodeStage.AntiCheat.ObscuredTypes): not the real library.
// Stores each value through UnityEngine.PlayerPrefs under a key derived from the given key, with the value
// masked (XOR with a mask made from the key name, then Base64) so that it is not in plain text in the prefs
// file. This is the library's own reversible obscuring of saved data, not a secret.
using System;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		// Mixed into both the stored key and the value mask; a constant of the library, not a secret.
		private const string cryptoKey = "e806f6";

		public static bool HasKey(string key)
		{
			return PlayerPrefs.HasKey(StoredKey(key));
		}

		/// <summary>The value stored under key, or "" when there is none (or it cannot be read back).</summary>
		public static string GetString(string key)
		{
			string storedKey = StoredKey(key);
			if (!PlayerPrefs.HasKey(storedKey))
				return "";
			return Unmask(PlayerPrefs.GetString(storedKey), key);
		}

		public static void SetString(string key, string value)
		{
			PlayerPrefs.SetString(StoredKey(key), Mask(value == null ? "" : value, key));
		}

		public static void DeleteKey(string key)
		{
			PlayerPrefs.DeleteKey(StoredKey(key));
		}

		public static void Save()
		{
			PlayerPrefs.Save();
		}

		// The PlayerPrefs key: the key name XORed with the library constant, written as hex digits
		// (hex keeps the key to letters and digits whatever the prefs file format is).
		private static string StoredKey(string key)
		{
			byte[] bytes = Xor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(cryptoKey));
			StringBuilder sb = new StringBuilder("ObscuredPrefs_");
			foreach (byte b in bytes)
				sb.Append(b.ToString("x2"));
			return sb.ToString();
		}

		private static byte[] ValueMask(string key)
		{
			return Encoding.UTF8.GetBytes(cryptoKey + key);
		}

		private static string Mask(string value, string key)
		{
			return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(value), ValueMask(key)));
		}

		private static string Unmask(string stored, string key)
		{
			try
			{
				return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(stored), ValueMask(key)));
			}
			catch (FormatException)
			{
				// Not written by ObscuredPrefs (edited by hand): read as missing, like the library's default value.
				return "";
			}
		}

		private static byte[] Xor(byte[] data, byte[] mask)
		{
			byte[] result = new byte[data.Length];
			for (int i = 0; i < data.Length; i++)
				result[i] = (byte)(data[i] ^ mask[i % mask.Length]);
			return result;
		}
	}
}
