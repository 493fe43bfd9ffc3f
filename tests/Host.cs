using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Farm;
using fendeLin;
using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The host's part, as 3ds Max's launcher does it, on the stand-ins: the client replacement
    /// started from an install folder of its own, the farm's hosts routed to the farm stand-in,
    /// thirdKey(0), and init(2022) with ManagedServices.dll and scene.json in the current folder.
    /// </summary>
    public class Host : IDisposable
    {
        public static readonly string RunDir = AppDomain.CurrentDomain.BaseDirectory;
        public readonly string InstallDir;
        public readonly FarmServer Farm = new FarmServer(Path.Combine(RunDir, "farm"));
        private readonly Process client;

        public Host()
        {
            Environment.CurrentDirectory = RunDir;
            InstallDir = Path.Combine(Path.GetTempPath(), "client-" + Guid.NewGuid().ToString("N"));
            client = StartClient(0, InstallDir);
            FarmHosts.Register(Farm.Port);
            ClientHandler.thirdKey(0);
            Scene(new Dictionary<string, object>());
            Assert.True(maxSDKHandler.init(2022));
        }

        /// <summary>
        /// Copies the client replacement into an install folder and starts it there.
        /// </summary>
        public static Process StartClient(int brand, string installDir)
        {
            Directory.CreateDirectory(installDir);
            foreach (string file in new[] { "CylaFenXGT.exe", "fendeLin.dll", "Newtonsoft.Json.dll", "settings.json" })
            {
                File.Copy(Path.Combine(RunDir, file), Path.Combine(installDir, file), true);
            }
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(installDir, "CylaFenXGT.exe") + "\" " + brand) { UseShellExecute = false, RedirectStandardOutput = true };
            Process process = Process.Start(start);
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
            Assert.NotNull(line);
            return process;
        }

        /// <summary>
        /// Writes the scene that the 3ds Max stand-in answers from; zalreMex() answers true.
        /// </summary>
        public void Scene(Dictionary<string, object> answers)
        {
            answers["zalreMex()"] = true;
            File.WriteAllText(Path.Combine(RunDir, "scene.json"), JsonConvert.SerializeObject(answers));
            File.Delete(Path.Combine(RunDir, "scripts.log"));
        }

        /// <summary>
        /// What the 3ds Max stand-in was handed since the scene was written.
        /// </summary>
        public string Scripts()
        {
            string log = Path.Combine(RunDir, "scripts.log");
            return File.Exists(log) ? File.ReadAllText(log) : "";
        }

        /// <summary>
        /// Changes the client's settings file, which it reads on every request.
        /// </summary>
        public void Settings(string name, object value)
        {
            string file = Path.Combine(InstallDir, "settings.json");
            var settings = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file));
            settings[name] = value;
            File.WriteAllText(file, JsonConvert.SerializeObject(settings));
        }

        public void Dispose()
        {
            client.Kill();
            client.WaitForExit();
            Directory.Delete(InstallDir, true);
            Farm.Dispose();
        }
    }

    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<Host> { }
}
