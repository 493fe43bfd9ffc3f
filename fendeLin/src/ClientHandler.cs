/*
 * Connects the host-side plugin to a locally running desktop client and to remote web services.
 * thirdKey must run first: it picks the local HTTP port and the matching TCP port, reads install
 * and cache paths from the current user's registry, then picks the gateway root from an optional
 * bsconfig file in the install directory. Local HTTP endpoints supply configuration JSON and a
 * user token. Token-based calls build request headers for remote services, and a code-then-login
 * chain yields an X-Auth-Token header for the console endpoints. Render jobs go over a raw TCP
 * socket as a length-prefixed UTF-8 string, and all state sits in static fields shared by every
 * caller.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using fendeLin.maxScripts;

namespace fendeLin
{
    /// <summary>
    /// Every member is static, so the fields below form one process-wide configuration that each
    /// thirdKey call overwrites.
    /// </summary>
    public static class ClientHandler
    {
        /// <summary>
        /// Base address for the console endpoints (speed modes, advertisement, login). switchGW may
        /// replace it and never restores the default, so a later call without a matching bsconfig
        /// keeps the last switched value.
        /// </summary>
        private static string rootBSURL = "https://gw.cloudfarm.example";
        
        /// <summary>
        /// Local client address used by CallClient, GetClientToken and GetSchemeIdFileSize.
        /// thirdKey keeps it on the same port as the port field.
        /// </summary>
        private static string clientURL = "http://127.0.0.1:46155";
        private static string bsURL = "https://bs.cloudfarm.example";
        /// <summary>
        /// Also sent as the brand query parameter to the console and local scheme endpoints, and it
        /// selects which executable RunCylaFenAsAdmin starts.
        /// </summary>
        private static int thirdKeyR = 0;//0:XR ，1:om-desktop
        /// <summary>
        /// These four stay null until thirdKey(0) reads them from the registry. A missing registry
        /// value also leaves them null.
        /// </summary>
        private static string Language;
        private static string ClientVersion;
        private static string CGCachePath;
        /// <summary>
        /// The only path that both thirdKey branches set. switchGW reads bsconfig from here, and
        /// RunCylaFenAsAdmin starts the client from here.
        /// </summary>
        private static string InstallDir;
        /// <summary>
        /// Holds the registry value named SPCache. GetSPCachePath builds its own path and does not
        /// read this field.
        /// </summary>
        private static string PluginJsonPath;
        /// <summary>
        /// TCP port for SendRenderData. It must match the port inside clientURL, which is why
        /// thirdKey assigns both together.
        /// </summary>
        private static int port = 46155;

        /// <summary>
        /// Selects the gateway from the text of InstallDir/bsconfig using a case-insensitive
        /// substring test. "dev" is checked first, so text containing both words picks the dev
        /// gateway. With no file, or with text matching neither word, rootBSURL is left unchanged.
        /// </summary>
        private static void switchGW()
        {
            string bsConfigFile = InstallDir + "/bsconfig";

            if (FileHelper.FileExists(bsConfigFile))
            {
                string result = FileHelper.ReadFile(bsConfigFile);

                LogEntry.WriteInfo("bsConfig:"+result);
                if (result.ToLower().Contains("dev"))
                {
                    rootBSURL = "http://dev-gw.cloudfarm.example";
                    LogEntry.WriteInfo("切换 开发 GW:" + rootBSURL);
                }else if (result.ToLower().Contains("test"))
                {
                    rootBSURL = "https://test-gw.cloudfarm.example";
                    LogEntry.WriteInfo("切换 测试 GW: " + rootBSURL);
                }
            }

            LogEntry.WriteInfo("GW 地址: " + rootBSURL);

        }

        /// <summary>
        /// Configures the class for one of two client brands. Only 0 and 1 have branches; any other
        /// value stores thirdKeyR but keeps the previous URL, port and paths, and still runs
        /// switchGW.
        /// </summary>
        public static void thirdKey(int thrid = 0)
        {
            thirdKeyR = thrid;
            LogEntry.WriteInfo(string.Format("监测第三方插件ID: {0}",thrid));
            LogEntry.WriteInfo(string.Format("监测第三方插件ID thirdKeyR : {0}", thirdKeyR));

            if (thrid==0)
            {
                LogEntry.WriteInfo(string.Format("CylaFen 配置: {0}", thrid));
                clientURL = "http://127.0.0.1:46155";
                port = 46155;
                // The key is opened read-only. If the key is absent, only a console line is
                // written, and fields from an earlier call keep their values.
                var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Valroro\CylaFenXGT\Settings", false);
                if (key != null)
                {
                    LogEntry.WriteInfo("客户端注册表打开成功");
                    // Each value is cast to string, so a missing value becomes null. A value
                    // stored with a non-string registry type would make the cast throw out of
                    // thirdKey.
                    Language = (string)getValue(key, "Language");
                    ClientVersion = (string)getValue(key, "version");
                    CGCachePath = (string)getValue(key, "CGCache");
                    InstallDir = (string)getValue(key, "InstallDir");
                    PluginJsonPath = (string)getValue(key, "SPCache");
                }
                else
                {
                    Console.WriteLine("获取注册表失败");

                }
                LogEntry.WriteInfo("CylaFen 配置 clientURL : " + clientURL);
                LogEntry.WriteInfo("CylaFen 配置 InstallDir : " + InstallDir);
            }
            if (thrid==1)
            {
                LogEntry.WriteInfo(string.Format("GalveTro 配置: {0}", thrid));
                clientURL = "http://127.0.0.1:46255";
                port = 46255;
                // For this brand only InstallDir is read, from an uninstall entry. Language,
                // ClientVersion, CGCachePath and PluginJsonPath keep whatever an earlier call
                // left.
                var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\2527232b-1b71-5b60-a803-a34afe942ef4", false);
                if (key != null)
                {
                    LogEntry.WriteInfo("客户端注册表打开成功");
                    InstallDir = (string)getValue(key, "InstallDir");
                }
                else
                {
                    Console.WriteLine("获取注册表失败");

                }
                LogEntry.WriteInfo("GalveTro 配置 clientURL : " + clientURL);
                LogEntry.WriteInfo("GalveTro 配置 InstallDir : " + InstallDir);
            }
            // Runs after the branch so that the bsconfig lookup uses the InstallDir just read.
            switchGW();
        }
        /// <summary>
        /// GETs the local client's configuration JSON with a 10-second timeout. Any exception is
        /// logged and turned into an empty string, which is why every caller tests for "" before
        /// parsing.
        /// </summary>
        public static string CallClient()
        {
            String JsonResult = "";
            string url = clientURL + "/user/config";
            try
            {
                // Called anew by each configuration reader. GetCustomProjectManage and
                // GetDefRenderer therefore issue two requests: one inside GetCustomProjectEnable
                // and one of their own.
                JsonResult = HttpHandller.GetHttpResponse(url, 10000, null, "text/html;charset=UTF-8");

            }
            catch (Exception ex)
            {
                System.Console.WriteLine("请求客户端/user/config 错误:" + ex.Message);
                LogEntry.WriteInfo("请求客户端/user/config 错误:" + ex.Message);
            }

            return JsonResult;
        }

        /// <summary>
        /// Fetches the logged-in user's token and userId from the local client. Returns null when
        /// the response is empty or the request or parse fails. Every remote-service method calls
        /// this afresh instead of caching the token.
        /// </summary>
        public static ClientToken GetClientToken()
        {
            String JsonResult = "";
            ClientToken clientToken = new ClientToken();
            string url = clientURL + "/user/infos";
            try
            {
                JsonResult = HttpHandller.GetHttpResponse(url, 10000, null, "text/html;charset=UTF-8");
                LogEntry.WriteInfo("请求客户端token完成");
                System.Console.WriteLine("请求客户端token完成");
                if (JsonResult != null && JsonResult != "")
                {
                    // The token string becomes a "token=" header, and userId becomes a query
                    // parameter in GetCGCache.
                    clientToken = JsonConvert.DeserializeObject<ClientToken>(JsonResult);
                }
                else
                {

                    clientToken = null;
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("请求客户端/user/infos 错误:" + ex.Message);
                LogEntry.WriteInfo("请求客户端/user/infos 错误:" + ex.Message);
                clientToken = null;
            }

            return clientToken;
        }

        /// <summary>
        /// Returns the raw registry object, or null when the name is absent, and echoes the value
        /// to the console.
        /// </summary>
        private static object getValue(RegistryKey key, string valueKey)
        {
            var im = key.GetValue(valueKey);
            if (im != null)
            {
                Console.WriteLine($"注册表 {valueKey} 的值为:{im}");
            }
            else
            {
                Console.WriteLine("注册表 " + valueKey + " 的值为空");
            }

            return im;
        }

        public static int GetThirdKeyR()
        {
            return thirdKeyR;
        }

        public static string GetCGCachePath()
        {
            return CGCachePath;
        }

        /// <summary>
        /// Builds a path named SPCache inside whatever directory FileHelper.GetFileDir returns for
        /// the CGCache path. It depends on thirdKey(0) having set CGCachePath.
        /// </summary>
        public static string GetSPCachePath()
        {

            string cgDir = GetCGCachePath();
            string dir = FileHelper.GetFileDir(cgDir);
            string spPath = dir + "\\SPCache";
            return spPath;
        }

        public static string GetLanguage()
        {
            return Language;
        }

        public static string GetInstallDir()
        {
            return InstallDir;
        }

        public static string GetPluginJsonPath()
        {
            return PluginJsonPath;
        }
        /// <summary>
        /// Returns the configured result directory only when ResultDirType equals "ResultDir"
        /// exactly (case-sensitive). Any other type, an empty config, or a parse failure gives "".
        /// For example, {"ResultDirType":"ResultDir","ResultDir":"D:\\out"} yields D:\out, while
        /// {"ResultDirType":"Default"} yields "".
        /// </summary>
        public static string GetResultTypeDir()
        {

            string resultDirType = "";
            string result = "";
            string JsonResult = CallClient();
            if (JsonResult != "")
            {
                try
                {
                    JObject jsonObj = JsonConvert.DeserializeObject<JObject>(JsonResult);
                     resultDirType =  (string)jsonObj["ResultDirType"];
                    LogEntry.WriteInfo("当前客户端 ResultDirType 为 " + resultDirType);
                    if (resultDirType == "ResultDir")
                    {
                        result = (string)jsonObj["ResultDir"];
                        LogEntry.WriteInfo("当前客户端 ResultDir 为 " + result);
                    }
                }
                catch (Exception ex)
                {
                    LogEntry.WriteInfo("获取客户端 ResultDir 失败: "+ex.ToString());
                   
                }
            }
            return result;

        }
        /// <summary>
        /// Starts the client executable from InstallDir, choosing the file name by brand. The empty
        /// catch means a missing file or a null InstallDir produces no error for the caller.
        /// </summary>
        public static void RunCylaFenAsAdmin()
        {
            string exeName = "\\CylaFenXGT.exe";
            if (thirdKeyR == 1)
            {
                exeName = "\\om-desktop.exe";
            }
            try
            {

                Process p = new Process();
                string path = "";
                // A null InstallDir concatenates to just the executable name, which the process
                // start then resolves on its own.
                path = InstallDir + exeName;
                System.Console.WriteLine("启动客户端:" + path);
                p.StartInfo.FileName = path;

                p.Start();

            }
            catch
            {

            }

        }

        //检测启动自定义渲染
        public static int GetCustomProjectEnable()
        {
            // Reads CustomProjectEn from the client config. It stays 0 when the config is empty,
            // when the key is missing (the int cast of a null token throws into the empty catch),
            // or when parsing fails. Callers treat only 1 as enabled.
            int result = 0;
            string JsonResult = CallClient();
            if (JsonResult != "")
            {
                try
                {
                    JObject jsonObj = JsonConvert.DeserializeObject<JObject>(JsonResult);
                    result = (int)jsonObj["CustomProjectEn"];
                    System.Console.WriteLine(string.Format("当前客户端 CustomProjectEn 为 {0}", result));


                }
                catch (Exception)
                {

                }
            }
            return result;

        }

        /// <summary>
        /// Encodes the value as 4 bytes, least significant first (little-endian). For example, 300
        /// = 0x0000012C becomes {0x2C, 0x01, 0x00, 0x00}. This is the length prefix the local
        /// client reads before the payload.
        /// </summary>
        private static byte[] intToBytes(int value)
        {
            byte[] src = new byte[4];
            src[3] = (byte)((value >> 24) & 0xFF);
            src[2] = (byte)((value >> 16) & 0xFF);
            src[1] = (byte)((value >> 8) & 0xFF);
            src[0] = (byte)(value & 0xFF);
            return src;
        }

        /// <summary>
        /// Sends with type 0, so no reply is awaited. True means the connection, the send and the
        /// socket shutdown all finished without an exception. It does not confirm that the client
        /// accepted the job.
        /// </summary>
        public static bool SubmitJob(string renderData)
        {
            string result = SendRenderData(renderData, 0);


            if (result == "00")
            {
                return true;

            }
            return false;


        }

        private static string SendRenderData(string renderData, int type)
        {
            string errorMessage = "";
            IPAddress ip = IPAddress.Parse("127.0.0.1");
            Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            try
            {
                s.Connect(new IPEndPoint(ip, port));//配置服务器IP与端口  

                Console.WriteLine("连接服务器成功");
            }
            catch (Exception ex)
            {
                Console.WriteLine("连接服务器失");
                errorMessage = ex.ToString();
                s.Close();
                // The socket is closed here because the second try block never runs on this path.
                return "01";
            }

            try
            {


                Thread.Sleep(1000);     //等待1秒钟

                // The "F" format gives the full long date and time in the current culture.
                string logContent = string.Format("{0:F}", DateTime.Now);

                if (errorMessage != "")
                {
                    logContent = logContent + "\r\n插件发送给客户端的数据流\r\n∨∨∨∨∨∨\r\n" + renderData + "//" + errorMessage + "//\r\n∧∧∧∧∧∧\r\n----------------------------------------------\r\n";
                }
                else
                {
                    logContent = logContent + "\r\n插件发送给客户端的数据流\r\n∨∨∨∨∨∨\r\n" + renderData + "\r\n∧∧∧∧∧∧\r\n----------------------------------------------\r\n";
                }


                LogEntry.WriteInfo(logContent);
                //数据 
                byte[] msg = Encoding.UTF8.GetBytes(renderData);
                //设置发送时限
                s.SendTimeout = 2000;


                //先发长度
                if (s.Send(intToBytes(msg.Length), 4, 0) > 0)
                {
                    s.Send(msg, msg.Length, 0);

                }

                // Only type 1 waits for a reply, with a 5-second receive timeout. A timeout throws
                // into the catch below and yields "01".
                if (type==1)
                {
                    byte[] recvStr = new byte[1024];
                    s.ReceiveTimeout = 5000;
                    int recLen = s.Receive(recvStr);
                    string recvMsg = "";
                    if (recLen > 0)
                    {
                        // The reply is decoded with Encoding.Default, not the UTF-8 used for the
                        // request. The 4-length test applies to the decoded string.
                        recvMsg = Encoding.Default.GetString(recvStr, 0, recLen);
                        if (recvMsg.Length == 4)
                        {
                            return recvMsg;
                        }
                        else
                        {
                            // Any reply whose decoded length is not 4 must be JSON with showName,
                            // discount and url. A malformed reply throws and ends as "01".
                            RecvMemeberInfo recvMemeberInfo = JsonConvert.DeserializeObject<RecvMemeberInfo>(recvMsg);
                            LogEntry.WriteInfo("接收服务器消息："+ recvMsg);
                            return recvMemeberInfo.showName+"|"+ recvMemeberInfo.discount + "|" +recvMemeberInfo.url;
                        }
                    }

                }
               


                }
            catch (Exception ex)
            {
                // On any failure after connecting, the socket is shut down and closed, the
                // exception is logged in the same framed format as the payload, and "01" is
                // returned.
                s.Shutdown(SocketShutdown.Both);
                s.Close();
                string logContent= string.Format("{0:F}", DateTime.Now);
                 logContent = logContent + "\r\n插件发送给客户端的数据流\r\n∨∨∨∨∨∨\r\n" + ex.ToString() + "\r\n∧∧∧∧∧∧\r\n----------------------------------------------\r\n";
                LogEntry.WriteInfo(logContent);
                return "01";
          
            }
            // Reached for type 0, and for type 1 when the receive returns zero bytes; both paths
            // report "00".
            s.Shutdown(SocketShutdown.Both);
            s.Close();
            LogEntry.WriteInfo("发送完毕.");
            return "00";

        }

        /// <summary>
        /// Shape of the JSON reply read by SendRenderData when type is 1; Json.NET fills the three
        /// fields by name.
        /// </summary>
        private class RecvMemeberInfo
        {
            public string showName { get; set; }
            public string discount { get; set; }
            public string url { get; set; }
        }

        /// <summary>
        /// Lists the plugins that the client's custom project setting declares for one host
        /// version, which defaults to maxScriptFunction.GetMaxVersion(). Returns an empty list when
        /// the setting is not enabled. There is no try block, so malformed config JSON throws to
        /// the caller.
        /// </summary>
        public static List<PluginInfo> GetCustomProjectManage(string maxVersion = "")
        {
            List<PluginInfo> pluginInfoResultList = new List<PluginInfo>();

            if ( maxVersion == "")
            {
                maxVersion = maxScriptFunction.GetMaxVersion();
            }

            if (GetCustomProjectEnable() == 1)
            {
                string customProjectManager = "";
                string JsonResult = CallClient();

                JObject jsonObj = JsonConvert.DeserializeObject<JObject>(JsonResult);
                // ProjectManager2 holds JSON text stored as a string value, which is why it is
                // parsed a second time below.
                customProjectManager = (string)jsonObj["ProjectManager2"];



                JObject jsonObj2 = JsonConvert.DeserializeObject<JObject>(customProjectManager);

                JToken environments = jsonObj2["environment"];
                foreach (JToken item in environments)
                {
                    string software = (string)item["software"];
                    // Matching is exact string equality. Every environment whose software equals
                    // maxVersion contributes, so duplicate entries add their plugins twice.
                    if (software == maxVersion)
                    {
                        JToken pluginInfo = item["plugins"];
                        foreach (JToken pluginItem in pluginInfo)
                        {
                            System.Console.WriteLine(string.Format("当前客户端启动自定义{0} 插件名称:{1},版本:{2}", software, pluginItem["name"], pluginItem["version"]));
                            LogEntry.WriteInfo(string.Format("当前客户端启动自定义{0} 插件名称:{1},版本:{2}", software, pluginItem["name"], pluginItem["version"]));

                            PluginInfo pluginInfoR = new PluginInfo();
                            pluginInfoR.name = (string)pluginItem["name"];
                            pluginInfoR.version = (string)pluginItem["version"];
                            // originalVersion starts as a copy of version, so later code can
                            // change version and still know the configured value.
                            pluginInfoR.originalVersion = (string)pluginItem["version"];
                            pluginInfoResultList.Add(pluginInfoR);
                        }
                    }

                }
            }

      
            return pluginInfoResultList;


        }

        /// <summary>
        /// Returns 0 for no known default renderer, 1 when the name contains "vray", and 2 when it
        /// contains "corona". It first consults the client's ProjectManager string when custom
        /// projects are enabled, then falls back to the renderer currently set in the host.
        /// </summary>
        public static int GetDefRenderer(string maxVersion = "")
        {
            int defRender = 0;
            if (maxVersion == "")
            {
                maxVersion = maxScriptFunction.GetMaxVersion();
            }

            if (GetCustomProjectEnable() == 1)
            {
                LogEntry.WriteInfo("当前客户端启动自定义插件,匹配当前软件版本:"+ maxVersion);
                System.Console.WriteLine("当前客户端启动自定义插件,匹配当前软件版本:" + maxVersion);


                string JsonResult = CallClient();
     

                JObject jsonObj = JsonConvert.DeserializeObject<JObject>(JsonResult);
                string projectManagerStr = (string)jsonObj["ProjectManager"];
              
                LogEntry.WriteInfo("当前客户端 ProjectManager 为 "+ projectManagerStr);

                // Format: entries separated by '|', fields by ',', and key and value by ':'. For
                // "software:2020,defRenderer:vray|software:2021,defRenderer:corona" with
                // maxVersion "2020", the first entry matches and defRender becomes 1.
                string[] itemArr = projectManagerStr.Split('|');

                foreach (string item in itemArr)
                {
                    string[] infoArr = item.Split(',');
                    string defRenderer = "";
                    string software = "";
                    foreach (string info in infoArr)
                    {
                        // Keys are matched by case-insensitive substring, and only the text
                        // between the first and second ':' is kept as the value. A matching field
                        // without any ':' throws out of the method.
                        if (info.ToLower().Contains("defrenderer"))
                        {
                            defRenderer = info.Split(':')[1];
                        }

                        if (info.ToLower().Contains("software"))
                        {
                            software = info.Split(':')[1];
                        }
                    }

                    // A later entry with the same software overrides an earlier one, because
                    // defRender is reassigned on each match. A matching entry naming another
                    // renderer leaves the previous value.
                    if (software == maxVersion)
                    {
                        LogEntry.WriteInfo("当前客户端 Max版本"+ software + " 默认渲染器 为 " + defRenderer);

                        try
                        {
                            if (defRenderer.ToLower().Contains("vray"))
                            {
                                defRender = 1;

                            }
                            else if (defRenderer.ToLower().Contains("corona"))
                            {
                                defRender = 2;

                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                   
                }
                System.Console.WriteLine("当前客户端 ProjectManager 为 " + projectManagerStr);

            }

            // The fallback runs when custom projects are disabled or no entry matched. A renderer
            // string containing "v_ray" and also "gpu" maps to neither 1 nor 2 and stays 0.
            if (defRender == 0)
            {
                string rendererStr = maxScriptFunction.GetRendererString().ToLower();
                LogEntry.WriteInfo("当前匹配到Max内置渲染器:" + rendererStr);

                if (rendererStr.Contains("v_ray") & !rendererStr.Contains("gpu"))
                {
                    defRender = 1;
                }
                else if (rendererStr.Contains("corona"))
                {
                    defRender = 2;
                }
            }


            return defRender;
        }

        /// <summary>
        /// Downloads the software-and-plugins list from the remote service using the local client's
        /// token. Returns null when no token is available, when the response is empty, or when the
        /// request or deserialization fails.
        /// </summary>
        public static PluginsCache  GetPluginsCache()
        {
            ClientToken clientToken = GetClientToken();
            if (clientToken == null)
            {
                LogEntry.WriteInfo("请求客户端SPCache失败,未获取到客户端token.");
                System.Console.WriteLine("请求客户端SPCache失败,未获取到客户端token.");
                return null;
            }

            string JsonResult = "";
            PluginsCache pluginsCache = new PluginsCache();

            // Headers are passed as "name=value" strings; HttpHandller splits them into request
            // headers.
            List<string> headers = new List<string>() { "lang=0", "token=" + clientToken.token };

            string url = bsURL + "/bs/system/softwareAndPlugins";

            try
            {
                System.Console.WriteLine("请求Server SPCACHE");
                JsonResult = HttpHandller.GetHttpResponse(url, 10000, headers, "text/html;charset=UTF-8");
                LogEntry.WriteInfo("请求客户端SPCache:" + JsonResult);

                if (JsonResult != null && JsonResult != "")
                {
                    pluginsCache = JsonConvert.DeserializeObject<PluginsCache>(JsonResult);

                    return pluginsCache;

                }
                else
                {
                    pluginsCache = null;
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("请求客户端SPCache 错误:" + ex.Message);
                LogEntry.WriteInfo("请求客户端SPCache 错误:" + ex.Message);

                pluginsCache = null;
            }
            return pluginsCache;
        }


        /// <summary>
        /// POSTs with no body to a remote scheme-list endpoint, passing userId in the query, and
        /// returns the raw JSON. The result is null when there is no token and "" when the response
        /// is empty or the request fails, so callers can tell the two apart.
        /// </summary>
        public static string GetCGCache()
        {
            ClientToken clientToken = GetClientToken();
            if (clientToken == null)
            {
                LogEntry.WriteInfo("请求客户端 CGCache 失败,未获取到客户端token.");
                System.Console.WriteLine("请求客户端 CGCache 失败,未获取到客户端token.");
                return null;
            }

            string JsonResult = "";

            List<string> headers = new List<string>() { "lang=0", "token=" + clientToken.token, };

            string url = "https://op.cloudfarm.example/customer/scheme/allSchemeList?userid=" + clientToken.userId;

            try
            {
                System.Console.WriteLine("请求Server CGCache:" + url);
                LogEntry.WriteInfo("请求Server CGCache:" + url);
                JsonResult = HttpHandller.CreatePostHttpResponse(url, 10000, headers, null);

                if (JsonResult != null && JsonResult != "")
                {
                    return JsonResult;
                }
                else
                {
                    JsonResult = "";
                }


            }
            catch (Exception ex)
            {
                System.Console.WriteLine("请求客户端 CGCache 错误:" + ex.Message);
                LogEntry.WriteInfo("请求客户端 CGCache 错误:" + ex.Message);
                JsonResult = "";
            }

            return JsonResult;
        }

        /// <summary>
        /// Formats the plugins of the matching software rows as one "plugin|v1,v2" line per plugin,
        /// each ending in CRLF. For example, plugin A with versions ["1.0","2.0"] gives
        /// "A|1.0,2.0\r\n", and an empty version list gives "A|\r\n". Returns "" when the cache or
        /// its rows are missing.
        /// </summary>
        public static string GetSoftwareList(string maxVersion = "")
        {
            if ( maxVersion == "")
            {
               maxVersion = maxScriptFunction.GetMaxVersion();
            }

            string result = "";

           PluginsCache pluginsCache  = GetPluginsCache();
            if (pluginsCache == null || pluginsCache.rows == null)
            {
                return result;
            }
            for (int i = 0; i < pluginsCache.rows.Count; i++)
            {
                if (pluginsCache.rows[i].software == maxVersion)
                {
                    for (int j = 0; j < pluginsCache.rows[i].plugins.Count; j++)
                    {
                        string version = "";
                        for (int k = 0; k < pluginsCache.rows[i].plugins[j].version.Count; k++)
                        {
                            version = version + pluginsCache.rows[i].plugins[j].version[k];
                            if (k != pluginsCache.rows[i].plugins[j].version.Count - 1)
                            {
                                version = version + ",";
                            }

                        }

                        result = result + pluginsCache.rows[i].plugins[j].plugin + "|" + version + "\r\n";
                    }
                }
            }
            return result;

        }

        /// <summary>
        /// Fetches the render speed modes for the current brand from the console. It needs both the
        /// local token and an X-Auth-Token. Because GetCylafenAuth fetches the token again, this
        /// makes two local /user/infos requests. Returns the list only when data.code is 1, and
        /// null otherwise.
        /// </summary>
        public static List<SpeedDataItem> GetSpeedMode()
        {
            ClientToken clientToken = GetClientToken();
            if (clientToken == null)
            {
                LogEntry.WriteInfo("请求客户端 SpeedMode 失败,未获取到客户端token.");
                System.Console.WriteLine("请求客户端 SpeedMode 失败,未获取到客户端token.");
                return null;
            }

            string authToken = GetCylafenAuth();
            if (authToken == null)
            {
                LogEntry.WriteInfo("请求客户端 SpeedMode 失败,未获取到xtoken.");
                return null;
            }

            List<string> headers = new List<string>() { "Appname=web",
                "X-Auth-Token=" + authToken,
                "Prefix=xmax-console"};
            string url = rootBSURL + "/xmax-console/plugin/panel/render/mode/list/front?brand=" + thirdKeyR;

            // This request sits outside the try block, so a transport failure propagates to the
            // caller instead of returning null.
            string strj = HttpHandller.GetHttpResponse(url, 10000, headers, "application/json");
            System.Console.WriteLine("获取接口speedmode 信息 " + strj);
            LogEntry.WriteInfo("获取接口 "+ url+ " speedmode 信息 " + strj);


           

            SpeedMode speedMode = new SpeedMode();
            try
            {
                speedMode = JsonConvert.DeserializeObject<SpeedMode>(strj);
                if (speedMode.data.code == 1)
                {

                    return speedMode.data.data;
                }
            }
            catch (Exception e)
            {
                LogEntry.WriteInfo("获取接口speedmode 信息失败 " + e.Message);
            }

            return null;
        }


        /// <summary>
        /// Reads data.data.url from the latest-advertisement response. It calls the same endpoint
        /// as GetADUrl, which reads staticResourceUrl instead. Any missing level makes the indexer
        /// or cast throw into the catch, which returns null.
        /// </summary>
        public static string  GetADJumpUrl()
        {
            ClientToken clientToken = GetClientToken();
            if (clientToken == null)
            {
                LogEntry.WriteInfo("请求客户端 ad 失败,未获取到客户端token.");
                return null;
            }

            string authToken = GetCylafenAuth();
            if (authToken == null)
            {
                LogEntry.WriteInfo("请求客户端 ad 失败,未获取到xtoken.");
                return null;
            }

            List<string> headers = new List<string>() { "Appname=web",
                "X-Auth-Token=" + authToken,
                "Prefix=xmax-console"};
            string url = rootBSURL + "/xmax-console/plugin/panel/advertisement/latest?brand="+thirdKeyR;

            string strj = HttpHandller.GetHttpResponse(url, 10000, headers, "application/json");
            System.Console.WriteLine("获取接口ad 信息 " + strj);
            LogEntry.WriteInfo("获取接口ad 信息 " + strj);
            try
            {
                JObject jsonObj = JsonConvert.DeserializeObject<JObject>(strj);
                string resultValue = (string)jsonObj["data"]["data"]["url"];
                return resultValue;
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("获取接口ad 信息失败  " + ex.Message);
                LogEntry.WriteInfo("获取接口ad 信息失败  " + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Same request and null rules as GetADJumpUrl, but it returns the
        /// data.data.staticResourceUrl field.
        /// </summary>
        public static string GetADUrl()
        {
            ClientToken clientToken = GetClientToken();
            if (clientToken == null)
            {
                LogEntry.WriteInfo("请求客户端 ad 失败,未获取到客户端token.");
                return null;
            }

            string authToken = GetCylafenAuth();
            if (authToken == null)
            {
                LogEntry.WriteInfo("请求客户端 ad 失败,未获取到xtoken.");
                return null;
            }

            List<string> headers = new List<string>() { "Appname=web",
                "X-Auth-Token=" + authToken,
                "Prefix=xmax-console"};
            string url = rootBSURL + "/xmax-console/plugin/panel/advertisement/latest?brand=" + thirdKeyR;

            string strj = HttpHandller.GetHttpResponse(url, 10000, headers, "application/json");
            System.Console.WriteLine("获取接口ad 信息 " + strj);
            LogEntry.WriteInfo("获取接口ad 信息 " + strj);
            try
            {
                JObject jsonObj = JsonConvert.DeserializeObject<JObject>(strj);
                string resultValue = (string)jsonObj["data"]["data"]["staticResourceUrl"];
                return resultValue;
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("获取接口ad 信息失败  " + ex.Message);
                LogEntry.WriteInfo("获取接口ad 信息失败  " + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Fetches the advertisement link and hands it to maxScriptFunction.JumpUtlByMax when it is
        /// non-empty. The return value is always null.
        /// </summary>
        public static string JumpUrl()
        {
            string url = ClientHandler.GetADJumpUrl();
            
            LogEntry.WriteInfo("获取跳转链接 :" + url);
            if (!string.IsNullOrEmpty(url))
            {
                LogEntry.WriteInfo("执行跳转链接 :" + url);
                maxScriptFunction.JumpUtlByMax(url);
            }
            
            return null;
        }


        /// <summary>
        /// Asks the local client for the file-size limit of one scheme, in whole gigabytes as
        /// GetFileSizeLimit reads it. Returns -1 when the reply is not JSON or has no integer
        /// "size". The HTTP call itself is outside the try block.
        /// </summary>
        private static int GetSchemeIdFileSize(string schemeId)
        {
            string url = clientURL + "/vip/scheme?schemeId="+ schemeId+ "&brand=" + thirdKeyR;

            string result = HttpHandller.GetHttpResponse(url, 10000, null, "application/json");

            try
            {
                System.Console.WriteLine("获取方案ID:" + schemeId + ":文件大小限制:" + result);
                LogEntry.WriteInfo("获取方案ID:" + schemeId + ":文件大小限制:" + result);

                JObject jsonObj = JsonConvert.DeserializeObject<JObject>(result);
                int size = (int)jsonObj["size"];

                return size;
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("获取方案ID:" + schemeId + ":文件大小限制错误:" + ex.Message);
                LogEntry.WriteInfo("获取方案ID:" + schemeId + ":文件大小限制错误:" + ex.Message);
                return -1;
            }


        }

        /// <summary>
        /// Exchanges a one-time code for a console token. GetCylafenCode supplies the code and
        /// account type, and a JSON body {clientId, code} is POSTed to the parent or sub-account
        /// login endpoint. The token is read from the x-auth-token response header only when the
        /// body's data.code is 1; every other outcome returns null.
        /// </summary>
        private static string GetCylafenAuth()
        {
            ClientCodeReq clientCodeReq = GetCylafenCode();

            if (clientCodeReq == null)
            {
                return null;
            }

            string url = rootBSURL + "/xmax-console/user/login";
            string urlq = rootBSURL + "/xmax-console/user/login/sub";


            List<string> headers = new List<string>() { "appname=BS-web",
                                                        "productType=2",
                                                        "X-SITE=0",
                                                        "sign=YOUR_SIGN_HERE",
                                                        };

            JObject paramJson = new JObject();
            paramJson["clientId"] = "YOUR_CLIENT_ID_HERE";
            paramJson["code"] = clientCodeReq.code;

            string param = JsonConvert.SerializeObject(paramJson);

            string JsonData;
            // Only the exact value "parentAccount" uses the parent endpoint. Any other type,
            // including null, uses the sub-account endpoint.
            if (clientCodeReq.accountType == "parentAccount")
            {
                LogEntry.WriteInfo("请求parentAccount Auth");
                System.Console.WriteLine("请求parentAccount Auth");
                HttpWebResponse webResponse = HttpHandller.CreatePostHttpResponseReturnResp(url, 10000, headers, param);
                System.Net.WebHeaderCollection webHeaderCollection = webResponse.Headers;
                System.IO.Stream resStream = webResponse.GetResponseStream();
                // Disposing the reader also disposes the response stream; the headers were
                // captured beforehand.
                using (StreamReader sr = new StreamReader(resStream, Encoding.UTF8))
                {
                    JsonData = sr.ReadToEnd();
                }
                JObject respData = JsonConvert.DeserializeObject<JObject>(JsonData);
                if (respData != null)
                {


                    // A body without data.code makes this cast throw, and there is no surrounding
                    // try block, so the exception reaches the caller.
                    int status = (int)respData["data"]["code"];  //data.code
                    LogEntry.WriteInfo(string.Format("请求parentAccount 成功:{0}", status));
                    if (status == 1)
                    {
                        string xtoken = webHeaderCollection["x-auth-token"];
                        LogEntry.WriteInfo("请求parentAccount 成功,已获取X-Token");
                        return xtoken;
                    }
                    else
                    {
                        LogEntry.WriteInfo(string.Format("请求parentAccount 失败, {0}", respData["data"]["message"]));
                    }
                }
            }
            else
            {
                LogEntry.WriteInfo("请求subAccount Auth");
                HttpWebResponse webResponse = HttpHandller.CreatePostHttpResponseReturnResp(urlq, 10000, headers, param);
                System.Net.WebHeaderCollection webHeaderCollection = webResponse.Headers;
                System.IO.Stream resStream = webResponse.GetResponseStream();
                using (StreamReader sr = new StreamReader(resStream, Encoding.UTF8))
                {
                    JsonData = sr.ReadToEnd();
                }
                JObject respData = JsonConvert.DeserializeObject<JObject>(JsonData);
                if (respData != null)
                {


                    int status = (int)respData["data"]["code"];  //data.code
                    LogEntry.WriteInfo(string.Format("请求subAccount 成功:{0}", status));
                    if (status == 1)
                    {
                        string xtoken = webHeaderCollection["x-auth-token"];
                        LogEntry.WriteInfo("请求subAccount 成功,已获取X-Token");
                        return xtoken;
                    }
                    else
                    {
                        LogEntry.WriteInfo(string.Format("请求subAccount 失败, {0}", respData["data"]["message"]));
                    }
                }
            }


            return null;
        }

        /// <summary>
        /// Requests a login code from the remote service using the local token. Only one fixed
        /// status value counts as success; any other status, a parse failure, or a null
        /// deserialization result (whose status access throws into the catch) returns null.
        /// </summary>
        private static ClientCodeReq GetCylafenCode()
        {
            string url = bsURL + "/bs/user/get/code";
            ClientToken clientToken = GetClientToken();
            if (clientToken == null)
            {
                LogEntry.WriteInfo("请求客户端 cylafen code 失败,未获取到客户端token.");
                System.Console.WriteLine("请求客户端 cylafen code 失败,未获取到客户端token.");
                return null;
            }
            List<string> headers = new List<string>() { "token=" + clientToken.token };

            string JsonResult;
            JsonResult = HttpHandller.GetHttpResponse(url, 10000, headers, "application/json");
            try
            {

                ClientCodeReq clientCodeReq = new ClientCodeReq();
                clientCodeReq = JsonConvert.DeserializeObject<ClientCodeReq>(JsonResult);

                if (clientCodeReq.status == 11030609)
                {
                    LogEntry.WriteInfo("请求客户端 cylafen code 成功.");
                    System.Console.WriteLine("请求客户端 cylafen code 成功.");
                    return clientCodeReq;
                }
                else
                {
                    LogEntry.WriteInfo(string.Format("请求客户端 cylafen code 错误, reqCode:{0}", clientCodeReq.status));
                    System.Console.WriteLine(string.Format("请求客户端 cylafen code 错误. reqCode:{0}", clientCodeReq.status));
                    return null;
                }

            }
            catch (Exception ex)
            {
                LogEntry.WriteInfo("请求客户端 cylafen code 错误, ex:" + ex.Message);
                System.Console.WriteLine("请求客户端 cylafen code 错误. ex:" + ex.Message);
                return null;

            }


        }


        /// <summary>
        /// Returns true when the file fits within a limit, in gigabytes. A positive UI limit is
        /// checked first, and if the file is smaller the method returns at once. Otherwise the
        /// scheme limit decides: -1 (lookup failed) allows the file, a positive value is compared,
        /// and 0 or another negative value rejects it. For example, a 3 GB file with uiLimit 2
        /// fails the UI test, then passes with a scheme size of 5.
        /// </summary>
        public static bool GetFileSizeLimit(string fileName,string schemeId,int  uiLimit=0)
        {
            // 1024*1024*1024 = 1073741824 still fits in int. The products below promote to long,
            // so a limit of 4 or more gigabytes does not overflow.
            long GB = 1024 * 1024 * 1024;
            long size = FileHelper.GetFileSize(fileName);
            // The scheme limit is requested even when the UI limit ends up deciding the result.
            int maxSize =GetSchemeIdFileSize(schemeId);
            if (uiLimit>0)
            {
                long maxSizeR = uiLimit * GB;
                Console.WriteLine(string.Format("对比文件:{0},本地文件大小:{1},UI限制大小:{2}GB",fileName,size,uiLimit)); 
                LogEntry.WriteInfo(string.Format("对比文件:{0},本地文件大小:{1},UI限制大小:{2}GB", fileName, size, uiLimit));
                if (maxSizeR > size)
                {
                    return true;
                }
            }

            if (maxSize ==-1)
            {
                return true;
            }
           

            if (maxSize>0)
            {
                long maxSizeR = maxSize * GB;
                Console.WriteLine(string.Format("对比文件:{0},本地文件大小:{1},优化方案限制大小:{2}GB", fileName, size, maxSize));
                LogEntry.WriteInfo(string.Format("对比文件:{0},本地文件大小:{1},优化方案限制大小:{2}GB", fileName, size, maxSize));
                if (maxSizeR > size)
                {
                    return true;
                }
            }


            return false;
        }

    }
}
