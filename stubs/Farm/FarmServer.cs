// Stand-in for the farm's web hosts (gw and the dev/test gw, bs, op), served on a loopback port.
// Sign-in and adverts are plain: any client token gets a one-time code for AccountType, a code
// signs in once at the login path of its account type, and the X-Auth-Token it gives opens the
// render-mode list and the advert. The render modes, the plugin catalogue and the plans come from
// render-modes.json, software-and-plugins.json and schemes.json in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using Stubs;

namespace Farm
{
    public class FarmServer : IDisposable
    {
        public const int CodeIssued = 11030609;
        public readonly int Port;
        /// <summary>
        /// The account type that the next code is issued for: parentAccount or subAccount.
        /// </summary>
        public string AccountType = "parentAccount";
        private readonly string dataDir;
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Dictionary<string, string> codes = new Dictionary<string, string>();
        private readonly HashSet<string> authTokens = new HashSet<string>();

        public FarmServer(string dataDir)
        {
            this.dataDir = dataDir;
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Listen) { IsBackground = true }.Start();
        }

        private void Listen()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                using (client)
                {
                    try
                    {
                        Serve(client.GetStream());
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("farm request failed: " + ex.Message);
                    }
                }
            }
        }

        private void Serve(Stream stream)
        {
            LoopbackHttp request = LoopbackHttp.Read(stream, "");
            string path = request.Url.AbsolutePath;
            string token, authToken;
            request.Headers.TryGetValue("token", out token);
            request.Headers.TryGetValue("X-Auth-Token", out authToken);
            bool signedIn = authTokens.Contains(authToken ?? "");
            var headers = new Dictionary<string, string>();
            int status = 200;
            JToken answer;
            if (path == "/bs/user/get/code")
            {
                if (string.IsNullOrEmpty(token))
                {
                    answer = new JObject { ["status"] = 11030401, ["message"] = "token missing" };
                }
                else
                {
                    string code = Guid.NewGuid().ToString("N");
                    codes[code] = AccountType;
                    answer = new JObject { ["status"] = CodeIssued, ["code"] = code, ["accountType"] = AccountType };
                }
            }
            else if (path == "/bs/system/softwareAndPlugins")
            {
                answer = string.IsNullOrEmpty(token) ? new JObject() : Data("software-and-plugins.json");
            }
            else if (path == "/xmax-console/user/login" || path == "/xmax-console/user/login/sub")
            {
                string code = (string)JObject.Parse(request.Body)["code"] ?? "";
                string accountType;
                bool valid = codes.TryGetValue(code, out accountType) && accountType == (path.EndsWith("/sub") ? "subAccount" : "parentAccount");
                codes.Remove(code);
                if (valid)
                {
                    string issued = Guid.NewGuid().ToString("N");
                    authTokens.Add(issued);
                    headers["x-auth-token"] = issued;
                }
                answer = Envelope(valid, valid ? "success" : "code invalid", null);
            }
            else if (path == "/xmax-console/plugin/panel/render/mode/list/front")
            {
                answer = Envelope(signedIn, signedIn ? "success" : "not signed in", signedIn ? Data("render-modes.json") : null);
            }
            else if (path == "/xmax-console/plugin/panel/advertisement/latest")
            {
                string brand = request.Query["brand"];
                answer = Envelope(signedIn, signedIn ? "success" : "not signed in", signedIn ? new JObject
                {
                    ["url"] = "https://www.cloudfarm.example/promotion?brand=" + brand,
                    ["staticResourceUrl"] = "https://static.cloudfarm.example/advert/brand" + brand + ".png",
                } : null);
            }
            else if (path == "/customer/scheme/allSchemeList")
            {
                answer = string.IsNullOrEmpty(token) ? new JObject { ["code"] = 401 } : new JObject { ["code"] = 200, ["data"] = Data("schemes.json") };
            }
            else
            {
                status = 404;
                answer = new JObject { ["message"] = "not found" };
            }
            LoopbackHttp.Respond(stream, status, answer.ToString(Newtonsoft.Json.Formatting.None), headers);
        }

        private static JObject Envelope(bool ok, string message, JToken data)
        {
            return new JObject
            {
                ["status"] = 1,
                ["code"] = 200,
                ["message"] = "success",
                ["data"] = new JObject { ["code"] = ok ? 1 : 0, ["message"] = message, ["data"] = data },
            };
        }

        private JToken Data(string file)
        {
            return JToken.Parse(File.ReadAllText(Path.Combine(dataDir, file)));
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
