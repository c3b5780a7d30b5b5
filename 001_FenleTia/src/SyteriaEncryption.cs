/*
 * Provides string and byte encryption helpers used by the request classes. EncryptRj256 and
 * DecryptRj256 turn text into Base64 and back using Rijndael with 256-bit blocks, CBC mode and
 * zero padding, under a fixed key and IV. The Aes pair derives a 128-bit key and IV from a
 * password with PasswordDeriveBytes and a fixed salt, and uses the padding mode passed in. The
 * string wrappers choose ISO10126 padding and carry the ciphertext as Base64, while Base64Encode
 * and Base64Decode convert UTF-8 text to and from Base64.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace FenleTia
{
    class SyteriaEncryption
    {
        /// <summary>
        /// Null data fails at data.Length. That error, like any other, is rethrown as a plain
        /// Exception whose message is "Error in base64Encode" followed directly by the inner
        /// message. The array allocated first is replaced by the result of GetBytes.
        /// </summary>
        public static string Base64Encode(string data)
        {
            try
            {
                byte[] encData_byte = new byte[data.Length];

                encData_byte = System.Text.Encoding.UTF8.GetBytes(data);

                string encodedData = Convert.ToBase64String(encData_byte);

                return encodedData;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in base64Encode" + ex.Message);
            }
        }
        /// <summary>
        /// Invalid Base64 makes FromBase64String throw, and the error is rethrown with the "Error
        /// in base64Decode" prefix. Invalid UTF-8 byte sequences become replacement characters
        /// rather than errors, because this UTF8Encoding decoder does not throw.
        /// </summary>
        public static string Base64Decode(string data)
        {
            try
            {
                System.Text.UTF8Encoding encoder = new System.Text.UTF8Encoding();

                System.Text.Decoder utf8Decode = encoder.GetDecoder();

                byte[] todecode_byte = Convert.FromBase64String(data);

                int charCount = utf8Decode.GetCharCount(todecode_byte, 0, todecode_byte.Length);

                char[] decoded_char = new char[charCount];

                utf8Decode.GetChars(todecode_byte, 0, todecode_byte.Length, decoded_char, 0);

                string result = new String(decoded_char);

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in base64Decode" + ex.Message);
            }
        }

        /// <summary>
        /// Null or empty data is returned unchanged without looking at the password. Otherwise an
        /// empty password throws ArgumentNullException. The UTF-8 bytes are encrypted with ISO10126
        /// padding and returned as Base64.
        /// </summary>
        public static string EncryptAesString(string data, string password)
        {
            if (String.IsNullOrEmpty(data)) return data;
            else
            {
                if (String.IsNullOrEmpty(password)) throw new ArgumentNullException("evnebexDRMpassword");
                byte[] encrypted = EncryptAesByte(Encoding.UTF8.GetBytes(data), password, PaddingMode.ISO10126);
                return Convert.ToBase64String(encrypted);
            }
        }

        /// <summary>
        /// Inverse of EncryptAesString: it Base64-decodes the input, decrypts it with the same
        /// ISO10126 padding and reads the result as UTF-8. Null or empty input is returned as is.
        /// </summary>
        public static string DecryptAesString(string data, string password)
        {
            if (String.IsNullOrEmpty(data)) return data;
            else
            {
                byte[] encryptedData = Convert.FromBase64String(data);
                byte[] decrypted = DecryptAesByte(encryptedData, password, PaddingMode.ISO10126);
                return Encoding.UTF8.GetString(decrypted);
            }
        }

        /// <summary>
        /// The key and IV are the first and second 16 bytes drawn from one PasswordDeriveBytes
        /// instance. DecryptAesByte draws them in the same order, and swapping or repeating the
        /// calls would give a different key or IV. RijndaelManaged keeps its default 128-bit block
        /// and CBC mode, so a 16-byte key means AES-128.
        /// </summary>
        public static byte[] EncryptAesByte(byte[] data,string password,PaddingMode paddingMode)
        {
            MemoryStream enMS = null ;
            CryptoStream cs = null;
            ICryptoTransform enc = null;
            RijndaelManaged provider = null ;

            try
            {

                //Create PasswordDeriveBytes type's key
                PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, Encoding.UTF8.GetBytes("Salt"));

                // Create Managed Rijndael Cipher
                provider = new RijndaelManaged();
                provider.Padding = paddingMode;
                enc = provider.CreateEncryptor(pdb.GetBytes(16), pdb.GetBytes(16));

                using (enMS = new MemoryStream())
                {
                    using (cs = new CryptoStream(enMS, enc, CryptoStreamMode.Write))
                    {
                        //enc data
                        cs.Write(data, 0, data.Length);

                        // FlushFinalBlock writes the padded last block; without it the output
                        // would lack that block. With ISO10126 padding, a 5-byte input gives 16
                        // bytes and a 16-byte input gives 32.
                        cs.FlushFinalBlock();

                        // Return memory stream
                        return enMS.ToArray();

                    }
                }
            }
            finally
            {
                // The return value is taken from enMS before this cleanup runs, so disposing the
                // streams here does not affect it.
                if (enc != null)
                {
                    enc.Dispose();
                }
                if (provider != null)
                {
                    provider.Clear();
                }
                if (enMS != null)
                {
                    enMS.Close();
                    enMS.Dispose();
                }
                if (cs != null)
                {
                    cs.Clear();
                    cs.Close();
                    cs.Dispose();
                }
                // This assignment only rebinds the local parameter; the caller's array keeps its
                // contents.
                data = new byte[1];
                
            }
        }


        /// <summary>
        /// Decrypts using a key and IV derived exactly as in EncryptAesByte. outData is sized to
        /// the ciphertext, which under ISO10126 padding is at least one byte longer than the
        /// plaintext, so a short read is the normal case and is cut to readBytes. For example, 16
        /// bytes of ciphertext from a 5-byte message read 5 bytes and return those 5. A read that
        /// fills the whole buffer returns null.
        /// </summary>
        public static byte[] DecryptAesByte(byte[] data, string password, PaddingMode paddingMode)
        {
            MemoryStream deCrypStream = null;
            CryptoStream cs = null;
            RijndaelManaged provider = null;
            byte[] outData = null;
            outData = new byte[data.Length];


            try
            {
                //Create PasswordDeriveBytes Type's key
                PasswordDeriveBytes deCrypPdb = new PasswordDeriveBytes(password, Encoding.UTF8.GetBytes("Salt"));

                // Create Managed Rijndael Cipher
                provider = new RijndaelManaged();
                provider.Padding = paddingMode;
                ICryptoTransform deCrypt = provider.CreateDecryptor(deCrypPdb.GetBytes(16), deCrypPdb.GetBytes(16));


                using (deCrypStream = new MemoryStream(data))
                {
                    using (cs = new CryptoStream(deCrypStream, deCrypt, CryptoStreamMode.Read))
                    {
                        int readBytes = 0;
                        // Read decrypted data
                        readBytes = cs.Read(outData, 0, outData.Length);
                        
                        deCrypt.Dispose();
                        provider.Clear();
                        //Check data
                        if (readBytes < outData.Length)
                        {
                            return outData.Take(readBytes).ToArray();
                        }
                        else
                        {
                            return null;
                        }
                    }
                }                
                
            }
            finally
            {
                if (deCrypStream != null)
                {
                    deCrypStream.Close();
                    deCrypStream.Dispose();
                }
                if (cs != null)
                {
                    cs.Clear();
                    cs.Close();
                    cs.Dispose();
                }
                outData = new byte[1];
                data = new byte[1];
            }
        }

        /// <summary>
        /// Reverses EncryptRj256: it Base64-decodes the text, then decrypts it with the same fixed
        /// key, IV and settings in one Read into a buffer one byte longer than the ciphertext. Zero
        /// padding is not stripped, so bytes left at zero become NUL characters in the returned
        /// string. For example, a 32-byte ciphertext of "true" yields "true" followed by 29 NUL
        /// characters: 28 from padding plus the spare byte.
        /// </summary>
        public static string DecryptRj256(string prmTextToDecrypt)
        {
            string sEncryptedString = prmTextToDecrypt;

            // Rijndael key
            string myrEnKeyStrC = "YOUR-32-CHARACTER-RIJNDAEL-KEY!!";

            //Rijndael vector
            string myrIvStrC = "YOUR-32-CHARACTER-RIJNDAEL-IV!!!";

            // Rijndael 
            RijndaelManaged myRijndael = new RijndaelManaged();

            // These settings must match EncryptRj256 exactly. The key and IV strings are each 32
            // single-byte characters, giving the 32 bytes that a 256-bit KeySize and BlockSize
            // require.
            myRijndael.Padding = PaddingMode.Zeros;

            myRijndael.Mode = CipherMode.CBC;

            myRijndael.KeySize = 256;
            myRijndael.BlockSize = 256;

            byte[] key = null;
            byte[] IV = null;

            key = System.Text.Encoding.UTF8.GetBytes(myrEnKeyStrC);
            IV = System.Text.Encoding.UTF8.GetBytes(myrIvStrC);

            ICryptoTransform decryptor = myRijndael.CreateDecryptor(key, IV);

            byte[] sEncrypted = Convert.FromBase64String(sEncryptedString);
            byte[] fromEncrypt = new byte[sEncrypted.Length + 1];

            //create streams and decrypt
            MemoryStream msDecrypt = new MemoryStream(sEncrypted);

            CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read);

            csDecrypt.Read(fromEncrypt, 0, fromEncrypt.Length);

            return System.Text.Encoding.UTF8.GetString(fromEncrypt);


        }

        /// <summary>
        /// The UTF-8 text is zero-padded to a multiple of 32 bytes and returned as Base64. For
        /// example, "log" (3 bytes) becomes one 32-byte block and 44 Base64 characters. Because the
        /// key and IV are fixed, the same text always gives the same output. Input that is already
        /// a multiple of 32 bytes gets no extra padding block.
        /// </summary>
        public static string EncryptRj256(string prmTextToEncrypt)
        {
            string sToEncrypt = prmTextToEncrypt;

            // Rijndael key
            string myrEnKeyStrC = "YOUR-32-CHARACTER-RIJNDAEL-KEY!!";

            //Rijndael vector
            string myrIvStrC = "YOUR-32-CHARACTER-RIJNDAEL-IV!!!";

            // Rijndael 
            RijndaelManaged myRijndael = new RijndaelManaged();
            myRijndael.Padding = PaddingMode.Zeros;

            myRijndael.Mode = CipherMode.CBC;

            myRijndael.KeySize = 256;
            myRijndael.BlockSize = 256;

            byte[] encrypted;
            byte[] toEncrypt;
            byte[] key = null;
            byte[] IV = null;

            key = System.Text.Encoding.UTF8.GetBytes(myrEnKeyStrC);
            IV = System.Text.Encoding.UTF8.GetBytes(myrIvStrC);


            ICryptoTransform encryptor = myRijndael.CreateEncryptor(key, IV);

            //create streams and encrypt
            MemoryStream msEncrypt = new MemoryStream();
            CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);

            toEncrypt = System.Text.Encoding.UTF8.GetBytes(sToEncrypt);
            csEncrypt.Write(toEncrypt, 0, toEncrypt.Length);
            // FlushFinalBlock pads and writes the last partial block, so ToArray must come after
            // it.
            csEncrypt.FlushFinalBlock();
            encrypted = msEncrypt.ToArray();

            return Convert.ToBase64String(encrypted);
        }

    }
}
