using System;
using System.Linq;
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
	/// Gives Base64 of the IV followed by the encrypted text. The IV comes from the text, so one
	/// text always encrypts the same: SaveManager finds its entries by their encrypted keys.
	/// </summary>
	public static string Encrypt(string text)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = key;
			byte[] plain = Encoding.UTF8.GetBytes(text);
			aes.IV = SHA256.Create().ComputeHash(plain).Take(aes.BlockSize / 8).ToArray();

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
