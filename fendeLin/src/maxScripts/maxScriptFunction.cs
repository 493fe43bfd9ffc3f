/*
 * Static helpers that send fixed MaxScript snippets to the running 3ds Max through maxSDKHandler
 * and return what the host replies. They read facts about the installed Max and the open scene,
 * open a URL outside Max, or save a copy of the scene into a new task folder. Each helper depends
 * on a prior successful maxSDKHandler.init: before that, string queries return null and the gamma
 * query returns 0. Only SaveMaxFile parses its reply, splitting a pipe-separated string into a
 * maxSaver.
 */
using System;
using System.Security.Policy;

namespace fendeLin.maxScripts
{
    /// <summary>
    /// Has no instance members; every method is static and holds no state between calls.
    /// </summary>
    public class maxScriptFunction
    {
        /// <summary>
        /// 获取3dmax版本
        /// </summary>
        /// <returns>
        /// 例如 3ds max 2021
        /// </returns>
        public static string GetMaxVersion()
        {
            // Only the first max_version_() call builds the result. This gives "3ds Max 20" plus
            // the first two digits of release minus 2000.
            string maxScript = @"fn max_version_ =
                    (
	                    max_version=""""
	                    MAX_RELEASE=(maxVersion())[1] 
	                    string_MAX_RELEASE = (MAX_RELEASE - 2000 ) as string
	                    versionNumb = string_MAX_RELEASE[1]+ string_MAX_RELEASE[2]
	                    max_version = ""3ds Max 20"" + versionNumb
	                    max_version;
                    )
                    max_version_()

                    fn max_version_int = 
                    (
	                    MAX_RELEASE=(maxVersion())[1] 
	                    string_MAX_RELEASE = (MAX_RELEASE - 2000 ) as string
	                    versionNumb = string_MAX_RELEASE[1]+ string_MAX_RELEASE[2]
	                    max_version_int = (""20"" + versionNumb) as integer
	                    max_version_int
	
                    )
                    max_version_()";
            // Example: a release value of 23000 minus 2000 gives "21000", whose first two
            // characters are "21", so the reply is "3ds Max 2021".
            string ret = maxSDKHandler.ExecuteStringMaxscriptQuery(maxScript);
            return ret;
        }
        /// <summary>
        /// 使用外部浏览器打开某个链接
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string JumpUtlByMax( string url)
        {
            // Embedded quotes are percent-encoded, so the URL stays a single argument to "start".
            // The empty "" is the window title.
            string dosString = "start \"\" \"" + (url ?? "").Replace("\"", "%22") + "\"";
            // Backslashes and quotes are escaped so the command survives as a MaxScript string
            // literal.
            string hiddenDOSCommand = "HiddenDOSCommand(\"" + dosString.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\")";
            // Example: C:\a b.html becomes start "" "C:\a b.html", which is then wrapped as
            // HiddenDOSCommand("start \"\" \"C:\\a b.html\"") and run hidden.
            maxSDKHandler.ExecuteStringMaxscriptQuery(hiddenDOSCommand);
            // Always returns null. The query's return value is ignored.
            return null;
        }

        /// <summary>
        /// 获得当前Max工程任务名称
        /// </summary>
        /// <returns>
        /// 例如,task-name.max 返回task-name
        /// </returns>
        public static string GetRenderJobName()
        {
            string maxScript = @"fn _GetMaxJobName  =
            (
                return maxfilename
            );_GetMaxJobName();";
            // The reply is MaxScript's maxfilename as it stands; this method strips no extension.
            string ret = maxSDKHandler.ExecuteStringMaxscriptQuery(maxScript);
            return ret;
        }
        public static float GetRenderGamma()
        {
            string maxScript = @"fn _GetMaxGamma  =
            (
                if IDisplayGamma == undefined then(return -1)
                if(IDisplayGamma.colorCorrectionMode == #gamma)then
                (
                    gammaValue = displaygamma;

                )else
                (
                    gammaValue = -1;
                )
                return gammaValue;
            );_GetMaxGamma();";
            // The script returns -1 when display gamma is unavailable or the color-correction mode
            // is not gamma. A reply of 0 instead means the query never ran because init had not
            // succeeded.
            float ret = maxSDKHandler.ExecuteFloatMaxscriptQuery(maxScript);
            return ret;
        }
        public static string GetOpendMaxFilePath()
        {
            string maxScript = @"fn _GetOpendMaxFilePath  =
            (
                return (maxfilepath+ maxfilename);
            );_GetOpendMaxFilePath();";
            // The script joins the directory and the file name directly, without adding a
            // separator of its own.
            string ret = maxSDKHandler.ExecuteStringMaxscriptQuery(maxScript);
            return ret;
        }

        /// <summary>
        /// 获取当前max的渲染器名称
        /// </summary>
        /// <returns>
        /// 例如，VRay.renderer.V_ray_4_x_64bit
        /// </returns>
        public static string GetRendererString()
        {
            string maxScript = @"fn _GetMacylaFen  =
            (
                return (classof renderers.current) as string;
            );_GetMacylaFen();";
            // The renderer's class is converted to text, so the reply is a class name and not a
            // renderer object.
            string ret = maxSDKHandler.ExecuteStringMaxscriptQuery(maxScript);
            return ret;
        }
        /// <summary>
        /// 获取当前max版本Service Pack
        /// </summary>
        /// <returns>
        /// 例如:3DSMAX_SERVICE_PACK=3
        /// </returns>
        public static string GetMaxSpVer() 
        {
            string maxScript = @"fn _GetMaxSPVersion  =
            (
 
              try(
                    ver = GetFileVersion (getDir #maxRoot + ""\\3dsmax.exe"")
                    a = filterString ver "",""
                    b = a[2] as integer
                    b = ""3DSMAX_SERVICE_PACK=""+b as string
              )catch(
                    b = ""3DSMAX_SERVICE_PACK=0""
                    print(""get sp ver err."")
              )
              return b
            );_GetMaxSPVersion();";
            // The script takes the second comma-separated field of 3dsmax.exe's file version as
            // the pack number. Any failure in that lookup also yields 3DSMAX_SERVICE_PACK=0, so a
            // 0 cannot be told apart from pack zero.
            string ret = maxSDKHandler.ExecuteStringMaxscriptQuery(maxScript);
            return ret;
        }

        /// <summary>
        /// The script returns "state|msg|targetPath", or "state|msg" when the configured save path
        /// does not exist.
        /// </summary>
        public static maxSaver SaveMaxFile()
        {
            // The script uses maxSavePath from config.ini under %APPDATA% as the root if that
            // value is set, and %LOCALAPPDATA% otherwise. It makes a subfolder named after the
            // scene file, with trailing dots dropped and runs of spaces collapsed. If any existing
            // folder already starts with that name, an underscore and timeStamp() are appended, so
            // Room.max with a Room folder present saves to Room_<timeStamp>\Room.max. Any file
            // with the same name there is deleted, and the scene is saved with useNewFile:false.
            string maxScript = @"


fn _SaveMaxFile  =
(   
    fn createTaskFolder copyRootPath =
    (
        fn getTackNum copyRootPath str =
        ( 
            sameTaskNum=0
            dir_array = GetDirectories (copyRootPath+""/*"")
            for d in dir_array do
            (
                if(matchPattern d pattern:str) then (sameTaskNum=sameTaskNum+1)
            )
            sameTaskNum
        )
        maxName = getFilenameFile maxFileName
        --去除文件中的最后一位‘.’
        fn coun maxTempName= 
        (
            countSign = 0;
            for i=maxTempName.count to 1 by -1
            do(
                if(maxTempName[i] != ""."")
                then(
                    countSign = i
                    return countSign;
                )
            )
        )
        if(maxName[maxName.count] == ""."")
        then(maxName = substring maxName 1 (coun maxName))
        str=""""
        if((findString maxName "" "") != undefined)
        then(
            arr=filterString maxName "" ""
            for i=1 to arr.count
            do(
                str=str+arr[i]
                if(i!=arr.count)
                then(
                    str = str + "" ""
                )
            )
            maxName = str
        )
        str=copyRootPath+""\\""+maxName+""*\\""
        taskNum=getTackNum copyRootPath str --相同前缀文件名计数
        newTaskStr=""""
        if(taskNum==0)
        then(
            newTaskStr=copyRootPath + ""\\"" + maxName
        )else(
            newTaskStr=copyRootPath + ""\\"" + maxName + ""_"" + (timeStamp() as string)
        )
        makeDir newTaskStr
        return newTaskStr
    )

    state = 0
    msg = """"
    appdataPath = systemTools.getEnvVariable ""appdata"";
    iniFilePath = appdataPath + ""/TorsaVio/AllUser/config.ini""
    saveMaxPath = getINISetting iniFilePath ""plugin"" ""maxSavePath""
    print(""save max ini value:""+(saveMaxPath as string))
    if saveMaxPath != """" then
    (
        if doesFileExist saveMaxPath then
        (
            copyRootPath = saveMaxPath
        )
        else(msg=""存取Max路径不存在:""+(saveMaxPath as string);returnMsg = (state as string) + ""|"" + msg; return returnMsg)
    )else
    (
        try(copyRootPath = systemTools.getEnvVariable ""localappdata"";)catch(copyRootPath=@""C:\temp"")

    )
    try(newFilePath=createTaskFolder copyRootPath )catch(newFilePath="""")
    targetPath = """"
    isCopy = false
    if(newFilePath !="""")
    then
    (
        
        targetPath = newFilePath+""\\""+(maxFileName);
        if(doesFileExist targetPath) --为了保证拷贝成功，删除已经存在的文件
        then(
            deleteFile targetPath
            
        )
        isCopy = savemaxFile targetPath useNewFile:false quiet:true 
        if(isCopy) then
        (
            msg = ""另存max成功。"";
            state = 1;
            
        )else(
            msg=""另存max失败。"";
        )
    )
    returnMsg = (state as string) + ""|"" + msg + ""|"" + targetPath;
    return returnMsg;
    
);_SaveMaxFile();";
            // Before a successful init this returns null, and the Split below then throws
            // NullReferenceException.
            string ret = maxSDKHandler.ExecuteStringMaxscriptQuery(maxScript);
            maxSaver s = new maxSaver();
            // A '|' inside the message or path changes the part count, which lands in the
            // unknown-error branch. A non-numeric first field makes int.Parse throw.
            string[] maxSaveArr = ret.Split('|');
            // Three parts come from the normal end of the script, including a failed save with
            // state 0 and an empty targetPath. Two parts come only from the branch where the
            // configured save path is missing.
            if(maxSaveArr.Length==3)
            {
                s.state = int.Parse(maxSaveArr[0]);
                s.msg = maxSaveArr[1];
                s.targetPath = maxSaveArr[2];
            }else if (maxSaveArr.Length == 2)
            {
                s.state = int.Parse(maxSaveArr[0]);
                s.msg = maxSaveArr[1];
                s.targetPath = null;
            }
            else
            {
                // Any other count is reported as state 0 with a generic message, including the
                // single part from an empty reply.
                s.state = 0;
                s.msg = "未知Max另存为异常。";
                s.targetPath = null;
            }
            return s;
        }
    }
}
