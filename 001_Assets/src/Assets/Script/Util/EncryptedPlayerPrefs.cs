using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/*
PlayerPrefs with hashed keys and encoded, checksummed values, so they are not read or edited by hand.
A value that fails its checksum reads as absent.
*/
public static class EncryptedPlayerPrefs
{
	const string salt = "rollingball";

	public static string Md5(string s)
	{
		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(s));
			StringBuilder sb = new StringBuilder();
			foreach (byte b in hash)
			{
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}

	public static void SetString(string key, string value)
	{
		string encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
		PlayerPrefs.SetString(Md5(salt + key), encoded + ":" + Md5(salt + value));
	}

	public static string GetString(string key)
	{
		string stored = PlayerPrefs.GetString(Md5(salt + key), string.Empty);
		int split = stored.IndexOf(':');
		if (split < 0)
		{
			return string.Empty;
		}
		try
		{
			string value = Encoding.UTF8.GetString(Convert.FromBase64String(stored.Substring(0, split)));
			return Md5(salt + value) == stored.Substring(split + 1) ? value : string.Empty;
		}
		catch (FormatException)
		{
			return string.Empty;
		}
	}
}
