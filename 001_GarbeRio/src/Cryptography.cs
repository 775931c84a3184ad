using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Reversible encryption of the texts kept on the device (AES, with a key derived here), and
/// Base64 of UTF-8 text.
/// </summary>
public static class Cryptography
{
	private static readonly byte[] key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("GarbeRio.SaveManager.LocalData"));

	/// <summary>
	/// Gives Base64 of a fresh IV followed by the encrypted text, so one text encrypts differently
	/// each time.
	/// </summary>
	public static string Encrypt(string text)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = key;
			aes.GenerateIV();

			byte[] plain = Encoding.UTF8.GetBytes(text);
			byte[] crypted = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);

			byte[] result = new byte[aes.IV.Length + crypted.Length];
			Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
			Buffer.BlockCopy(crypted, 0, result, aes.IV.Length, crypted.Length);
			return Convert.ToBase64String(result);
		}
	}

	public static string Decrypt(string text)
	{
		byte[] data = Convert.FromBase64String(text);

		using (Aes aes = Aes.Create())
		{
			aes.Key = key;
			byte[] iv = new byte[aes.BlockSize / 8];
			Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
			aes.IV = iv;

			byte[] plain = aes.CreateDecryptor().TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
			return Encoding.UTF8.GetString(plain);
		}
	}

	public static string EncodeBase64(string text)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
	}

	public static string DecodeBase64(string text)
	{
		return Encoding.UTF8.GetString(Convert.FromBase64String(text));
	}
}
