/*
 * Matches the plugins installed locally against a cloud list and picks, for each matched plugin,
 * the cloud version to use. GetFileMatchPluginInfo runs the pluginsmatch.mse script through
 * loadms, queries MaxScript for the local list, fetches the cloud list and hands both to
 * _comparePluginInfo. That method pairs lines by plugin name and uses VersionDistance to rank
 * cloud versions. Results go into the static pluginInfos list, which each comparison replaces, so
 * it holds only the last call's output.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using fendeLin.maxScripts;

namespace fendeLin
{
    public static class PluginMatch
    {
        /// <summary>
        /// Replaced, not appended to, by each _comparePluginInfo call; a caller still holding the
        /// previous list keeps seeing the previous entries.
        /// </summary>
        public static List<PluginInfo> pluginInfos = new List<PluginInfo>();

        /// <summary>
        /// 加载本地插件列表计算脚本
        /// </summary>
        /// <returns>
        /// true:加载成功 false:加载失败
        /// </returns>
        private static bool loadms()
        {
            string path = ClientHandler.GetInstallDir() + "\\scripts\\3dsmax" + "\\pluginsmatch.mse";
            if (FileHelper.FileExists(path))
            {
                maxScriptLoader maxScript = new maxScriptLoader(path);
                string returnStr = maxScript.excute();
                LogEntry.WriteInfo("执行:" + maxScript.maxFunctionModuleName + "成功，返回信息:" + returnStr + ";");
                // Returns true once the script file exists and has been run; the text the script
                // returns is only logged, not checked.
                return true;

            }
            else
            {
                LogEntry.WriteInfo("执行:PluginMatch 失败,mse 文件不存在");
                return false;
            }
        }

        /// <summary>
        /// 获得本地插件信息
        /// </summary>
        /// <returns></returns>
        public static string GetFilePluginVersion()
        {
            // The query runs only after loadms has executed the script file. When the file is
            // missing, this method returns an empty string, and _comparePluginInfo turns that into
            // an empty list because its single empty line is skipped.
            if (PluginMatch.loadms())
            {
                string ms = "plugInMatchingObj=plugInMatchingnew();plugInMatchingObj.getLocalFilePlugin();";
                string localPlugins = maxSDKHandler.ExecuteStringMaxscriptQuery(ms);
                return localPlugins;
            }
            return "";
        }
        /// <summary>
        /// Scores how far apart two dotted numeric versions are, comparing part by part from the
        /// left. Both strings must consist only of integer parts, or int.Parse throws. Example: 1.0
        /// vs 2.1 gives 1*10000+1 = 10001, while 2.0 vs 2.1 gives 0*10000+1 = 1.
        /// </summary>
        static long VersionDistance(string version1, string version2)
        {
            Console.WriteLine("version1 " + version1, version1);
            Console.WriteLine("version2 " + version2, version2);
            //将版本字符串转换成整数数组
            int[] v1 = version1.Split('.').Select(int.Parse).ToArray();
            int[] v2 = version2.Split('.').Select(int.Parse).ToArray();
            //确保两个数组的长度相同
            int length = Math.Max(v1.Length, v2.Length);
            // Padding with zeros makes 2 compare like 2.0.0, so 2 vs 2.0.1 scores 0, 0, 1 for a
            // distance of 1.
            Array.Resize(ref v1, length);
            Array.Resize(ref v2, length);
            //计算两个版本号之间的差距
            long distance = 0;
            for (int i = 0; i < length; i++)
            {
                // Each part weighs 10000 times the part after it, so a different major version is
                // farther than any minor difference: 5.0 is nearer to 5.9 than to 4.0.
                distance = distance * 10000 + Math.Abs(v1[i] - v2[i]);
            }
            return distance;
        }
        /// <summary>
        /// 通过云端插件列表比对获取需要更新插件信息及插件路径
        /// </summary>
        /// <returns></returns>
        public static List<PluginInfo> GetFileMatchPluginInfo()
        {
            string localPlugins = GetFilePluginVersion();
            string cloudPlugins = ClientHandler.GetSoftwareList("");
            LogEntry.WriteInfo("本地插件版本信息:" + localPlugins);
            LogEntry.WriteInfo("云端插件版本信息:" + cloudPlugins);
            return _comparePluginInfo(localPlugins, cloudPlugins);
        }
        /// <summary>
        /// Local lines are expected as name|version and cloud lines as name|version,version,...,
        /// and a matched line lacking '|' throws at the [1] index. Every local line is tried
        /// against every cloud line, so a plugin listed twice on either side yields more than one
        /// entry.
        /// </summary>
        public static List<PluginInfo> _comparePluginInfo(string localPlugins, string cloudPlugins)
        {
            pluginInfos = new List<PluginInfo>();

            // 分割字符串
            string[] plugins1 = localPlugins.Split(new[] { "\r\n" }, StringSplitOptions.None);
            // Lines are split on CRLF only, so a list separated by bare LF stays a single line.
            string[] plugins2 = cloudPlugins.Split(new[] { "\r\n" }, StringSplitOptions.None);
            // 遍历第一个字符串数组中的每个字符串
            foreach (string scene in plugins1)
            {
                foreach (string rule in plugins2)
                {
                    // Empty lines, such as the one after a trailing CRLF, are skipped.
                    if (!scene.Equals("") & !rule.Equals(""))
                    {
                        // 获取匹配得字符串两项相同得项目
                        //获取待匹配字符串
                        string sceneName = scene.Split('|')[0];
                        //获取匹配字符串
                        string ruleName = rule.Split('|')[0];
                        string localVersion;
                        //进行字符串匹配
                        if (sceneName.ToLower() == ruleName.ToLower())
                        {
                            // Next, the local version has * replaced by 0. A lone * becomes 0 and
                            // takes the highest-version branch below, while 5.* becomes 5.0 and is
                            // ranked by distance.
                            LogEntry.WriteInfo("匹配插件本地:" + scene + " 云端: " + rule);
                            // 如果找到匹配项，则执行操作
                            localVersion = scene.Split('|')[1].Replace("*", "0");
                            string ruleVersion = rule.Split('|')[1];
                            //拆分出来
                            string[] ruleVersionArray = ruleVersion.Split(',');

                            string near_scene;
                            if (localVersion == "0")
                            {
                                // Picks the highest parseable cloud version, and among versions
                                // equal as Version objects the shorter string wins.
                                // Version.TryParse needs two to four parts, so a bare 5 is dropped
                                // here and in the distance branch.
                                near_scene = ruleVersionArray
                                .Where(v =>
                                {
                                    // 判断当前字符串是否可以被转化为版本号
                                    Version dummy;
                                    return Version.TryParse(v, out dummy);
                                })
                                .OrderByDescending(v =>
                                {
                                    // 将符合条件的版本号按照长度和顺序倒排序
                                    return new Version(v);
                                })
                                .ThenBy(v => v.Length)
                                // 选取位数最多
                                .FirstOrDefault();
                            }
                            else
                            {
                                // Picks the cloud version with the smallest VersionDistance;
                                // OrderBy is stable, so ties keep cloud-list order. Example: local
                                // 2.1 against 1.0,2.0,3.5 scores 10001, 1 and 10004, so 2.0 is
                                // picked.
                                near_scene = ruleVersionArray
                                .Where(v =>
                                {
                                    // 判断当前字符串是否可以被转化为版本号
                                    Version dummy;
                                    return Version.TryParse(v, out dummy);
                                })
                                .OrderBy(v =>
                                {
                                    // 计算待匹配字符串与规则数组中的每个字符串的差距
                                    return VersionDistance(v, localVersion);
                                })
                                .FirstOrDefault();
                            }
                            //如果没有找到匹配则使用最后一个版本的插件
                            if (null == near_scene || near_scene == "")
                            {
                                // Reached only when no cloud entry parses as a Version. The last
                                // raw entry is used even if it is not a version string, and for a
                                // line like name| it is empty.
                                near_scene = ruleVersionArray[ruleVersionArray.Length-1];
                            }
                            LogEntry.WriteInfo("匹配到的最接近的" + sceneName + "版本是: " + near_scene);
                            Console.WriteLine("匹配到的最接近的" + sceneName + "版本是: " + near_scene);
                            // originalVersion keeps the local version after the * replacement, not
                            // the raw text.
                            PluginInfo temp = new PluginInfo();
                            temp.name = sceneName;
                            temp.version = near_scene;
                            temp.originalVersion = localVersion;
                            pluginInfos.Add(temp);

                        }
                    }
                }
            }
            return pluginInfos;
        }
    }
}
