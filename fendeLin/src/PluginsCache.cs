/*
 * Plain data shapes that Json.NET fills from responses: PluginsCache, RowsItem and PluginsItem
 * mirror the plugin list; ClientToken and ClientCodeReq hold token and code replies.
 */
using System.Collections.Generic;

namespace fendeLin
{
    public class PluginsItem
    {
        public string plugin { get; set; }
        public List<string> version { get; set; }
    }

    public class RowsItem
    {
        public List<PluginsItem> plugins { get; set; }
        public string software { get; set; }
    }

    public class PluginsCache
    {
        public List<RowsItem> rows { get; set; }
    }

    public class ClientToken
    {
        public string token { get; set; }
        public int userId { get; set; }
    } 

    public class ClientCodeReq
    {
        public string code { get; set; }
        public string accountType { get; set; }

        public int status { get; set; }

    }
}
