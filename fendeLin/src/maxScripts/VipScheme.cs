/*
 * Loads a JSON list of render plans into shared static state, runs a MAXScript file from the
 * install directory, and then answers lookups by plan name. InitReadVipScheme must run first with
 * a non-empty cache, because every other method reads jsonArray and would fail on null.
 * GetParamsByName flattens one plan's paramList into a pipe-separated string of comma-separated
 * fields. The limit getters split that string again and read fields by position.
 * ExcuteParamsByName passes the same string to the setVIPParamSetting executeUserSelect call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace fendeLin.maxScripts
{
    public static class VipScheme
    {
        /// <summary>
        /// Array of plan objects taken from the cache's "data" member. Only InitReadVipScheme
        /// assigns it, and only when the cache string is non-empty.
        /// </summary>
        private static JArray jsonArray;
        /// <summary>
        /// Renderer code that GetAllPlanNames compares with each plan's renderType.
        /// </summary>
        private static int _renderer;
        public static bool InitReadVipScheme(int renderer = 0)
        {
            _renderer = renderer;
            LogEntry.WriteInfo(string.Format("初始化优化方案渲染器类型:{0},0:Vray|1:Corona", _renderer));
            string CGScheme = ClientHandler.GetCGCache();
            LogEntry.WriteInfo("加载优化方案:" + CGScheme);
            if (CGScheme != "")
            {
                // If the cache text has no "data" array, the "as JArray" cast yields null, and
                // reading Count on the next line throws.
                JObject jChangedFile = JsonConvert.DeserializeObject<JObject>(CGScheme);
                jsonArray = jChangedFile["data"] as JArray;//把jArray转换成jsonArray对象
                Console.WriteLine(String.Format("获取到总方案数量 {0}", jsonArray.Count));

                string VipScriptPath = ClientHandler.GetInstallDir() + @"\scripts\3dsmax\" + "optimizationPlan.mse";
                if (FileHelper.FileExists(VipScriptPath))
                {
                    maxScriptLoader scriptLoader = new maxScriptLoader(VipScriptPath);
                    scriptLoader.excute();
                }
                else
                {
                    Console.WriteLine("vip优化mse不存在:" + VipScriptPath);
                    LogEntry.WriteInfo("vip优化mse不存在:" + VipScriptPath);
                    // jsonArray has already been assigned by this point, so the lookups work even
                    // though this path reports false.
                    return false;
                }
                return true;
            }
            else
            {
                Console.WriteLine("未获取到优化方案.");
                LogEntry.WriteInfo("未获取到优化方案.");
                return false;
            }
        }

        /// <summary>
        /// Each entry of the plan's paramList becomes
        /// "paramName,paramSelect,value1,value2,schemeId,status|". For example, topPixel with
        /// select "a", value1 "2.5", empty value2, scheme 7 and status 1 gives
        /// "topPixel,a,2.5,null,7,1|". An unknown plan name gives "". Because of the trailing "|",
        /// splitting the result leaves an empty last element.
        /// </summary>
        private static string GetParamsByName(string planName)
        {
            string str = "";
            List<string> strParamsList = new List<string>();

            for (int i = 0; i < jsonArray.Count; i++)
            {
                JToken jtName = jsonArray[i]["name"] as JValue;
                JToken jtParam = jsonArray[i]["paramList"] as JArray;

                if ((string)jtName == planName)
                {
                    foreach (JToken param in jtParam)
                    {
                        strParamsList.Add((string)param["paramName"]);
                        strParamsList.Add(",");
                        strParamsList.Add((string)param["paramSelect"]);
                        strParamsList.Add(",");
                        // An empty value is written as the text null, so the later fields keep
                        // their positions: index 2 is value1 and index 3 is value2.
                        if ((string)param["paramValue1"] != "")
                        {
                            strParamsList.Add((string)(param["paramValue1"]));
                        }
                        else
                        {
                            strParamsList.Add("null");
                        }
                        strParamsList.Add(",");
                        if ((string)param["paramValue2"] != "")
                        {
                            strParamsList.Add((string)(param["paramValue2"]));
                        }
                        else
                        {
                            strParamsList.Add("null");
                        }
                        strParamsList.Add(",");
                        strParamsList.Add((string)param["schemeId"]);
                        strParamsList.Add(",");
                        strParamsList.Add((string)param["status"]);
                        strParamsList.Add("|");
                    }
                    // Only the first plan with a matching name is used.
                    break;
                }

            }
            for (int j = 0; j < strParamsList.Count; j++)
            {
                str += strParamsList[j];
            }
            return str;
        }

        public static void ExcuteParamsByName(string planName)
        {
            string paramsStr = GetParamsByName(planName);
            // Backslashes are doubled before quotes are escaped. If the order were reversed, the
            // backslash added before each quote would be doubled as well. For example, a"b becomes
            // a\"b.
            string escapedParams = paramsStr.Replace("\\", "\\\\").Replace("\"", "\\\"");
            // The whole parameter string goes into one quoted MAXScript string literal.
            string MaxSctipt = "vipSc = setVIPParamSetting(); vipSc.executeUserSelect \"" + escapedParams + "\"";
            LogEntry.WriteInfo("执行VIP 方案名称" + planName + ",命令行 " + MaxSctipt);
            maxSDKHandler.ExecuteMaxscriptCommand(MaxSctipt);
        }
        /// <summary>
        /// A plan is listed only when its chargeRender string parses to exactly one entry. An empty
        /// chargeRender gives zero entries, so that plan is skipped.
        /// </summary>
        public static List<string> GetAllPlanNames()
        {
            List<string> nameStringList = new List<string>();


            for (int i = 0; i < jsonArray.Count; i++)
            {
                JToken jtName = jsonArray[i]["name"] as JValue;
                JToken jtChargeRender = jsonArray[i]["chargeRender"] as JValue;
                List<string> chargeRenderList = new List<string>();

                Console.WriteLine(string.Format("速度模式:{0},{1}", jtName, jtChargeRender));
                LogEntry.WriteInfo(string.Format("速度模式:{0},{1}", jtName, jtChargeRender));

                if ((string)jtChargeRender != "")
                {
                    // chargeRender holds JSON text inside a string value, so it is parsed as a
                    // separate array.
                    JArray chargeRender = JArray.Parse((string)jtChargeRender);//进行jsonText转换
                    foreach (JToken charge in chargeRender)
                    {
                        string speed = (string)charge["speed"];

                        chargeRenderList.Add(speed);
                    }
                }
                if (chargeRenderList.Count == 1)
                {
                    // If renderType cannot be read as an int, the plan is still listed, but only
                    // when the renderer code is 0.
                    try
                    {
                        JToken renderType = jsonArray[i]["renderType"] as JValue;
                        if ((int)renderType == _renderer)
                        {
                            nameStringList.Add((string)jtName);
                        }
                    }
                    catch
                    {
                        if (_renderer == 0)
                        {
                            nameStringList.Add((string)jtName);
                        }
                    }
                }
                else
                {
                    Console.WriteLine(string.Format("速度模式:{0}不为单一项目,将不显示.", jtName));
                    LogEntry.WriteInfo(string.Format("速度模式:{0}不为单一项目,将不显示.", jtName));
                }

            }
            return nameStringList;

        }
        /// <summary>
        /// Returns the topPixel limit in pixels, taken from value1 (index 2) and treated as
        /// millions. For example, "2.5" becomes 2500000. The result is 0 when no segment matches or
        /// when parsing fails, including when the value is the text null. Callers therefore read 0
        /// as no limit.
        /// </summary>
        public static int GetParamsWHLimition(string planName)
        {
            string paramsStr = "";
            paramsStr = GetParamsByName(planName);

            string[] returnStrArray = paramsStr.Split('|');
            foreach (String temp in returnStrArray)
            {
                // The match is on any segment that contains this text anywhere, not only in the
                // name field. The first such segment decides the result.
                if (temp.Contains("topPixel"))
                {
                    try
                    {
                        Console.WriteLine("获取到最大分辨率限制参数:" + temp);
                        string[] KV = temp.Split(',');
                        Console.WriteLine("获取到最大分辨率限制str:" + KV[2]);
                        float Pixel = float.Parse(KV[2]);
                        int WHSize = (int)(Pixel * 1000000);

                        Console.WriteLine(string.Format("获取方案内:{0},最大分辨率为:{1}", planName, WHSize));
                        LogEntry.WriteInfo(string.Format("获取方案内:{0},最大分辨率为:{1}", planName, WHSize));

                        return WHSize;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("获取到最大分辨率限制 Error :" + ex.ToString());
                        return 0;
                    }
                }
            }
            LogEntry.WriteInfo("获取方案内:" + planName + ",无最大分辨率限制");
            return 0;
        }
        /// <summary>
        /// Reads value2 (index 3) as a percentage and converts it to a fraction, so "35%" becomes
        /// 0.35. Returns -1 when no segment matches. Parse errors are not caught here, so they
        /// reach the caller.
        /// </summary>
        public static float GetParamsVRayPhotonProportion(string planName)
        {
            string paramsStr = GetParamsByName(planName);
            string[] returnStrArray = paramsStr.Split('|');
            foreach (String temp in returnStrArray)
            {
                if (temp.Contains("photonProportion"))
                {
                    Console.WriteLine("获取方案内:" + planName + ",光子比例:" + temp);
                    string[] KV = temp.Split(',');
                    string Pro = KV[3];
                    float ProValue = (float.Parse(Pro.Replace("%", "")) / 100);

                    Console.WriteLine(string.Format("获取方案内:{0},光子比例:{1}", planName, ProValue));

                    return ProValue;
                }
            }
            return -1;
        }

        /// <summary>
        /// Looks up the plan's own "id" member, not the schemeId fields of its parameters. Returns
        /// 0 when no plan has that name.
        /// </summary>
        public static int GetParamsSchemeID(string planName)
        {
            string paramsStr = GetParamsByName(planName);


            for (int i = 0; i < jsonArray.Count; i++)
            {
                string jtName = jsonArray[i]["name"].ToString();
                if (planName == jtName)
                {
                    int schemeId = (int)jsonArray[i]["id"];
                    Console.WriteLine(string.Format("获取方案内:{0},方案ID:{1}", planName, schemeId));
                    return schemeId;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the "speed" of the first chargeRender entry in the first plan whose name matches
        /// and whose chargeRender is non-empty. A plan whose array is empty does not stop the
        /// search, and the search goes on to later plans. Returns 0 when nothing is found.
        /// </summary>
        public static int GetParamsSpeedRateLimition(string planName)
        {
            for (int i = 0; i < jsonArray.Count; i++)
            {
                JToken jtName = jsonArray[i]["name"] as JValue;
                JToken jtChargeRender = jsonArray[i]["chargeRender"] as JValue;

                if ((string)jtName == planName && (string)jtChargeRender != "")
                {
                    JArray chargeRender = JArray.Parse((string)jtChargeRender);//进行jsonText转换
                    foreach (JToken charge in chargeRender)
                    {
                        int speedNum = (int)charge["speed"];
                        Console.WriteLine(string.Format("当前方案名:{0},速度模式{1}", planName, speedNum));
                        LogEntry.WriteInfo(string.Format("当前方案名:{0},速度模式{1}", planName, speedNum));

                        return speedNum;
                    }
                }
            }
            LogEntry.WriteInfo("获取方案内:" + planName + ",渲染速度模式出错.");
            return 0;
        }

        /// <summary>
        /// Each limit starts at 0, which stands for unset. Every one is read from value1 (index 2).
        /// Because the checks use else-if, a segment that contains "iterations" is never read as
        /// renderTime or noiseExtreme. When several segments match the same limit, the later one
        /// overwrites the earlier. Parse failures throw to the caller.
        /// </summary>
        public static CoronaLimitObject GetParamsCoronaRenderLimition(string planName)
        {
            CoronaLimitObject valObj = new CoronaLimitObject();
            valObj.iterations = 0;
            valObj.renderTime = 0;
            valObj.noiseExtreme = 0;
            string paramsStr = GetParamsByName(planName);
            string[] returnStrArray = paramsStr.Split('|');
            foreach (String temp in returnStrArray)
            {
                if (temp.Contains("iterations"))
                {
                    string[] KV = temp.Split(',');
                    string itStr = KV[2];
                    int IT = int.Parse(itStr);

                    Console.WriteLine(string.Format("获取方案内:{0},iterations限制:{1}", planName, IT));

                    valObj.iterations = IT;
                }
                else if (temp.Contains("renderTime"))
                {
                    string[] KV = temp.Split(',');
                    string renderTimeStr = KV[2];
                    float RT = float.Parse(renderTimeStr);

                    Console.WriteLine(string.Format("获取方案内:{0},renderTime限制:{1}", planName, RT));

                    valObj.renderTime = RT;
                }
                else if (temp.Contains("noiseExtreme"))
                {
                    string[] KV = temp.Split(',');
                    string NoiseExtreme = KV[2];
                    float ET = float.Parse(NoiseExtreme);
                    Console.WriteLine(string.Format("获取方案内:{0},noiseExtreme:{1}", planName, ET));
                    valObj.noiseExtreme = ET;
                }
            }
            return valObj;
        }
    }
}
