/*
 * Round-trips a script containing non-ASCII text through FileEncryptionHelper: it encrypts a file,
 * checks that the bytes changed, decrypts both to a string and to a file, and requires a wrong key
 * to fail.
 */
using System.IO;
using System.Security.Cryptography;
using fendeLin.maxScripts;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The .mse format: AES, the IV first, then the encrypted script.
    /// </summary>
    public class ScriptFileTests
    {
        const string Key = "KEY_PLACEHOLDER_0123456789ABCDEF";

        [Fact]
        public void EncryptedScriptDecryptsToItsText()
        {
            // A fresh random temp directory keeps runs from colliding over the same file names.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string plain = Path.Combine(dir, "plain.ms"), mse = Path.Combine(dir, "parserfile.mse"), back = Path.Combine(dir, "back.ms");
            File.WriteAllText(plain, "fn parserFile = (print \"相机\")");

            FileEncryptionHelper.EncryptFile(plain, mse, Key);
            Assert.NotEqual(File.ReadAllBytes(plain), File.ReadAllBytes(mse));
            Assert.Equal("fn parserFile = (print \"相机\")", FileEncryptionHelper.DecryptFileStream(mse, Key));
            FileEncryptionHelper.DecryptFile(mse, back, Key);
            Assert.Equal(File.ReadAllText(plain), File.ReadAllText(back));

            // A different key of the same length must raise a CryptographicException instead of
            // returning any text.
            Assert.ThrowsAny<CryptographicException>(() => FileEncryptionHelper.DecryptFileStream(mse, "0123456789ABCDEF0123456789ABCDEF"));
        }
    }
}
