/*
 * Thin static wrappers over System.IO file and path calls.
 */
using System.IO;


namespace fendeLin.maxScripts
{
    public class FileHelper
    {
        public static bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }
        public static string GetFileNameWithoutExtension (string filePath) {
            return Path.GetFileNameWithoutExtension(filePath);
        }
        public static string ReadFile(string filePath)
        {
            return File.ReadAllText(filePath);
        }
        public static string GetFileDir(string filePath)
        {
            return Path.GetDirectoryName(filePath);
        }
        /// <summary>
        /// Returns 0 for a missing file as well as an empty one, so callers cannot tell them apart
        /// by size.
        /// </summary>
        public static long GetFileSize(string filepath)
        {
            if (FileExists(filepath))
            {
                FileInfo fi = new FileInfo(filepath);
                long ss = fi.Length;
                return ss;
            }
            return 0;
        }
    }
}
