/*
 * Static helpers for strings: Rijndael encryption with a 256-bit block and key, CBC mode and zero
 * padding, carried as base64 text; SHA-1 as lowercase hex; and plain UTF-8 base64 encoding. The
 * RJ256 pair uses a key and IV stored through SetKey and SetIv, while the FromKey pair takes them
 * per call. The encrypt and decrypt methods catch any exception, log it, and return null.
 */
using System.Security.Cryptography;
using System;
using System.Text;
using System.IO;
using SevenZip.Compression.LZMA;



/// summary 
/// Cryptr class.
/// Class that performs the Cryptr

public class Crypt
{

    /// <summary>
    /// These are read by EncryptRJ256 and DecryptRJ256, so SetKey and SetIv must be called before
    /// either method is used.
    /// </summary>
    public static string szKey = null;
    public static string szIv = null;
    /// <summary>
    /// A single shared instance serves only to create transforms; each call builds its own
    /// encryptor or decryptor. A 256-bit block size is Rijndael rather than AES.
    /// </summary>
    private static RijndaelManaged myRijndael = new RijndaelManaged()
    {
        Padding = PaddingMode.Zeros,
        Mode = CipherMode.CBC,
        KeySize = 256,
        BlockSize = 256
    };
    public static void SetKey(string key)
    {
        szKey = key;
    }
    public static void SetIv(string iv)
    {
        szIv = iv;
    }

    /// <summary>
    /// The input must be base64 of ciphertext produced with the same key and IV.
    /// </summary>
    public static string DecryptRJ256(string prm_text_to_decrypt)
    {
        try
        {
            string sEncrytedText = prm_text_to_decrypt;

            byte[] arrEncryptKey = System.Text.Encoding.UTF8.GetBytes(szKey);
            byte[] arrEncryptIV = System.Text.Encoding.UTF8.GetBytes(szIv);

            // The UTF-8 bytes of the key and IV must suit the 256-bit key and block, 32 bytes
            // each. Otherwise creating the transform throws, and the method returns null.
            ICryptoTransform objTransform = myRijndael.CreateDecryptor(arrEncryptKey, arrEncryptIV);

            byte[] arrEncryptedText = System.Convert.FromBase64String(sEncrytedText);
            // The buffer is sized to the ciphertext, which is at least as long as the plaintext,
            // so unused bytes stay zero.
            byte[] bytes = new byte[arrEncryptedText.Length];

            MemoryStream objMemoryStream = new MemoryStream(arrEncryptedText);
            CryptoStream objCryptoStream = new CryptoStream(objMemoryStream, objTransform, CryptoStreamMode.Read);

            objCryptoStream.Read(bytes, 0, bytes.Length);
            objMemoryStream.Close();
            objCryptoStream.Close();

            // Zero padding leaves trailing NUL bytes after decryption, and this removes them. It
            // also removes any NUL characters that were part of the original text.
            return System.Text.Encoding.UTF8.GetString(bytes).Replace("\0", string.Empty);
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.Log(ex.Message);
        }

        return null;
    }
    public static string EncryptRJ256(string prm_text_to_encrypt)
    {
        try
        {
            string sToEncrypt = prm_text_to_encrypt;

            byte[] arrEncryptKey = System.Text.Encoding.UTF8.GetBytes(szKey);
            byte[] arrEncryptIV = System.Text.Encoding.UTF8.GetBytes(szIv);

            ICryptoTransform objTransform = myRijndael.CreateEncryptor(arrEncryptKey, arrEncryptIV);

            MemoryStream objMemoryStream = new MemoryStream();
            CryptoStream objCryptoStream = new CryptoStream(objMemoryStream, objTransform, CryptoStreamMode.Write);

            byte[] arrToEncrypt = System.Text.Encoding.UTF8.GetBytes(sToEncrypt);
            objCryptoStream.Write(arrToEncrypt, 0, arrToEncrypt.Length);

            // FlushFinalBlock pads and writes the last block; without it, ToArray would miss the
            // final ciphertext block.
            objCryptoStream.FlushFinalBlock();

            byte[] arrEncrypted = objMemoryStream.ToArray();
            objMemoryStream.Close();
            objCryptoStream.Close();


            return System.Convert.ToBase64String(arrEncrypted);
        }
        catch(System.Exception ex)
        {
            UnityEngine.Debug.Log(ex.Message);
        }

        return null;

    }
	
