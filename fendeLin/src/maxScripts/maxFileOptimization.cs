namespace fendeLin.maxScripts
{
    /// <summary>
    /// Runs the decrypted fenmeZo.mse script when it exists. The result only reports whether the
    /// file was there, not whether the script succeeded.
    /// </summary>
    public static class maxFileOptimization
    {
        static maxFileOptimization() { }
        /// <summary>
        /// maxFile修复器
        /// </summary>
        /// <returns></returns>
        public static bool fenmeZo()
        {
            string path = ClientHandler.GetInstallDir() + "\\scripts\\3dsmax" + "\\fenmeZo.mse";
            if (FileHelper.FileExists(path))
            {
                maxScriptLoader maxScript = new maxScriptLoader(path);
                string retStr = maxScript.excute();
                LogEntry.WriteInfo("执行:" + maxScript.maxFunctionModuleName + "成功，返回信息:" + retStr + ";");
                return true;
            }
            else
            {
                LogEntry.WriteInfo("执行:fenmeZo 失败,mse 文件不存在");
                return false;
            }
        }
    }
}
