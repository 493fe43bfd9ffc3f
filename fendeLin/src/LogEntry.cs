/*
 * Appends timestamped messages to a daily text file under the ProgramData folder. The file is
 * named year-month-day with no zero padding plus "_fendeLin.txt". The static constructor runs
 * once, before first use: it creates the folder, and if today's file is over 10 MB it renames the
 * file and starts a new empty one. After that, file size is not checked again. Each write opens
 * the file in append mode, writes, and closes it again, so no handle is held between calls.
 * Exceptions go to a separate daily error log.
 */
using System;
using System.IO;

namespace fendeLin
{
    /// <summary>
    ///     Class that provides functionality to write message entries with date time and message  to a log file. </summary>

    public class LogEntry
    {
        //日志文件路径
        public static string logPath;

        /// <summary>
        /// Any exception in here, such as failing to create the folder, becomes a
        /// TypeInitializationException, and every later LogEntry call fails as well.
        /// </summary>
        static LogEntry()
        {
            // If ProgramData is unset, this is null and the concatenation yields a path starting
            // at the current drive's root.
            string programData = Environment.GetEnvironmentVariable("ProgramData");
            string pathTemp = programData + @"\CUDATEC\RC\VELTATIA";
            DirectoryInfo logDir = new DirectoryInfo(pathTemp);
            if (!logDir.Exists)
            {
                logDir.Create();
            }
            logPath = pathTemp;


            //check log.txt file size here
            var fileName = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Day.ToString() + "_fendeLin.txt";
            var fullName = Path.Combine(logPath, fileName);
            // Only the file for the day the type loads is size-checked, and only once per process.
            if (File.Exists(fullName))
            {
                // 10485760 bytes is 10 × 1024 × 1024, i.e. 10 MiB.
                if (new FileInfo(fullName).Length > 10485760)//10M
                {
                    // The old file is renamed by time of day, with ':' replaced because file names
                    // cannot contain it. For example, 14:05:09.1234567 becomes
                    // "14-05-09.1234567_fendeLin.txt".
                    File.Move(fullName, Path.Combine(logPath, DateTime.Now.TimeOfDay.ToString().Replace(':', '-') + "_fendeLin.txt"));
                    // The empty replacement is created and its handle released at once, so later
                    // appends can open it.
                    File.Create(fullName).Dispose();

                }
            }
            else
            {
                File.Create(fullName).Dispose();
            }
        }

        /// <summary>
        ///     Writes the information to a text file along with time stampe.</summary>
        /// <param name="inputMessage">
        ///     Message to Be added The log file</param>
        public static void WriteInfo(string inputMessage)
        {
            Console.WriteLine(inputMessage);
            // The name is recomputed on every call, so messages after midnight go to a new day's
            // file. Append mode creates that file if needed.
            var fileName = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Day.ToString() + "_fendeLin.txt";
            var fullName = Path.Combine(logPath, fileName);

            using (StreamWriter logEntry = new StreamWriter(fullName, true))
            {
                logEntry.BaseStream.Seek(0, SeekOrigin.End);
                logEntry.Write("Max XGT Log Entry : ");
                logEntry.Write("{0} {1} :", DateTime.Now.ToLongTimeString(), DateTime.Now.ToLongDateString());//only time &dare
                // The terminator written is "\n\r", a line feed followed by a carriage return.
                logEntry.Write(inputMessage + "\n\r");
                logEntry.Flush();
                logEntry.Close();
            }
        }

        /// <summary>
        /// Same file as WriteInfo, but with no console echo, and the timestamp on its own line
        /// before the "HTTP INFO:" text.
        /// </summary>
        public static void WriteHTTPInfo(string inputMessage)
        {
            var fileName = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Day.ToString() + "_fendeLin.txt";
            var fullName = Path.Combine(logPath, fileName);

            using (StreamWriter logEntry = new StreamWriter(fullName, true))
            {
                logEntry.BaseStream.Seek(0, SeekOrigin.End);
                logEntry.Write("\n\rLog Entry : ");
                logEntry.Write("{0} {1} \n\r", DateTime.Now.ToLongTimeString(), DateTime.Now.ToLongDateString());
                logEntry.Write("HTTP INFO: " + inputMessage + "\n\r");
                logEntry.Flush();
                logEntry.Close();
            }
        }
        /// <summary>
        /// Same layout as WriteHTTPInfo, with an "HTTP ERROR:" label.
        /// </summary>
        public static void WriteHTTPError(string inputMessage)
        {
            var fileName = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Day.ToString() + "_fendeLin.txt";
            var fullName = Path.Combine(logPath, fileName);

            using (StreamWriter logEntry = new StreamWriter(fullName, true))
            {
                logEntry.BaseStream.Seek(0, SeekOrigin.End);
                logEntry.Write("\n\rLog Entry : ");
                logEntry.Write("{0} {1} \n\r", DateTime.Now.ToLongTimeString(), DateTime.Now.ToLongDateString());
                logEntry.Write("HTTP ERROR: " + inputMessage + "\n\r");
                logEntry.Flush();
                logEntry.Close();
            }
        }

        /// <summary>
        /// Exceptions go to a separate "_fendeLinErr.log" per day. The size check in the static
        /// constructor never applies to this file.
        /// </summary>
        public static void WriteLogTxt(Exception ex)
        {
            var fileName = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Day.ToString() + "_fendeLinErr.log";
            var fullName = Path.Combine(logPath, fileName);
            FileInfo logFile = new FileInfo(fullName);
            // The file is created empty first when missing; the append writer below would also
            // create it.
            if (!logFile.Exists)
            {
                using (FileStream fs = File.Create(fullName)) { fs.Close(); }
                logFile = new FileInfo(fullName);
            }
            StreamWriter sw = new StreamWriter(fullName, true);
            sw.WriteLine("当前时间：" + DateTime.Now.ToString());
            sw.WriteLine("异常信息：" + ex.Message);
            sw.WriteLine("异常对象：" + ex.Source);
            sw.WriteLine("调用堆栈：\n" + ex.StackTrace.Trim());
            // TargetSite is the method that threw the exception.
            sw.WriteLine("触发方法：" + ex.TargetSite);
            sw.WriteLine();
            sw.Close();
        }
    }
}
