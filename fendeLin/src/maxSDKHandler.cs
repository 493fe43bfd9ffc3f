/*
 * Runs MaxScript text inside 3ds Max by reflecting over the ManagedServices.MaxscriptSDK type,
 * which the static constructor loads once per application domain from a ManagedServices assembly.
 * init has to succeed before any Execute wrapper does real work. It uses the release number to
 * choose the call shape, and it records that choice in maxSdkMethod. excuteMS reads that value and
 * routes each typed wrapper to either the one-argument or the two-argument invoke. The Decrypt
 * wrappers first turn an encrypted script file into text, then log the file path and pass the text
 * to the matching Execute wrapper. All state is static and shared by every caller.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using fendeLin.maxScripts;



namespace fendeLin
{
    /// <summary>
    /// Max Script脚本执行入口
    /// </summary>
    public static class maxSDKHandler
    {
        /// <summary>
        /// It first loads ManagedServices.dll relative to the current working directory. Only on
        /// failure does it try the copies in the install folder.
        /// </summary>
        static maxSDKHandler()
        {
            // 遍历程序集
            try
            {
                LogEntry.WriteInfo("start loadin ManagedServices.dll");
                // Only an exception sends control to the install-folder fallbacks. GetType does
                // not throw when the type is absent, so an assembly that loads but lacks
                // ManagedServices.MaxscriptSDK leaves MaxscriptSDKClass null and no fallback is
                // tried.
                Assembly exeAssembly = Assembly.LoadFrom("./ManagedServices.dll");
                LogEntry.WriteInfo("Load in ManagedServices: " + exeAssembly.FullName);
                // 获取类型为ManagedServices.MaxscriptSDK的Type
                MaxscriptSDKClass = exeAssembly.GetType("ManagedServices.MaxscriptSDK");
                LogEntry.WriteInfo("load ManagedServices end.");
            }
            catch(Exception ex)
            {
                LogEntry.WriteInfo("Auto Load ManagedServices error:"+ex.ToString());
                // The New and Old attempts sit in separate try blocks, so a failure while loading
                // the New assembly still lets the Old one be tried.
                try
                {
                    // The "New" assembly is tried first; the "Old" one only when New gave no type.
                    string managedNewPath = ClientHandler.GetInstallDir() + "\\scripts\\3dsmax\\ManagedServicesNew.dll";
                    LogEntry.WriteInfo("Try Load ManagedServices New: " + managedNewPath);
                    // LoadFrom throws when the file is missing or cannot be loaded, and the catch
                    // below then only logs it.
                    Assembly managedNew = Assembly.LoadFrom(managedNewPath);
                    LogEntry.WriteInfo("Load in ManagedServices: " + managedNew.FullName);
                    MaxscriptSDKClass = managedNew.GetType("ManagedServices.MaxscriptSDK");
                    LogEntry.WriteInfo("load ManagedServices end.");
                }
                catch (Exception ex2)
                {
                    LogEntry.WriteInfo("Load Client ManagedServices New error:" + ex2.ToString());
                }
                try
                {
                    // Returning here ends the static constructor early. It skips only the Old
                    // attempt, and only because the New assembly already supplied the type.
                    if (MaxscriptSDKClass != null) return;
                    string managedOldPath = ClientHandler.GetInstallDir() + "\\scripts\\3dsmax\\ManagedServicesOld.dll";
                    LogEntry.WriteInfo("Try Load ManagedServices Old: " + managedOldPath);
                    Assembly managedOld = Assembly.LoadFrom(managedOldPath);
                    LogEntry.WriteInfo("Load in ManagedServices: " + managedOld.FullName);
                    MaxscriptSDKClass = managedOld.GetType("ManagedServices.MaxscriptSDK");
                    LogEntry.WriteInfo("load ManagedServices end.");
                }
                catch (Exception ex2)
                {
                    LogEntry.WriteInfo("Load Client ManagedServices Old error:" + ex2.ToString());
                }
            }
        }
        /// <summary>
        /// This stays null if every load fails, and the reflection calls below then throw.
        /// </summary>
        private static System.Type MaxscriptSDKClass;
        /// <summary>
        /// 0 means not initialized, 1 means the one-argument call, and 2 means the call with a
        /// source flag. It is set only by a successful init.
        /// </summary>
        private static int maxSdkMethod;
        /// <summary>
        /// Every Decrypt wrapper and DecryptMSbin use this key; testDecrypt is the only method that
        /// takes its key from the caller.
        /// </summary>
        private const string _key = "KEY_PLACEHOLDER_0123456789ABCDEF";
        /// <summary>
        /// inMaxVer is the release year, for example 2021 or 2024. The method returns true only
        /// when the probe script's boolean result is true, and it must succeed before excuteMS
        /// forwards any call.
        /// </summary>
        public static bool init(int inMaxVer)
        {
            LogEntry.WriteInfo(string.Format("当前3dsMax版本:{0}",inMaxVer));
            //2022以下是老版本必须要在init方法中处理，不能用excuteMS
            string oldInit = "fn zalreMex=(return True);zalreMex();print \"渲云效果图插件初始化完成.\"\r\n";
            bool initResult;
            // Releases before 2022 use the one-argument ExecuteBooleanMaxscriptQuery. Later
            // releases take an extra source argument.
            if (inMaxVer < 2022)
            {
                try
                {
                    // init calls the old invoker directly because excuteMS would refuse every call
                    // while maxSdkMethod is still 0.
                    bool temp = _excuteMS_old<bool>("ExecuteBooleanMaxscriptQuery", oldInit);
                    if (temp)
                    {
                        // From here on, excuteMS sends every Execute call through the one-argument
                        // form.
                        maxSdkMethod = 1;
                        LogEntry.WriteInfo("初始化旧版本ManagedServices成功");
                    }
                    else
                    {
                        LogEntry.WriteInfo("初始化旧版本ManagedServices失败");
                    }
                    initResult = temp;
                }
                catch (Exception ex)
                {
                    // A reflection failure, such as a null MaxscriptSDKClass, is logged and
                    // reported as false. maxSdkMethod keeps whatever value it had before.
                    LogEntry.WriteInfo("初始化旧版本ManagedServices错误:"+ex.ToString());
                    initResult = false;
                }
            }
            else
            {
                try
                {
                    // Releases 2022 and later take this branch: init(2022) comes here, while
                    // init(2021) goes to the branch above.
                    bool temp = _excuteMS_new<bool>("ExecuteBooleanMaxscriptQuery", oldInit);
                    if (temp)
                    {
                        maxSdkMethod = 2;
                        LogEntry.WriteInfo("初始化新版本ManagedServices成功");
                    }
                    else
                    {
                        LogEntry.WriteInfo("初始化新版本ManagedServices失败");
                    }
                    initResult = temp;
                }
                catch (Exception ex)
                {
                    LogEntry.WriteInfo("初始化新版本ManagedServices错误:" + ex.ToString());
                    initResult = false;
                }
            }
            return initResult;
        }
        /// <summary>
        /// 根据兼容版本调用入口
        /// 2022前调用_excuteMS_old
        /// 2022后调用_excuteMS_new
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="methodName"></param>
        /// <param name="msScripts"></param>
        /// <returns></returns>
        private static T excuteMS<T>(string methodName, string msScripts)
        {
            // Every Execute call before a successful init logs a message and returns default(T):
            // null, false or 0.
            if (maxSdkMethod > 0)
            {
                // A value of 1 selects the one-argument form. Any other positive value selects the
                // two-argument form, and init only ever sets that value to 2.
                if (maxSdkMethod == 1)
                {
                    return _excuteMS_old<T>(methodName, msScripts);
                }
                return _excuteMS_new<T>(methodName, msScripts);
            }
            else
            {
                LogEntry.WriteInfo("未找到 ManagedServices , 执行"+methodName+",失败");
                return default(T);
            }
        }
        private static T _excuteMS_old<T>(string methodName, string msScripts)
        {
            // GetMethod looks up by name alone, so it throws AmbiguousMatchException if the type
            // has more than one public static overload with this name.
            MethodInfo methodInfo = MaxscriptSDKClass.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static);
            if (methodInfo != null)
            {
                // 调用静态方法，并传递参数
                object result = methodInfo.Invoke(null, new object[] { msScripts });
                // The unboxing cast needs the host to return exactly T. A null result passes for
                // string but throws for bool, int or float, and exceptions raised inside the SDK
                // call arrive wrapped in TargetInvocationException.
                return (T)result;
            }
            else
            {
                LogEntry.WriteInfo("方法 " + methodName + " 在 old SDK 中未找到。");
                // This cast only works when T is string. For bool, int or float it throws
                // InvalidCastException.
                return (T)((object)"");
            }
        }
        private static T _excuteMS_new<T>(string methodName, string msScripts)
        {
            // The lookup is the same as in the old path; the two paths differ only in the argument
            // array they pass to Invoke.
            MethodInfo methodInfo = MaxscriptSDKClass.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static);
            if (methodInfo != null)
            {
                // This looks up a property by that literal name, which may be null, and passes the
                // result as the second argument.
                PropertyInfo sourceFlagProperty = MaxscriptSDKClass.GetProperty("ScriptSource.NotSpecified");
                // 调用静态方法，并传递参数
                object result = methodInfo.Invoke(null, new object[] { msScripts , sourceFlagProperty });
                return (T)result;
            }
            else
            {
                LogEntry.WriteInfo("方法 " + methodName + " 在 new SDK 中未找到。");
                return (T)((object)"");
            }
        }
        /// <summary>
        /// The five typed wrappers differ only in the SDK method name and the T used for the cast,
        /// so each T must match what that SDK method returns.
        /// </summary>
        public static string ExecuteMaxscriptCommand(string maxScriptString)
        {
            return excuteMS<string>("ExecuteMaxscriptCommand", maxScriptString);
        }
        public static string ExecuteStringMaxscriptQuery(string maxScriptString)
        {
            return excuteMS<string>("ExecuteStringMaxscriptQuery", maxScriptString);
        }
        public static bool ExecuteBooleanMaxscriptQuery(string maxScriptString)
        {
            return excuteMS<bool>("ExecuteBooleanMaxscriptQuery", maxScriptString);
        }
        public static int ExecuteIntMaxscriptQuery(string maxScriptString)
        {
            return excuteMS<int>("ExecuteIntMaxscriptQuery", maxScriptString);
        }
        public static float ExecuteFloatMaxscriptQuery(string maxScriptString)
        {
            return excuteMS<float>("ExecuteFloatMaxscriptQuery", maxScriptString);
        }

        /// <summary>
        /// Sends a one-line command through the command path and discards the reply.
        /// </summary>
        public static void test()
        {
            string t = "print $";
            ExecuteMaxscriptCommand(t);
        }
        /// <summary>
        /// 执行.msbin 加密后的 maxScript脚本
        /// </summary>
        /// <param name="msbin">加密的脚本</param>
        /// <returns></returns>
        public static string ExecuteMaxscriptCommandDecrypt(string msbin)
        {
            // All encrypted scripts share this one built-in key.
            string maxScript = FileEncryptionHelper.DecryptFileStream(msbin, _key);
            // Only the encrypted file's path is logged; the decrypted script text is not.
            LogEntry.WriteInfo("执行:" + msbin + "|ExecuteMaxscriptCommand");
            return ExecuteMaxscriptCommand(maxScript);
        }
        public static string ExecuteStringMaxscriptQueryDecrypt(string msbin)
        {
            string maxScript = FileEncryptionHelper.DecryptFileStream(msbin, _key);
            LogEntry.WriteInfo("执行:" + msbin + "|ExecuteStringMaxscriptQuery");
            return ExecuteStringMaxscriptQuery(maxScript);
        }
        public static bool ExecuteBooleanMaxscriptQueryDecrypt(string msbin)
        {
            string maxScript = FileEncryptionHelper.DecryptFileStream(msbin, _key);
            LogEntry.WriteInfo("执行:" + msbin + "|ExecuteBooleanMaxscriptQuery");
            return ExecuteBooleanMaxscriptQuery(maxScript);
        }
        public static int ExecuteIntMaxscriptQueryDecrypt(string msbin)
        {
            string maxScript = FileEncryptionHelper.DecryptFileStream(msbin, _key);
            LogEntry.WriteInfo("执行:" + msbin + "|ExecuteIntMaxscriptQuery");
            return ExecuteIntMaxscriptQuery(maxScript);
        }
        public static float ExecuteFloatMaxscriptQueryDecrypt(string msbin)
        {
            string maxScript = FileEncryptionHelper.DecryptFileStream(msbin, _key);
            LogEntry.WriteInfo("执行:" + msbin + "|ExecuteFloatMaxscriptQuery");
            return ExecuteFloatMaxscriptQuery(maxScript);
        }

        /// <summary>
        /// Returns the decrypted text without running it; maxScriptLoader calls this when it loads
        /// a script file.
        /// </summary>
        public static string DecryptMSbin(string msbin)
        {
            string maxScript = FileEncryptionHelper.DecryptFileStream(msbin, _key);
            return maxScript;
        }

        /// <summary>
        /// The decrypted script text is written to the log in full before it runs.
        /// </summary>
        public static void testDecrypt(string msbin,string key)
        {
            // The caller supplies the key, and the script then runs through
            // ExecuteMaxscriptCommand, so it still needs a prior successful init.
            string maxScript = FileEncryptionHelper.DecryptFileStream(msbin, key);
            LogEntry.WriteInfo("测试-解密:" + msbin + ":文本||" + maxScript + "||");
            ExecuteMaxscriptCommand(maxScript);
        }
    }
}
