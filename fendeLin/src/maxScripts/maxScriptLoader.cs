/*
 * Loads an encrypted MaxScript file and runs it through maxSDKHandler. The constructor decrypts
 * the file into msContent and takes maxFunctionModuleName from the file name. excute runs that
 * content, while the query methods run whatever script text they are given and ignore the loaded
 * file.
 */
namespace fendeLin.maxScripts
{
    public class maxScriptLoader
    {
        public string maxScriptPath { get; set; }

        private protected string msContent;
        public string maxFunctionModuleName;
        public maxScriptLoader(string maxScriptPath) 
        {
            this.maxScriptPath = maxScriptPath;
            // When the file is missing, msContent and maxFunctionModuleName stay null, and excute
            // passes the null content on.
            if (FileHelper.FileExists(maxScriptPath)) 
            {
                this.msContent = maxSDKHandler.DecryptMSbin(maxScriptPath);

                LogEntry.WriteInfo("加载MaxScript文件:"+maxScriptPath);
                this.maxFunctionModuleName = FileHelper.GetFileNameWithoutExtension(maxScriptPath);
                LogEntry.WriteInfo("MaxScript:" + maxScriptPath + "脚本加载完成.");
            }
            else
            {
                LogEntry.WriteInfo("未找到MaxScript文件:"+ maxScriptPath);
            }
        }
        public string excute()
        {
            string ret = maxSDKHandler.ExecuteMaxscriptCommand(this.msContent);
            return ret;
        }
        public string ExecuteStringMaxscriptQuery(string ms)
        { 
            string ret = maxSDKHandler.ExecuteStringMaxscriptQuery(ms);
            return ret;
        }
        public int ExecuteIntMaxscriptQuery(string ms)
        {
            int res = maxSDKHandler.ExecuteIntMaxscriptQuery(ms);
            return res;
        }
        public float ExecuteFloatMaxscriptQuery(string ms)
        {
            float res = maxSDKHandler.ExecuteFloatMaxscriptQuery(ms);
            return res;
        }
    }
}