	/// <summary>
	/// This does the same as EncryptRJ256 but with an explicit key and IV, which Config uses for
	/// the save file. Failures log the full exception text rather than only its message.
	/// </summary>
	public static string EncryptRJ256FromKey(string prm_text_to_encrypt, string file_key, string file_iv)
	{
        try
        {
			string sToEncrypt = prm_text_to_encrypt;
			
			byte[] arrEncryptKey = System.Text.Encoding.UTF8.GetBytes(file_key);
			byte[] arrEncryptIV = System.Text.Encoding.UTF8.GetBytes(file_iv);
			
			ICryptoTransform objTransform = myRijndael.CreateEncryptor(arrEncryptKey, arrEncryptIV);
			
			MemoryStream objMemoryStream = new MemoryStream();
			CryptoStream objCryptoStream = new CryptoStream(objMemoryStream, objTransform, CryptoStreamMode.Write);
			
			byte[] arrToEncrypt = System.Text.Encoding.UTF8.GetBytes(sToEncrypt);
			objCryptoStream.Write(arrToEncrypt, 0, arrToEncrypt.Length);
			
			objCryptoStream.FlushFinalBlock();
			
			byte[] arrEncrypted = objMemoryStream.ToArray();
			objMemoryStream.Close();
			objCryptoStream.Close();
			
			
			return System.Convert.ToBase64String(arrEncrypted);
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.Log(ex.ToString());
            }
		
			return null;		
		}
		
		/// <summary>
		/// This is the inverse of EncryptRJ256FromKey and needs the same key and IV strings.
		/// </summary>
		public static string DecryptRJ256FromKey(string prm_text_to_decrypt, string file_key, string file_iv)
		{
            try
            {
			string sEncrytedText = prm_text_to_decrypt;
			
			byte[] arrEncryptKey = System.Text.Encoding.UTF8.GetBytes(file_key);
			byte[] arrEncryptIV = System.Text.Encoding.UTF8.GetBytes(file_iv);
			
			ICryptoTransform objTransform = myRijndael.CreateDecryptor(arrEncryptKey, arrEncryptIV);
			
			byte[] arrEncryptedText = System.Convert.FromBase64String(sEncrytedText);
			byte[] bytes = new byte[arrEncryptedText.Length];
			
			MemoryStream objMemoryStream = new MemoryStream(arrEncryptedText);
			CryptoStream objCryptoStream = new CryptoStream(objMemoryStream, objTransform, CryptoStreamMode.Read);
			
			objCryptoStream.Read(bytes, 0, bytes.Length);
			objMemoryStream.Close();
			objCryptoStream.Close();
			
			return System.Text.Encoding.UTF8.GetString(bytes).Replace("\0", string.Empty);
                }
                catch (System.Exception ex)
                {
                    UnityEngine.Debug.Log(ex.ToString());
                }

			return null;
        }
        /// <summary>
        /// The 20-byte SHA-1 digest of the UTF-8 text becomes 40 lowercase hex characters, because
        /// "x2" prints each byte as two digits (10 becomes "0a").
        /// </summary>
        public static string SHA1_HASH(string str)
    {
        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(str);

        // hash bytes
        SHA1 sha1 = new SHA1CryptoServiceProvider();
        byte[] hashBytes = sha1.ComputeHash(bytes);

        // Convert the hash bytes to a string (base 16)
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hashBytes.Length; i++)
        {
            sb.Append(hashBytes[i].ToString("x2"));
        }
        
        return sb.ToString();

    }
    /// <summary>
    /// There is no try here, so a null argument throws to the caller.
    /// </summary>
    public static string EncodeTo64(string toEncode)
    {
        byte[] toEncodeAsBytes = System.Text.Encoding.UTF8.GetBytes(toEncode);
        string returnValue = System.Convert.ToBase64String(toEncodeAsBytes);
        return returnValue;
    }

    /// <summary>
    /// Invalid base64 throws FormatException to the caller.
    /// </summary>
    public static string DecodeFrom64(string encodedData)
    {
        byte[] encodedDataAsBytes = System.Convert.FromBase64String(encodedData);
        string returnValue = System.Text.Encoding.UTF8.GetString(encodedDataAsBytes);
        return returnValue;
    }

    
}
