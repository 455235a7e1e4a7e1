using System;
using System.Security.Cryptography;
using System.Text;

// The encoded form of a score sent to the web service, and its checksum.
public static class Encrypt
{
	// Base64 of the UTF-8 bytes.
	public static string encrypt(string plain)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(plain));
	}

	// Lowercase hex MD5 of the UTF-8 bytes.
	public static string Md5Sum(string s)
	{
		return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
	}
}
