/*
 * Wraps HttpWebRequest for three calls: a GET that returns the body as text, a JSON POST that
 * returns the body as text, and a JSON POST that hands the open response to the caller. Each call
 * first sets the process-wide ServicePointManager.SecurityProtocol, so it affects every other
 * request in the process. Each turns off keep-alive and takes extra headers as "name=value"
 * strings. SpeedMode, SpeedModeData and SpeedDataItem are plain property bags nested in that
 * order: an outer status, code and message, an inner code and message, and a list of items. None
 * of the calls catches errors, so timeouts and HTTP error statuses surface as WebException from
 * GetResponse.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;


namespace fendeLin
{
    //加速模式
    //sample
    /*
     * {
     "status":1,
    "code":200,
    "message":"success",
    "data":[
        {
        "id":1,
        "name":"普通模式（推荐）",
        "renderModeId":1,
        "queue":12,
        "priceDescribe":"<img src=\"/Public/upload/rendercenter_renderprice_desc/2018-10-26/5bd32d0242477.png\" alt=\"\">",
        "staticResourceId":4052,
        "status":1,
        "displayOrder":2,
        "frameBeginTime":"0.0",
        "frameEndTime":"0.0",
        "frameContent":"",
        "frameStatus":1,
        "operator":1,
        "modifiedTime":"2018-07-16 16:56:58",
        "staticResourceUrl":"/Public/upload/rendercenter_render_mode/2018-09-25/5baa1e8a86d25.png"
        },
       {Json 2},
       {Json 3}...
        ]  
     }
     
     */
    public class SpeedDataItem
    {
        public int id { get; set; }
        public string name { get; set; }
        public int renderModeId { get; set; }
        public int queue { get; set; }
        public string priceDescribe { get; set; }
        public int staticResourceId { get; set; }
        public int status { get; set; }
        public int displayOrder { get; set; }
        public string frameBeginTime { get; set; }
        public string frameEndTime { get; set; }
        public string frameContent { get; set; }
        public int frameStatus { get; set; }
        /// <summary>
        /// The @ prefix lets the C# keyword serve as a property name, so the member is still named
        /// "operator" for serializers and reflection.
        /// </summary>
        public string @operator { get; set; }
        public string modifiedTime { get; set; }
        public string staticResourceUrl { get; set; }
    }

    /// <summary>
    /// Middle layer: its data holds the list of SpeedDataItem entries.
    /// </summary>
    public class SpeedModeData
    {
        public int code { get; set; }
        public string message { get; set; }
        public List<SpeedDataItem> data { get; set; }
    }

    /// <summary>
    /// Outer envelope; its data is a single SpeedModeData, not a list.
    /// </summary>
    public class SpeedMode
    {
        public string status { get; set; }
        public int code { get; set; }
        public string message { get; set; }
        public SpeedModeData data { get; set; }
    }

    public class HttpHandller
    {
        private static readonly SecurityProtocolType tlsProtocal = SecurityProtocolType.Tls12;
        private static readonly SecurityProtocolType tls13Protocal = SecurityProtocolType.Tls13;
        //带请求头 的GET
        public static string GetHttpResponse(string url, int Timeout, List<string> headers = null, string ctype = "text/html;charset=UTF-8")
        {
            // Asking for Tls13 makes the setter throw where the runtime or OS does not support it.
            // The catch then retries with Tls12 and the older TLS versions, without Tls13. This
            // repeats on every request.
            try { ServicePointManager.SecurityProtocol = tlsProtocal | tls13Protocal; } catch { ServicePointManager.SecurityProtocol = tlsProtocal | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls; }
            // A URL that does not create an HttpWebRequest, such as an ftp one, makes this cast
            // throw InvalidCastException.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            request.ContentType = ctype;
            // A null UserAgent means no User-Agent header is sent.
            request.UserAgent = null;
            // Timeout is in milliseconds and bounds the wait in GetResponse.
            request.Timeout = Timeout;
            // With keep-alive off, the request asks for Connection: close, so each call opens a
            // new connection.
            request.KeepAlive = false;

            //请求头
            if (headers != null)
            {
                foreach (string kv in headers)
                {
                    // Each header is given as "name=value" and split at the first '=', so a value
                    // may itself contain '='. An entry with no '=' is sent empty.
                    string[] arr = kv.Split(new[] { '=' }, 2);
                    // Names that HttpWebRequest reserves for its own properties, such as
                    // Content-Type or User-Agent, throw ArgumentException when set through
                    // Headers.
                    if (arr.Length == 2)
                        request.Headers[arr[0]] = arr[1];
                    else
                        request.Headers[arr[0]] = "";
                }
            }

            // Any non-success status code throws WebException here, so error response bodies are
            // never read by this method.
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            Stream myResponseStream = response.GetResponseStream();
            // The body is always decoded as UTF-8, whatever charset the server declares.
            StreamReader myStreamReader = new StreamReader(myResponseStream, Encoding.GetEncoding("utf-8"));
            string retString;
            try
            {
                retString = myStreamReader.ReadToEnd();
            }
            finally
            {
                // The finally block closes the response and streams whether or not ReadToEnd
                // succeeds, and any exception still propagates.
                response.Close();
                myStreamReader.Close();
                myResponseStream.Close();
            }

            return retString;

        }
        // 带请求头的POST --自定义Content-Type
        public static string CreatePostHttpResponse(string url, int Timeout = 10000, List<string> headers = null, string paramters = null)
        {
            string sContent = "";
            try { ServicePointManager.SecurityProtocol = tlsProtocal | tls13Protocal; } catch { ServicePointManager.SecurityProtocol = tlsProtocal | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls; }
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            // Unlike the GET, the content type here is fixed to JSON.
            request.ContentType = "application/json";
            request.Timeout = Timeout;
            request.KeepAlive = false;

            //请求头
            if (headers != null)
            {
                foreach (string kv in headers)
                {
                    string[] arr = kv.Split(new[] { '=' }, 2);
                    if (arr.Length == 2)
                        request.Headers[arr[0]] = arr[1];
                    else
                        request.Headers[arr[0]] = "";
                }
            }

            //构建请求参数
            if (paramters != null)
            {
                // ContentLength is the UTF-8 byte count, not the character count; "é" counts as 2
                // bytes. It has to be set before GetRequestStream.
                byte[] postBytes = Encoding.UTF8.GetBytes(paramters);
                request.ContentLength = postBytes.Length;
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(postBytes, 0, postBytes.Length);
                // Closing the request stream completes the body before GetResponse is called. With
                // null parameters, the POST goes out with no body.
                requestStream.Close();
            }

            HttpWebResponse myResponse = (HttpWebResponse)request.GetResponse();
            Stream responseStream = myResponse.GetResponseStream();

            // Disposing the reader also closes the response stream, which releases the connection.
            using (StreamReader myStreamReader = new StreamReader(responseStream, Encoding.UTF8))
            {
                //在这里对接收到的页面内容进行处理
                sContent = myStreamReader.ReadToEnd();
            }

            return sContent;
        }

        // 带请求头的POST --自定义Content-Type
        public static HttpWebResponse CreatePostHttpResponseReturnResp(string url, int Timeout = 10000, List<string> headers = null, string paramters = null)
        {
            try { ServicePointManager.SecurityProtocol = tlsProtocal | tls13Protocal; } catch { ServicePointManager.SecurityProtocol = tlsProtocal | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls; }
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/json";
            request.Timeout = Timeout;
            request.KeepAlive = false;

            //请求头
            if (headers != null)
            {
                foreach (string kv in headers)
                {
                    string[] arr = kv.Split(new[] { '=' }, 2);
                    if (arr.Length == 2)
                        request.Headers[arr[0]] = arr[1];
                    else
                        request.Headers[arr[0]] = "";
                }
            }

            //构建请求参数
            if (paramters != null)
            {
                byte[] postBytes = Encoding.UTF8.GetBytes(paramters);
                request.ContentLength = postBytes.Length;
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(postBytes, 0, postBytes.Length);
                requestStream.Close();
            }

            // The caller owns this open response and must close or dispose it to free the
            // connection.
            HttpWebResponse myResponse = (HttpWebResponse)request.GetResponse();
            return myResponse;
        }

    }
}
