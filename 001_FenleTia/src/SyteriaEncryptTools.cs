/*
 * Wraps .NET symmetric ciphers for files, strings and byte arrays. The file and Call methods go
 * through EncryptDataByte and DecryptDataByte with one fixed password and ISO10126 padding, which
 * derive a 16-byte key and IV from the password through PasswordDeriveBytes. EncryptData and
 * DecryptData put UTF-8 and Base64 around the same byte methods, using a password the caller
 * supplies. EncryptRj256 and DecryptRj256 form a separate pair with 256-bit Rijndael blocks, a
 * fixed key and IV, and zero padding, so their output can't be read by the other methods.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using EltaTec;

namespace FenleTia
{
	public class SyteriaEncryptTools
	{
		/// <summary>
		/// Reads the whole file into memory and writes the encrypted bytes over the target path.
		/// Any failure, such as a missing source file, only shows a message box and returns
		/// normally, so callers can't tell success from failure.
		/// </summary>
		public static void MakeEncryptFile(string pathFile, string pathEncryptFile)
		{
			try
			{
				var textData = File.ReadAllBytes(pathFile);
				var encrypt_data = CallEncrypt(textData);
				File.WriteAllBytes(pathEncryptFile, encrypt_data);
			}

			catch (Exception)
			{
				SyteriaMessageBox.Show("File Encryption Failed");
			}
		}

		/// <summary>
		/// Mirrors MakeEncryptFile and reverses CallEncrypt; errors are caught the same way and
		/// only raise the message box.
		/// </summary>
		public static void MakeDecryptFile(string pathEncryptFile, string pathDecryptFile)
		{
			try
			{
				var textData = File.ReadAllBytes(pathEncryptFile);
				var decrypt_data = CallDecrypt(textData);
				File.WriteAllBytes(pathDecryptFile, decrypt_data);
			}

			catch (Exception)
			{
				SyteriaMessageBox.Show("File Decryption Failed");
			}
		}

		public static byte[] CallEncrypt(byte[] originalByte)
		{
			return EncryptDataByte(originalByte, "DRM_PASSWORD_PLACEHOLDER", PaddingMode.ISO10126);
		}

		public static byte[] CallDecrypt(byte[] originalByte)
		{
			return DecryptDataByte(originalByte, "DRM_PASSWORD_PLACEHOLDER", PaddingMode.ISO10126);
		}

		public static string Base64Encode(string data)
		{
			try
			{
				var encData_byte = Encoding.UTF8.GetBytes(data);
				var encodedData = Convert.ToBase64String(encData_byte);
				return encodedData;
			}

			catch (Exception ex)
			{
				throw new Exception("Error in base64Encode" + ex.Message);
			}
		}

		public static string Base64Decode(string data)
		{
			try
			{
				var encoder = new UTF8Encoding();
				var utf8Decode = encoder.GetDecoder();
				var todecodeByte = Convert.FromBase64String(data);
				var charCount = utf8Decode.GetCharCount(todecodeByte, 0, todecodeByte.Length);
				var decodedChar = new char[charCount];
				utf8Decode.GetChars(todecodeByte, 0, todecodeByte.Length, decodedChar, 0);
				var result = new string(decodedChar);
				return result;
			}

			catch (Exception ex)
			{
				throw new Exception("Error in base64Decode" + ex.Message);
			}
		}

		public static string EncryptData(string data, string password)
		{
			// Empty input throws here, whereas DecryptData returns null or empty input unchanged.
			if (string.IsNullOrEmpty(data))
				throw new ArgumentNullException("data");
			if (string.IsNullOrEmpty(password))
				throw new ArgumentNullException("password");
			var encrypted = EncryptDataByte(Encoding.UTF8.GetBytes(data), password, PaddingMode.ISO10126);
			return Convert.ToBase64String(encrypted);
		}

		public static string DecryptData(string data, string password)
		{
			if (string.IsNullOrEmpty(data))
				return data;
			if (string.IsNullOrEmpty(password))
				throw new ArgumentNullException("password");
			var decrypted = DecryptDataByte(Convert.FromBase64String(data), password, PaddingMode.ISO10126);
			return Encoding.UTF8.GetString(decrypted);
		}

		public static byte[] EncryptDataByte(byte[] data, string password, PaddingMode paddingMode)
		{
			if (data == null || data.Length < 0)
				throw new ArgumentNullException("data");
			if (string.IsNullOrEmpty(password))
				throw new ArgumentNullException("password");
			// The key and IV come from two consecutive GetBytes calls on the same generator: the
			// first 16 bytes are the key and the next 16 the IV, because C# evaluates arguments
			// left to right. DecryptDataByte must ask for them in the same order and sizes, or it
			// derives different values.
			using (var pdb = new PasswordDeriveBytes(password, Encoding.UTF8.GetBytes("Salt")))
			{
				var alg = new RijndaelManaged {Padding = paddingMode};
				// With a 16-byte key and the default 128-bit block, ISO10126 padding rounds the
				// output up to a multiple of 16: 20 input bytes become 32, and 16 bytes also
				// become 32 because a whole padding block is added.
				using (var encryptor = alg.CreateEncryptor(pdb.GetBytes(16), pdb.GetBytes(16)))
				using (var output = new MemoryStream())
				{
					using (var encrypt_stream = new CryptoStream(output, encryptor, CryptoStreamMode.Write))
					{
						encrypt_stream.Write(data, 0, data.Length);
						// FlushFinalBlock writes the padded last block; reading the stream before
						// this call would miss it.
						encrypt_stream.FlushFinalBlock();
						return output.ToArray();
					}
				}
			}
		}

		public static byte[] DecryptDataByte(byte[] data, string password, PaddingMode paddingMode)
		{
			if (data == null || data.Length < 0)
				throw new ArgumentNullException("data");
			if (string.IsNullOrEmpty(password))
				throw new ArgumentNullException("password");
			using (var pdb = new PasswordDeriveBytes(password, Encoding.UTF8.GetBytes("Salt")))
			{
				var alg = new RijndaelManaged {Padding = paddingMode};
				using (var decryptor = alg.CreateDecryptor(pdb.GetBytes(16), pdb.GetBytes(16)))
				using (var input = new MemoryStream(data))
				using (var decrypt_stream = new CryptoStream(input, decryptor, CryptoStreamMode.Read))
				{
					// Removing padding means the plaintext is never longer than the ciphertext, so
					// a buffer of data.Length is enough. For example, 32 ciphertext bytes from a
					// 20-byte input give read = 20 and a 20-byte trimmed copy.
					var output = new byte[data.Length];
					var read = decrypt_stream.Read(output, 0, output.Length);
					if (read < output.Length)
					{
						var trimmed = new byte[read];
						Buffer.BlockCopy(output, 0, trimmed, 0, read);
						return trimmed;
					}

					input.Close();
					decrypt_stream.Close();
					return output;
				}
			}
		}

		public static string DecryptRj256(string prmTextToDecrypt)
		{
			var _strEncrptedText = prmTextToDecrypt;
			// A 256-bit key and block size need a 32-byte key and a 32-byte IV. Zeros padding
			// fills the last block with zero bytes, and the final TrimEnd('\0') removes them,
			// together with any trailing zero characters of the original text.
			var RijndaelCipher = new RijndaelManaged
			{
				Padding = PaddingMode.Zeros,
				Mode = CipherMode.CBC,
				KeySize = 256,
				BlockSize = 256
			};
			var encryptedData = Convert.FromBase64String(_strEncrptedText);
			var Key = Encoding.UTF8.GetBytes("KEY_PLACEHOLDER_0123456789ABCDEF");
			var IV = Encoding.UTF8.GetBytes("IV_PLACEHOLDER_0123456789ABCDEFG");
			var Decryptor = RijndaelCipher.CreateDecryptor(Key, IV);
			// The buffer is one byte longer than the ciphertext; unread bytes stay zero and are
			// removed by the final TrimEnd.
			var decryptedData = new byte[encryptedData.Length + 1];
			var memoryStream = new MemoryStream(encryptedData);
			var cryptoStream = new CryptoStream(memoryStream, Decryptor, CryptoStreamMode.Read);

			cryptoStream.Read(decryptedData, 0, decryptedData.Length);

			return Encoding.UTF8.GetString(decryptedData).TrimEnd('\0');
		}

		public static string EncryptRj256(string prmTextToEncrypt)
		{
			string _strDecrptedText = prmTextToEncrypt;
			var RijndaelCipher = new RijndaelManaged
			{
				Padding = PaddingMode.Zeros,
				Mode = CipherMode.CBC,
				KeySize = 256,
				BlockSize = 256
			};
			var Key = Encoding.UTF8.GetBytes("KEY_PLACEHOLDER_0123456789ABCDEF");
			var IV = Encoding.UTF8.GetBytes("IV_PLACEHOLDER_0123456789ABCDEFG");
			var Encryptor = RijndaelCipher.CreateEncryptor(Key, IV);
			var memoryStream = new MemoryStream();
			var cryptoStream = new CryptoStream(memoryStream, Encryptor, CryptoStreamMode.Write);
			var plainTextBytes = Encoding.UTF8.GetBytes(_strDecrptedText);

			cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
			// Zero padding fills out the last 32-byte block. For example, 5 UTF-8 bytes become one
			// 32-byte cipher block, which is 44 Base64 characters.
			cryptoStream.FlushFinalBlock();

			var CipherBytes = memoryStream.ToArray();

			return Convert.ToBase64String(CipherBytes);
		}
	}
}
