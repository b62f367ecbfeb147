using System;
using System.Security.Cryptography;

namespace Alravia.Data
{
	/// <summary>
	/// DES in ECB mode over an eight-character key, used for the credentials of a login.
	/// Blocks are filled with zero bytes.
	/// </summary>
	public class DesCipher
	{
		private DES des;

		public DesCipher(string key)
		{
			byte[] k = new byte[8];
			for (int i = 0; i < 8 && i < key.Length; i++)
			{
				k[i] = (byte) key[i];
			}
			des = DES.Create();
			des.Mode = CipherMode.ECB;
			des.Padding = PaddingMode.Zeros;
			des.Key = k;
		}

		public byte[] encrypt(byte[] plainText)
		{
			return des.CreateEncryptor().TransformFinalBlock(plainText, 0, plainText.Length);
		}

		/// <summary>
		/// The inverse of encrypt; the zero bytes that filled the last block stay at the end.
		/// </summary>
		public byte[] decrypt(byte[] cipherText)
		{
			return des.CreateDecryptor().TransformFinalBlock(cipherText, 0, cipherText.Length);
		}
	}
}
