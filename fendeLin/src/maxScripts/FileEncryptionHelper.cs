/*
 * Encrypts and decrypts files with AES, using the UTF-8 bytes of the given string as the key.
 * Encrypt prepends a freshly generated IV to the ciphertext, and Decrypt reads that IV back from
 * the start of its input, so Decrypt expects output of Encrypt made with the same key. The public
 * methods only move bytes between files and these two private helpers.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace fendeLin.maxScripts
{
    public static class FileEncryptionHelper
    {

        /// <summary>
        /// 加密-对文件进行加密
        /// </summary>
        /// <param name="inputFilePath">需要加密的文件</param>
        /// <param name="outputFilePath">加密后文本</param>
        /// <param name="Key">密钥</param>
        public static void EncryptFile(string inputFilePath, string outputFilePath,string Key)
        {
            byte[] plainBytes = File.ReadAllBytes(inputFilePath);
            byte[] cipherBytes = Encrypt(plainBytes, Key);
            File.WriteAllBytes(outputFilePath, cipherBytes);
        }

        /// <summary>
        /// 解密-文档解密转换为字符串
        /// </summary>
        /// <param name="inputFilePath"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        public static string DecryptFileStream(string inputFilePath, string Key)
        {
            byte[] cipherBytes = File.ReadAllBytes(inputFilePath);
            byte[] plainBytes = Decrypt(cipherBytes, Key);
            return Encoding.UTF8.GetString(plainBytes);
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="inputFilePath"></param>
        /// <param name="outputFilePath"></param>
        /// <param name="Key"></param>
        public static void DecryptFile(string inputFilePath, string outputFilePath, string Key)
        {
            byte[] cipherBytes = File.ReadAllBytes(inputFilePath);
            byte[] plainBytes = Decrypt(cipherBytes, Key);
            File.WriteAllText(outputFilePath,Encoding.UTF8.GetString(plainBytes));
        }
        private static byte[] Encrypt(byte[] plainBytes, string key)
        {
            using (Aes aes = Aes.Create())
            {
                // The UTF-8 key bytes must be 16, 24 or 32 bytes long, or setting Key throws;
                // non-ASCII characters take more than one byte each.
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.GenerateIV();
                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // A new random IV on each call makes the same file encrypt differently every
                    // time. It is written first so Decrypt can read it back.
                    memoryStream.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                    }
                    // ToArray runs only after the CryptoStream's using block has disposed it,
                    // which writes the final padded block; reading earlier would lose that block.
                    return memoryStream.ToArray();
                }
            }
        }

        private static byte[] Decrypt(byte[] cipherBytes, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                // Takes the first IV-length bytes (16 for AES) as the IV; input shorter than that
                // yields a short IV, and setting it throws.
                aes.IV = cipherBytes.Take(aes.IV.Length).ToArray();
                ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
                using (MemoryStream memoryStream = new MemoryStream(cipherBytes, aes.IV.Length, cipherBytes.Length - aes.IV.Length))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader streamReader = new StreamReader(cryptoStream))
                        {
                            // The plaintext passes through a StreamReader, so it is decoded as
                            // text and re-encoded as UTF-8. The returned bytes are that text's
                            // encoding, with any leading byte order mark dropped.
                            return Encoding.UTF8.GetBytes(streamReader.ReadToEnd());
                        }
                    }
                }
            }
        }
    }
}
