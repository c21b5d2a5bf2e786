using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES (CBC, PKCS7 padding) for text kept on the device. The caller's key is the first 16 bytes of
/// the text given to Encrypt; it serves as both key and IV, leads the Base64 output so that Decrypt
/// can read it back, and Decrypt returns the text after it.
/// </summary>
public class SimpleAes : IDisposable
{
	private const int KeySize = 16;

	private readonly Aes aes = Aes.Create();

	public string Encrypt(string text)
	{
		byte[] data = Encoding.UTF8.GetBytes(text);
		byte[] key = new byte[KeySize];
		Array.Copy(data, key, KeySize);
		aes.Key = key;
		byte[] cipher = aes.EncryptCbc(new ReadOnlySpan<byte>(data, KeySize, data.Length - KeySize), key);

		byte[] output = new byte[KeySize + cipher.Length];
		key.CopyTo(output, 0);
		cipher.CopyTo(output, KeySize);
		return Convert.ToBase64String(output);
	}

	public string Decrypt(string text)
	{
		byte[] data = Convert.FromBase64String(text);
		byte[] key = new byte[KeySize];
		Array.Copy(data, key, KeySize);
		aes.Key = key;
		return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(data, KeySize, data.Length - KeySize), key));
	}

	public void Dispose()
	{
		aes.Dispose();
	}
}
