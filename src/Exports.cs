/*
 * Decrypts Base64 AES-CBC text for a COM caller and offers password-based byte encryption.
 * Exports.GetClass hands out a Provider through IProvider. Its string DecryptAES256 checks the
 * caller's secretKey first, then builds a decryptor from the static KEY and IV with
 * AesDecryptTransfrom and returns the result as UTF-8 text. The byte[] pair derives its key and IV
 * from a password and the shared SALT, so EncryptAES256 output comes back only through the byte[]
 * DecryptAES256 with the same password.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Runtime.InteropServices;

namespace PelteRen
{
    public static class Exports
    {
        /// <summary>
        /// Each call creates a new Provider and marshals it out as a COM interface pointer.
        /// </summary>
        public static void GetClass([MarshalAs(UnmanagedType.Interface)] out IProvider pInterface)
        {
            pInterface = new Provider();
        }
    }
    /// <summary>
    /// Because the interface is IUnknown-based, callers bind through the vtable, so the method
    /// order here must match what native callers expect.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IProvider
    {
        string DecryptAES256(
            [System.Runtime.InteropServices.In] string secretKey,
            [System.Runtime.InteropServices.In] string encrypted);
    }
    public class Provider : IProvider
    {
        /// <summary>
        /// KEY and IV feed only the string DecryptAES256; SALT feeds both byte[] methods, so
        /// changing it stops earlier ciphertext from decrypting.
        /// </summary>
        static readonly string KEY = "KEY_PLACEHOLDER_0123456789ABCDEF";
        static readonly string IV = "IV_PLACEHOLDER__";	//초기화 백터, 16바이트 배열
        static readonly byte[] SALT = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        public string DecryptAES256(string secretKey, string encrypted)
        {
            // A wrong secretKey returns "" rather than throwing, so the caller cannot tell it
            // apart from ciphertext that decrypts to empty text.
            if (secretKey != "SECRET_KEY_PLACEHOLDER")
            {
                return "";
            }
            ICryptoTransform decryptor = AesDecryptTransfrom(KEY, IV);
            // Bad Base64 throws FormatException, and ciphertext with the wrong key or padding
            // throws CryptographicException from TransformFinalBlock.
            var inputBytes = Convert.FromBase64String(encrypted);
            return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(inputBytes, 0, inputBytes.Length));
        }
        
        /// <summary>
        /// Its settings must match AesDecryptTransfrom exactly for its output to decrypt.
        /// </summary>
        public static ICryptoTransform AesEnryptTransfrom(string key, string iv)
        {
            byte[] zeroIv = new byte[16];                   //16바이트 배열 생성(128비트)
            for (int i = 0; i < zeroIv.Length; i++)         //16바이트 배열 0으로 초기화   
            {
                zeroIv[i] = 0x00;
            }

            using (SymmetricAlgorithm aes = new RijndaelManaged())
            {
                // The key's UTF-8 bytes must total 16, 24 or 32, for example 32 ASCII characters
                // for AES-256, or this assignment throws.
                aes.Key = Encoding.UTF8.GetBytes(key);          //Encoding.UTF8.GetBytes(key)은 문자열을 바이트로 변환
                // An empty iv selects the zero block; any other iv must encode to exactly 16
                // bytes.
                aes.IV = iv.Length > 0 ? Encoding.UTF8.GetBytes(iv) : zeroIv;   //초기화 백터, 16바이트(128비트)
                aes.Mode = CipherMode.CBC;      //대칭형 블록암호화 방법 (CBS, ECB, CRT, CFB, OFB)
                aes.Padding = PaddingMode.PKCS7;//패딩 방식 (Zeros, ANSIX923 ISO10126, PKCS7)

                return aes.CreateEncryptor();   //운영 블럭 생성
            }
        }
        /// 복호화
        public static ICryptoTransform AesDecryptTransfrom(string key, string iv)
        {
            byte[] zeroIv = new byte[16];                   //16바이트 배열 생성(128비트)
            for (int i = 0; i < zeroIv.Length; i++)         //16바이트 배열 0으로 초기화   
            {
                zeroIv[i] = 0x00;
            }

            using (SymmetricAlgorithm aes = new RijndaelManaged())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);          //Encoding.UTF8.GetBytes(key)은 문자열을 바이트로 변환
                aes.IV = iv.Length > 0 ? Encoding.UTF8.GetBytes(iv) : zeroIv;   //초기화 백터, 16바이트(128비트)
                aes.Mode = CipherMode.CBC;      //대칭형 블록암호화 방법 (CBS, ECB, CRT, CFB, OFB)
                aes.Padding = PaddingMode.PKCS7;//패딩 방식 (Zeros, ANSIX923 ISO10126, PKCS7)

                return aes.CreateDecryptor();   //운영 블럭 생성
            }
        }

        /// 암호화
        public static byte[] EncryptAES256(byte[] plain, string password)
        {
            using (Rijndael aes = Rijndael.Create())
            using (var pdb = new Rfc2898DeriveBytes(password, SALT))
            {
                // Key and IV come from one derived stream in order, so the first 32 bytes go to
                // the key and the next 16 to the IV.
                aes.Key = pdb.GetBytes(32);
                aes.IV = pdb.GetBytes(16);
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(plain, 0, plain.Length);
                        // Close writes the final padded block into ms, so ToArray must come after
                        // it.
                        cs.Close();
                        return ms.ToArray();
                    }
                }
            }
        }

        /// 복호화
        public static byte[] DecryptAES256(byte[] cipher, string password)
        {
            using (Rijndael aes = Rijndael.Create())
            using (var pdb = new Rfc2898DeriveBytes(password, SALT))
            {
                aes.Key = pdb.GetBytes(32);
                aes.IV = pdb.GetBytes(16);
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(cipher, 0, cipher.Length);
                        // Here Close strips the padding and throws CryptographicException when the
                        // password is wrong.
                        cs.Close();
                        return ms.ToArray();
                    }
                }
            }
        }
    }
}
