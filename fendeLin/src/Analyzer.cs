/*
 * Reads render-job settings from the open 3ds Max scene by running short MaxScript snippets
 * through a maxScriptLoader built on parserfile.mse, then parsing the strings, ints and floats
 * they return. Resolve picks the engine by number (1 VRay, 2 Corona), calls InitVRayData or
 * InitCoronaData to rebuild the static vrParamInfo or crParamInfo from scratch, and logs the
 * result as JSON. Every query method except GetCameras first calls initParserMs, which replaces
 * the shared parserMSObject with a freshly loaded script. GetCameras relies on an earlier call
 * having loaded it. SetRenderOutput belongs after Resolve, because it picks the object to update
 * by whether that object's outputFile was set.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Reflection;
using fendeLin.maxScripts;
using System.Xml;
using Microsoft.Win32;


namespace fendeLin
{
    public static class analyzer
    {

        /// <summary>
        /// 3dsMax 的 Vray 渲染器解析参数信息
        /// </summary>
        public static VRParams vrParamInfo = new VRParams();
        /// <summary>
        /// 3dsmMax的 CR 渲染器 解析参数信息
        /// </summary>
        public static CRParams crParamInfo = new CRParams();

        /// <summary>
        /// 加载解析满脚本
        /// </summary>
        static maxScriptLoader parserMSObject = null;

        /// <summary>
        /// 解析入口函数
        /// </summary>
        /// <param name="renderer"></param>
        public static bool Resolve(int renderer)
        {
            initParserMs();
            // Only 1 and 2 are handled. Any other value returns false without parsing and leaves
            // both static parameter objects as they were.
            if (renderer == 1)
            {
                LogEntry.WriteInfo("开始解析VRay数据");
                bool result = InitVRayData();
                // The photon mode is queried even when InitVRayData failed. In that case rows is
                // still null on the fresh VRParams, so the loop below is skipped. Otherwise each
                // camera gets the same mode, and its GI map size is copied from its output size.
                int photonMode = GetVRayPhotonMode();
                if (vrParamInfo.rows != null)
                {
                    foreach (CameraInfo c in vrParamInfo.rows)
                    {
                        c.photonMode = photonMode;
                        c.giHeight = c.height;
                        c.giWidth = c.width;
                    }
                }
                if (result)
                {
                    LogEntry.WriteInfo("解析VRay数据:" + JsonConvert.SerializeObject(vrParamInfo));
                }
                else
                {
                    LogEntry.WriteInfo("解析VRay数据失败.");
                }
                return result;
            }
            else if (renderer == 2)
            {
                LogEntry.WriteInfo("开始解析Corona数据");
                bool result = InitCoronaData();
                if (result)
                {
                    LogEntry.WriteInfo("解析Corona数据:" + JsonConvert.SerializeObject(crParamInfo));
                }
                else
                {
                    LogEntry.WriteInfo("解析Corona数据失败.");
                }
                return result;
            }
            // Reached for any renderer value other than 1 or 2.
            return false;
        }

        /// <summary>
        /// 解析出插件版本号
        /// </summary>
        /// <returns></returns>
        static string GetCurrentPluginVersion()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            string fileVersion = assembly.GetName().Version.ToString();
            return fileVersion;
        }

        /// <summary>
        /// 获取color管理的lut列表
        /// </summary>
        /// <returns></returns>
        public static List<string> GetLutFiles()
        {
            List<string> fileList = new List<string>();
            initParserMs();
            // The MaxScript reply is one string of paths joined by '|'.
            string code = "parserFile__ = parserFile();parserFile__.parserLutFiles();";
            string str = parserMSObject.ExecuteStringMaxscriptQuery(code);
            if (!String.IsNullOrEmpty(str))
            {
                LogEntry.WriteInfo("获取Luts字符串:" + str);
                // Each piece is kept only if the file exists, so empty pieces from a leading or
                // trailing '|' drop out. Order is preserved, and duplicates are not removed here.
                string[] arr = str.Split('|');
                foreach (var s in arr)
                {
                    if (FileHelper.FileExists(s))
                    {
                        fileList.Add(s);
                    }
                }
            }
            return fileList;
        }

        /// <summary>
        /// set render output
        /// </summary>
        public static void SetRenderOutput()
        {
            initParserMs();
            string pf = "parserFile__ = parserFile();parserFile__.recordBitmapValue();";
            // The bitmap information is captured before GetRenderOutput, which loads the script
            // again.
            string bitmapInfo = parserMSObject.ExecuteStringMaxscriptQuery(pf);
            string outputFile = GetRenderOutput();
            // A non-null outputFile marks which engine was initialised, since Init* sets it to ""
            // on success and a fresh object leaves it null. A Corona parse clears the VRay params,
            // so VRay, checked first, is set only when it was parsed last.
            if (vrParamInfo.outputFile != null)
            {
                vrParamInfo.outputFile = outputFile;
                vrParamInfo.custom.img_info = bitmapInfo;
                LogEntry.WriteInfo("设定VRay输出路径:" + outputFile + ",位图信息:" + bitmapInfo);
                return;
            }
            // This branch is reached only when no VRay parse is current. If no Corona parse has
            // succeeded either, the method returns without storing or logging anything.
            if (crParamInfo.outputFile != null)
            {
                crParamInfo.custom.img_info = bitmapInfo;
                crParamInfo.outputFile = outputFile;
                LogEntry.WriteInfo("设定Corona输出路径:" + outputFile + ",位图信息:" + bitmapInfo);
                return;
            }
        }

        /// <summary>
        /// get output path from maxscript function
        /// </summary>
        /// <returns></returns>
        public static string GetRenderOutput()
        {
            initParserMs();
            // This may be null. The ?. chain below then yields null, and MaxScript receives an
            // empty quoted string as the directory.
            string resultDir = ClientHandler.GetResultTypeDir();
            // resultDir goes between double quotes in the MaxScript source, with its backslashes
            // and quotes escaped so that MaxScript reads the path as it is.
            string code = "parserFile__ = parserFile();parserFile__.getOutputPath " + "\"" + resultDir?.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\";";
            string str = parserMSObject.ExecuteStringMaxscriptQuery(code);
            LogEntry.WriteInfo("获取渲染输出文件:" + str);
            // The raw reply is returned. InitVRayData and InitCoronaData treat an empty string as
            // an unset output path and fail.
            return str;
        }

        //获取corona渲染时间
        static int GetCoronaRenderTime()
        {
            initParserMs();
            string resultDir = ClientHandler.GetResultTypeDir();
            string code = "parserFile__ = parserFile();parserFile__.getCoronaRenderTime();";
            // The integer reply is used as the Corona time and is later stored in the float field
            // crParamInfo.time.
            var t = parserMSObject.ExecuteIntMaxscriptQuery(code);
            LogEntry.WriteInfo(String.Format("获取 CoronaRender Time:{0}", t));
            return t;
        }

        //获取corona渲染噪点强度
        static float GetCoronaRenderTargetError()
        {
            initParserMs();
            string resultDir = ClientHandler.GetResultTypeDir();
            string code = "parserFile__ = parserFile();parserFile__.getCoronaRenderTargetError();";
            // The float reply is later turned into text for noiseLevelLimit.
            var t = parserMSObject.ExecuteFloatMaxscriptQuery(code);
            LogEntry.WriteInfo(String.Format("获取 CoronaRender TargetError:{0}", t));
            return t;
        }


        //获取corona渲染pass limit
        static int GetCoronaRenderPassLimit()
        {
            initParserMs();
            string resultDir = ClientHandler.GetResultTypeDir();
            string code = "parserFile__ = parserFile();parserFile__.getCoronaRenderPassLimit();";
            // The integer pass limit is stored in the float field crParamInfo.iteration.
            var t = parserMSObject.ExecuteIntMaxscriptQuery(code);
            LogEntry.WriteInfo(String.Format("获取 CoronaRender Pass Limit:{0}", t));
            return t;
        }

        /// <summary>
        /// 初始化3dsmax渲染Vray数据
        /// </summary>
        static bool InitVRayData()
        {
            initParserMs();

            // maxScripts.maxFileOptimization.fenmeZo runs before any parameter is reset or read.
            maxScripts.maxFileOptimization.fenmeZo();

            // The static object is replaced before anything can fail, so earlier VRay results are
            // lost even on a failed parse. A failed parse leaves outputFile null, so
            // SetRenderOutput does not treat VRay as parsed.
            vrParamInfo = new VRParams();
            vrParamInfo.pluginType = 1;

            //3dsmax 版本号 2018 2019 2020 


            string spVer = maxScriptFunction.GetMaxSpVer();

            vrParamInfo.name = maxScriptFunction.GetRenderJobName();
            vrParamInfo.ResultDir = GetRenderOutput();

            // An empty output path ends the parse here. pluginVersion, rows, files, custom and the
            // other fields after this point stay unset.
            if (vrParamInfo.ResultDir == "")
            {
                LogEntry.WriteInfo("未正确设置输出路径");
            return false;
            }
            vrParamInfo.pluginVersion = GetCurrentPluginVersion();
            vrParamInfo.renderName = "";
            vrParamInfo.gamma = maxScriptFunction.GetRenderGamma();
            vrParamInfo.software = maxScriptFunction.GetMaxVersion();
            // The empty string marks this object as initialised for SetRenderOutput, which later
            // writes the real output file path here.
            vrParamInfo.outputFile = "";
            vrParamInfo.renderRate = 0;
            vrParamInfo.sceneFile = maxScriptFunction.GetOpendMaxFilePath();
            vrParamInfo.delay = 0;
            vrParamInfo.renderer = maxScriptFunction.GetRendererString();//render得到引擎名字
            // GetCameras uses the loader that GetRenderOutput just created.
            vrParamInfo.rows = GetCameras();
            vrParamInfo.files = GetFiles();
            vrParamInfo.plugins = new List<PluginInfo>();
            // custom starts empty. SetRenderOutput fills img_info in later.
            vrParamInfo.custom = new VRCustom();
            vrParamInfo.all = new List<string[]>();
            // The same service-pack string goes into both envVars and custom.env_vars.
            vrParamInfo.envVars = new List<string>() { spVer};
            vrParamInfo.custom.env_vars = new List<string>() { spVer };
            return true;
        }

        static bool InitCoronaData()
        {
            initParserMs();
            maxScripts.maxFileOptimization.fenmeZo();

            string spVer = maxScriptFunction.GetMaxSpVer();

            crParamInfo = new CRParams();
            // vrParamInfo is also reset, so its outputFile is null and SetRenderOutput falls
            // through to the Corona object.
            vrParamInfo = new VRParams();
            // pluginType is set to 1 here as well, the same value InitVRayData uses.
            crParamInfo.pluginType = 1;
            crParamInfo.name = maxScriptFunction.GetRenderJobName();
            crParamInfo.pluginVersion = GetCurrentPluginVersion();
            crParamInfo.renderName = "";
            crParamInfo.gamma = maxScriptFunction.GetRenderGamma();
            crParamInfo.ResultDir = GetRenderOutput();
            // As in the VRay path, an empty output path returns false, and the Corona-specific
            // queries below are skipped.
            if (crParamInfo.ResultDir == "")
            {
                LogEntry.WriteInfo("未正确设置输出路径");
                return false;
            }
            crParamInfo.time = GetCoronaRenderTime();
            crParamInfo.iteration = GetCoronaRenderPassLimit();
            // float.ToString uses the current culture, so the decimal separator depends on the
            // machine, for example "0.05" or "0,05".
            crParamInfo.noiseLevelLimit = GetCoronaRenderTargetError().ToString();
            crParamInfo.software = maxScriptFunction.GetMaxVersion();
            crParamInfo.outputFile = "";
            crParamInfo.renderRate = 0;
            crParamInfo.sceneFile = maxScriptFunction.GetOpendMaxFilePath();
            crParamInfo.delay = 0;
            crParamInfo.renderer = maxScriptFunction.GetRendererString();//render得到引擎名字
            crParamInfo.rows = GetCameras();
            crParamInfo.files = GetFiles();
            crParamInfo.plugins = new List<PluginInfo>();
            crParamInfo.custom = new CRCustom();
            crParamInfo.all = new List<string[]>();
            crParamInfo.envVars = new List<string>() { spVer };
            crParamInfo.custom.env_vars = new List<string>() { spVer };
            return true;
        }

        /// <summary>
        /// initial 3dsMax parse Script
        /// </summary>
        static void initParserMs()
        {
            // The script path is fixed under the install directory. Each call builds and runs a
            // new loader, and the old one is simply dropped.
            string scriptPath = ClientHandler.GetInstallDir() + @"\scripts\3dsmax\parserfile.mse";
            parserMSObject = new maxScriptLoader(scriptPath);
            parserMSObject.excute();
        }


        /// <summary>
        /// 获取光子模式
        /// </summary>
        /// <returns></returns>
        public static int GetVRayPhotonMode()
        {
            initParserMs();
            // The integer comes straight from the script's parserGIMode and is not validated.
            int mode = parserMSObject.ExecuteIntMaxscriptQuery("parserFile__ = parserFile();parserFile__.parserGIMode();");
            LogEntry.WriteInfo(string.Format("获取VRay 光子模式:{0}", mode));
            return mode;
        }
        public static List<string> GetFiles()
        {
            initParserMs();
            List<string> fileList = new List<string>();
            // The snippet defines a MaxScript function and calls it in one query, so the reply is
            // that function's return value.
            string code = @"fn parserFiles = (parserFile__ = parserFile(); return parserFile__.parserFiles(););parserFiles();";
            string str = parserMSObject.ExecuteStringMaxscriptQuery(code);
            if (!String.IsNullOrEmpty(str))
            {
                // The first five characters of the reply are dropped before splitting. A non-empty
                // reply shorter than five characters makes Substring throw
                // ArgumentOutOfRangeException.
                string newstr = str.Substring(5);
                string[] filearr = newstr.Split('|');
                List<string> tmpFileList = new List<string>();
                // Duplicates are removed while first-seen order is kept. For example, "a|b|a"
                // becomes [a, b]. An empty piece, if present, is kept once.
                for (int i = 0; i < filearr.Length; i++)
                {
                    if (!tmpFileList.Contains(filearr[i]))
                    {
                        tmpFileList.Add(filearr[i]);
                    }
                }
                foreach (var kv in tmpFileList)
                {
                    fileList.Add(kv);
                    LogEntry.WriteInfo("获取到文件路径:" + kv);
                }
            }
            return fileList;
        }
        /// <summary>
        /// get Cameras
        /// </summary>
        /// <returns></returns>
        static List<CameraInfo> GetCameras()
        {
            List<CameraInfo> cameraList = new List<CameraInfo>();
            string code = "parserFile__ = parserFile();\r\ncamerainfos = parserFile__.parserCameras();";
            // Records are separated by "|xx|", and fields within a record by "|x|", in the order
            // camera, frame, width, height, activate. For example, "Cam|x|0|x|1920|x|1080|x|1|xx|"
            // yields one camera, and the empty piece after the last separator is skipped.
            string str = parserMSObject.ExecuteStringMaxscriptQuery(code);
            LogEntry.WriteInfo("Excute GetCameras,get return string " + str);
            Console.WriteLine("Excute GetCameras,get return string " + str);
            string[] arr = str.Split(new string[] { "|xx|" }, StringSplitOptions.None);
            foreach (var s in arr)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    Console.WriteLine("获取相机字符串" + s);
                    LogEntry.WriteInfo("获取相机字符串" + s);
                    // Fields beyond the fifth are ignored. Fewer than five fields throws
                    // IndexOutOfRangeException, and non-numeric width, height or activate throws
                    // FormatException from int.Parse.
                    string[] cameraInfoArr = s.Split(new string[] { "|x|" }, StringSplitOptions.None);
                    CameraInfo cr = new CameraInfo();
                    cr.camera = cameraInfoArr[0];
                    cr.frame = cameraInfoArr[1];
                    cr.width = int.Parse(cameraInfoArr[2]);
                    cr.height = int.Parse(cameraInfoArr[3]);
                    cr.activate = int.Parse(cameraInfoArr[4]);
                    cameraList.Add(cr);
                }
            }
            // Only for the log: null members, such as the unset GI fields, are left out of this
            // JSON.
            LogEntry.WriteInfo("获取相机信息Json字符串" + JsonConvert.SerializeObject(cameraList, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            return cameraList;
        }
    }
}
