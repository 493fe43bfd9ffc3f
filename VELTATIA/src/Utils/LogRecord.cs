/*
 * Appends timestamped text to a log file named after the current day, in a VrayCloudRendering
 * folder under the common application data folder. The constructor creates the folder, sets the
 * shared static logPath and makes sure today's file exists, moving the file aside once it passes
 * 10 MB. The static write methods read logPath, so an instance must be created before any of them
 * is called. WriteInfo, WriteHTTPInfo and WriteHTTPError differ only in the prefix before the
 * message. WriteLogTxt writes exception details to a separate .txt file.
 */
using System;
using System.IO;

namespace VELTATIA.Utils
{
    public class LogRecord
    {
        public static string logPath;

        public LogRecord()
        {
            string strAppDevDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string logFileDir = strAppDevDataPath + @"\VrayCloudRendering";
            DirectoryInfo folder = new DirectoryInfo(logFileDir);
            // Creating the Logs subfolder also creates its parent. The day files go into the
            // parent, because logPath is set to logFileDir.
            Directory.CreateDirectory(@logFileDir + "\\Logs");

            logPath = logFileDir;
            // Month and day are not zero-padded, so a single-digit month gives "-3-" rather than
            // "-03-". The write methods build the same name.
            string fileName = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" +
                              DateTime.Now.Day.ToString() + ".log"; //设置文件名称 用来判断当前要创建的文件是否已经创建
            string path = Path.Combine(logPath, fileName); //日志文件路径
            if (File.Exists(path))
            {
                // 10485760 bytes is 10 MB. The full file is moved into the process's current
                // directory under a name built from the time of day, with ':' replaced by '-'
                // because Windows file names cannot hold a colon. An empty file then takes its
                // place.
                if (new FileInfo(path).Length > 10485760)
                {
                    File.Move(path, Path.Combine(Directory.GetCurrentDirectory(), DateTime.Now.TimeOfDay.ToString().Replace(':', '-') + "-max中文已汉化日志.txt"));
                    File.Create(path).Dispose();
                }
            }
            else
            {
                File.Create(path).Dispose(); //创建文件
            }
        }

        /// <summary>
        /// 写入记录信息
        /// </summary>
        /// <param name="inputMessage">写入的字符串</param>
        public static void WriteInfo(string inputMessage)
        {
            string fileName = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" +
                              DateTime.Now.Day.ToString() + ".log"; //设置文件名称
            // logPath stays null until the constructor has run, and Path.Combine throws on null.
            string path = Path.Combine(logPath, fileName); //日志文件路径

            // Append mode creates the file if the day has changed since the constructor ran. Each
            // entry starts on a new line with the time, the long date and the message.
            using (StreamWriter sw = new StreamWriter(path, true))
            {
                sw.BaseStream.Seek(0, SeekOrigin.End); //将文本指针设置到文件末尾
                sw.Write(Environment.NewLine + ">> ");
                sw.Write("{0} {1} ==>", DateTime.Now.ToLongTimeString(), DateTime.Now.ToLongDateString());
                sw.Write(inputMessage + " ==>………………");
                sw.Flush(); //清理文件缓存
                sw.Close(); //关闭写入流
            }
        }

        /// <summary>
        /// 写入记录信息
        /// </summary>
        /// <param name="inputMessage">写入的字符串</param>
        public static void WriteHTTPInfo(string inputMessage)
        {
            string fileName = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" +
                              DateTime.Now.Day.ToString() + ".log"; //设置文件名称
            string path = Path.Combine(logPath, fileName); //日志文件路径

            using (StreamWriter sw = new StreamWriter(path, true))
            {
                sw.BaseStream.Seek(0, SeekOrigin.End); //将文本指针设置到文件末尾
                sw.Write(Environment.NewLine + ">> ");
                sw.Write("{0} {1} ==>", DateTime.Now.ToLongTimeString(), DateTime.Now.ToLongDateString());
                sw.Write("请求成功 ：" + inputMessage + " ==>………………");
                sw.Flush(); //清理文件缓存
                sw.Close(); //关闭写入流
            }
        }

        /// <summary>
        /// 写入记录信息
        /// </summary>
        /// <param name="inputMessage">写入的字符串</param>
        public static void WriteHTTPError(string inputMessage)
        {
            string fileName = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" +
                              DateTime.Now.Day.ToString() + ".log"; //设置文件名称
            string path = Path.Combine(logPath, fileName); //日志文件路径

            using (StreamWriter sw = new StreamWriter(path, true))
            {
                sw.BaseStream.Seek(0, SeekOrigin.End); //将文本指针设置到文件末尾
                sw.Write(Environment.NewLine + ">> ");
                sw.Write("{0} {1} ==>", DateTime.Now.ToLongTimeString(), DateTime.Now.ToLongDateString());
                sw.Write("请求失败 原因 ：" + inputMessage + " ==>………………");
                sw.Flush(); //清理文件缓存
                sw.Close(); //关闭写入流
            }
        }

        ///<summary>
        /// 记录system层日志
        ///<summary>
        public static void WriteLogTxt(Exception ex)
        {
            string dics = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" +
                          DateTime.Now.Day.ToString() + ".txt"; //设置文件名称
            string path = Path.Combine(logPath, dics); //日志文件路径

            // The name is the same date pattern with a .txt extension, kept apart from the .log
            // file that the other methods write.
            FileInfo file = new FileInfo(path);
            if (!file.Exists)
            {
                FileStream f = File.Create(path);
                f.Close();
                file = new FileInfo(path);
            }

            // Each exception is written as five labelled lines followed by a blank line. Append
            // mode keeps earlier entries.
            StreamWriter sw = new StreamWriter(path, true);
            sw.WriteLine("记录时间：" + DateTime.Now.ToString());
            sw.WriteLine("错误信息：" + ex.Message);
            sw.WriteLine("出错的文件: " + ex.Source);
            sw.WriteLine("错误追踪: " + ex.StackTrace.Trim());
            sw.WriteLine("发生错误的类和方法: " + ex.TargetSite);
            sw.WriteLine();
            sw.Close();
        }
    }
}
