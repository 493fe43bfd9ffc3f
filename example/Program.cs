using System;
using fendeLin;
using Newtonsoft.Json;

namespace Example
{
    /// <summary>
    /// Does the host's part (thirdKey, init), then resolves the open scene with the client's
    /// default renderer, prints it as JSON and submits it to the client.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            ClientHandler.thirdKey(0);
            if (!maxSDKHandler.init(2022))
            {
                Console.WriteLine("3ds Max did not answer.");
                return 1;
            }
            int renderer = ClientHandler.GetDefRenderer("");
            if (!analyzer.Resolve(renderer))
            {
                Console.WriteLine("The scene could not be resolved (renderer " + renderer + ").");
                return 1;
            }
            object resolved = renderer == 1 ? (object)analyzer.vrParamInfo : analyzer.crParamInfo;
            string job = JsonConvert.SerializeObject(resolved, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            Console.WriteLine("Resolved scene:");
            Console.WriteLine(job);
            bool submitted = ClientHandler.SubmitJob(job);
            Console.WriteLine(submitted ? "Submitted: the client took the job." : "Submit failed.");
            return submitted ? 0 : 1;
        }
    }
}
