/*
 * Reads and writes key/value pairs in one INI file in the user's roaming application data folder,
 * using the Win32 profile-string functions. The constructor fixes the file path and creates an
 * empty file when there is none, so it must run before either method.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace VELTATIA.Utils
{
    public class IniFilesOperator
    {
        public string path;

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string defVal, StringBuilder strBuilder, int size, string filePath);

        public IniFilesOperator()
        {
            string folderpath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\vipvraycloud\IniFile.ini";
            if (!File.Exists(folderpath))
            {
                // File.Create does not create folders, so the vipvraycloud folder must already
                // exist. The returned stream is closed at once so the Win32 calls can open the
                // file.
                File.Create(folderpath).Close();
            }
            path = folderpath;
        }

        /// <summary>
        /// 写入ini文件路径
        /// </summary>
        /// <param name="Section">段</param>
        /// <param name="Key">键</param>
        /// <param name="value">值</param>
        public void IniWritevalue(string Section, string Key, string value)
        {
            WritePrivateProfileString(Section, Key, value, this.path);
        }

        /// <summary>
        /// 读出ini文件路径
        /// </summary>
        /// <param name="Section">段</param>
        /// <param name="Key">键</param>
        /// <returns></returns>
        public string IniReadvalue(string Section, string Key)
        {
            // A value longer than 254 characters is cut to fit the 255-character buffer. A missing
            // section or key yields the empty default.
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(Section, Key, "", temp, 255, this.path);
            return temp.ToString();
        }
    }
}
