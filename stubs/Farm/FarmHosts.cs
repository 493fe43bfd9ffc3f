// Helper for the example and the tests: sends the requests that the library makes to the farm's
// fixed https addresses to the farm stand-in on this machine, and records each address asked for.
using System;
using System.Collections.Generic;
using System.Net;

namespace Farm
{
    public class FarmHosts : IWebRequestCreate
    {
        public static readonly string[] Hosts =
        {
            "https://gw.cloudfarm.example",
            "http://dev-gw.cloudfarm.example",
            "https://test-gw.cloudfarm.example",
            "https://bs.cloudfarm.example",
            "https://op.cloudfarm.example",
        };

        /// <summary>
        /// Every address that a request asked for, in order.
        /// </summary>
        public static readonly List<string> Requests = new List<string>();

        private readonly int port;

        private FarmHosts(int port)
        {
            this.port = port;
        }

        public static void Register(int port)
        {
            foreach (string host in Hosts)
            {
                WebRequest.RegisterPrefix(host, new FarmHosts(port));
            }
        }

        public WebRequest Create(Uri uri)
        {
            lock (Requests)
            {
                Requests.Add(uri.AbsoluteUri);
            }
            return WebRequest.CreateDefault(new Uri("http://127.0.0.1:" + port + uri.PathAndQuery));
        }
    }
}
