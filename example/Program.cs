using System;
using System.Collections.Generic;
using System.IO;
using Farm;
using fendeLin;
using Newtonsoft.Json;

namespace Example
{
    /// <summary>
    /// Routes the farm's hosts to the farm stand-in and does the host's part (thirdKey, init). It
    /// lists the speed modes, resolves the open scene with the client's default renderer, takes
    /// the scene's plugins matched against the farm's catalogue as the panel does, prints the job
    /// as JSON and submits it to the client.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            var farm = new FarmServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "farm"));
            FarmHosts.Register(farm.Port);
            ClientHandler.thirdKey(0);
            if (!maxSDKHandler.init(2022))
            {
                Console.WriteLine("3ds Max did not answer.");
                return 1;
            }
            foreach (SpeedDataItem mode in ClientHandler.GetSpeedMode() ?? new List<SpeedDataItem>())
            {
                Console.WriteLine("Speed mode " + mode.id + ": " + mode.name + ", " + mode.priceDescribe);
            }
            int renderer = ClientHandler.GetDefRenderer("");
            if (!analyzer.Resolve(renderer))
            {
                Console.WriteLine("The scene could not be resolved (renderer " + renderer + ").");
                return 1;
            }
            List<PluginInfo> plugins = PluginMatch.GetFileMatchPluginInfo();
            object resolved;
            if (renderer == 1)
            {
                analyzer.vrParamInfo.plugins = plugins;
                resolved = analyzer.vrParamInfo;
            }
            else
            {
                analyzer.crParamInfo.plugins = plugins;
                resolved = analyzer.crParamInfo;
            }
            string job = JsonConvert.SerializeObject(resolved, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            Console.WriteLine("Resolved scene:");
            Console.WriteLine(job);
            bool submitted = ClientHandler.SubmitJob(job);
            Console.WriteLine(submitted ? "Submitted: the client took the job." : "Submit failed.");
            Console.WriteLine("Farm addresses asked for: " + string.Join(", ", FarmHosts.Requests));
            return submitted ? 0 : 1;
        }
    }
}
