// Working replacement for the desktop client CylaFenXGT.exe. On start it writes its registry
// settings as its installer would, makes sure its install folder (this program's folder) holds the
// scripts\3dsmax\*.mse files, then listens on 127.0.0.1:46155 (46255 for brand 1, the first
// argument). On that one port it answers HTTP GET /user/config, /user/infos and /vip/scheme from
// settings.json, and takes raw job submissions (a 4-byte little-endian length, then the UTF-8
// JSON), storing each one in jobs\. The shipped .mse scripts are hidden: the files made here
// hold stand-in text, encrypted with the library's own FileEncryptionHelper and key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using fendeLin.maxScripts;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Stubs;

namespace CylaFenXGT
{
    public static class Program
    {
        const string ScriptKey = "KEY_PLACEHOLDER_0123456789ABCDEF";
        static readonly string InstallDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');

        public static void Main(string[] args)
        {
            int brand = args.Length > 0 ? int.Parse(args[0]) : 0;
            JObject settings = Settings();
            string cache = Path.Combine(InstallDir, "cache");
            // Brand 1's installer writes only the Uninstall key that thirdKey(1) reads.
            string keyPath = brand == 1 ? @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\2527232b-1b71-5b60-a803-a34afe942ef4" : @"SOFTWARE\Valroro\CylaFenXGT\Settings";
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
            {
                key.SetValue("InstallDir", InstallDir);
                if (brand != 1)
                {
                    key.SetValue("Language", (string)settings["Language"]);
                    key.SetValue("version", (string)settings["version"]);
                    key.SetValue("CGCache", Path.Combine(cache, "CGCache"));
                    key.SetValue("SPCache", Path.Combine(cache, "SPCache"));
                }
                key.Flush();
            }
            string scripts = Path.Combine(InstallDir, "scripts", "3dsmax");
            Directory.CreateDirectory(scripts);
            Directory.CreateDirectory(Path.Combine(InstallDir, "jobs"));
            foreach (string name in new[] { "parserfile", "pluginsmatch", "fenmeZo", "optimizationPlan" })
            {
                string mse = Path.Combine(scripts, name + ".mse");
                if (!File.Exists(mse))
                {
                    string plain = Path.GetTempFileName();
                    File.WriteAllText(plain, "-- stand-in for " + name + ".mse: the shipped script is hidden and not recreated\r\n");
                    FileEncryptionHelper.EncryptFile(plain, mse, ScriptKey);
                    File.Delete(plain);
                }
            }

            var listener = new TcpListener(IPAddress.Loopback, brand == 1 ? 46255 : 46155);
            listener.Start();
            Console.WriteLine("CylaFenXGT listening on " + listener.LocalEndpoint + ", install folder " + InstallDir);
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    try
                    {
                        Serve(client.GetStream());
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("request failed: " + ex.Message);
                    }
                }
            }
        }

        static JObject Settings()
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(InstallDir, "settings.json")));
        }

        static void Serve(NetworkStream stream)
        {
            byte[] head = LoopbackHttp.ReadExactly(stream, 4);
            if (Encoding.ASCII.GetString(head) != "GET ")
            {
                int length = BitConverter.ToInt32(head, 0);
                string job = Encoding.UTF8.GetString(LoopbackHttp.ReadExactly(stream, length));
                string file = Path.Combine(InstallDir, "jobs", "job-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fffffff") + ".json");
                File.WriteAllText(file, job, new UTF8Encoding(false));
                Console.WriteLine("job stored: " + file);
                return;
            }
            LoopbackHttp request = LoopbackHttp.Read(stream, "GET ");
            JObject settings = Settings();
            var answer = new JObject();
            int status = 200;
            if (request.Url.AbsolutePath == "/user/config")
            {
                foreach (string name in new[] { "ResultDirType", "ResultDir", "CustomProjectEn", "ProjectManager", "ProjectManager2" })
                {
                    answer[name] = settings[name];
                }
            }
            else if (request.Url.AbsolutePath == "/user/infos")
            {
                answer["token"] = settings["token"];
                answer["userId"] = settings["userId"];
            }
            else if (request.Url.AbsolutePath == "/vip/scheme")
            {
                JToken size = settings["schemes"]?[request.Query["schemeId"] ?? ""];
                if (size != null)
                {
                    answer["size"] = size;
                }
            }
            else
            {
                status = 404;
            }
            LoopbackHttp.Respond(stream, status, answer.ToString(Newtonsoft.Json.Formatting.None), new Dictionary<string, string>());
        }
    }
}
