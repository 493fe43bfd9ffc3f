// Stand-in for 3ds Max's ManagedServices.MaxscriptSDK (the 2022-on form: a script and a source
// flag). It runs no MaxScript. Each script is answered from scene.json in the current folder, a
// JSON object keyed by the function that a script calls (e.g. "max_version_()", "parserCameras()",
// "getOutputPath"): of the keys that the script holds, the one it holds last gives the answer,
// and with none the answer is empty, false or 0. Every script handed in, commands included, is
// appended to scripts.log in the same folder.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace ManagedServices
{
    public static class MaxscriptSDK
    {
        public static string ExecuteMaxscriptCommand(string script, object source)
        {
            return Answer<string>("ExecuteMaxscriptCommand", script) ?? "";
        }

        public static string ExecuteStringMaxscriptQuery(string script, object source)
        {
            return Answer<string>("ExecuteStringMaxscriptQuery", script) ?? "";
        }

        public static bool ExecuteBooleanMaxscriptQuery(string script, object source)
        {
            return Answer<bool>("ExecuteBooleanMaxscriptQuery", script);
        }

        public static int ExecuteIntMaxscriptQuery(string script, object source)
        {
            return Answer<int>("ExecuteIntMaxscriptQuery", script);
        }

        public static float ExecuteFloatMaxscriptQuery(string script, object source)
        {
            return Answer<float>("ExecuteFloatMaxscriptQuery", script);
        }

        private static T Answer<T>(string method, string script)
        {
            File.AppendAllText("scripts.log", "-- " + method + Environment.NewLine + script + Environment.NewLine);
            var scene = File.Exists("scene.json")
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText("scene.json"))
                : new Dictionary<string, object>();
            string called = null;
            int at = -1;
            foreach (string function in scene.Keys)
            {
                int last = (script ?? "").LastIndexOf(function, StringComparison.Ordinal);
                if (last > at)
                {
                    at = last;
                    called = function;
                }
            }
            if (called == null || scene[called] == null)
            {
                return default(T);
            }
            return (T)Convert.ChangeType(scene[called], typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
