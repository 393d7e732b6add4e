using System;
using System.Text;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

/// <summary>
/// Hashes and the Rijndael-256 cipher of the network layer.
/// </summary>
public class SimpleHash
{
	/// <summary>
	/// Rijndael with a 256-bit block in CBC mode and PKCS7 padding; key and iv are taken as their ASCII bytes. Returns Base64.
	/// </summary>
	public static string EncryptRJ256(string key, string iv, string text)
	{
		PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(256)), new Pkcs7Padding());
		cipher.Init(true, new ParametersWithIV(new KeyParameter(Encoding.ASCII.GetBytes(key)), Encoding.ASCII.GetBytes(iv)));
		byte[] input = Encoding.UTF8.GetBytes(text);
		byte[] output = new byte[cipher.GetOutputSize(input.Length)];
		int length = cipher.ProcessBytes(input, 0, input.Length, output, 0);
		length += cipher.DoFinal(output, length);
		return Convert.ToBase64String(output, 0, length);
	}

	public static string GetMd5Hash(string text)
	{
		using (MD5 md5 = MD5.Create()) {
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
			StringBuilder builder = new StringBuilder();
			foreach (byte b in hash) {
				builder.Append(b.ToString("x2"));
			}
			return builder.ToString();
		}
	}
}
