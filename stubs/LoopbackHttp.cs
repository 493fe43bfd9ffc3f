// Minimal HTTP/1.1 for the stand-ins on loopback, shared by the client replacement and the farm
// stand-in: one request a connection, answered with JSON, then the connection is closed.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;

namespace Stubs
{
    public class LoopbackHttp
    {
        public string Method;
        public Uri Url;
        public NameValueCollection Query;
        public readonly Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string Body = "";

        /// <summary>
        /// Reads one request; start holds what the caller has already read of it.
        /// </summary>
        public static LoopbackHttp Read(Stream stream, string start)
        {
            var head = new StringBuilder(start);
            while (head.Length < 4 || head.ToString(head.Length - 4, 4) != "\r\n\r\n")
            {
                int next = stream.ReadByte();
                if (next < 0)
                {
                    throw new EndOfStreamException();
                }
                head.Append((char)next);
            }
            string[] lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            string[] requestLine = lines[0].Split(' ');
            var request = new LoopbackHttp { Method = requestLine[0], Url = new Uri("http://127.0.0.1" + requestLine[1]) };
            request.Query = System.Web.HttpUtility.ParseQueryString(request.Url.Query);
            for (int i = 1; i < lines.Length; i++)
            {
                int colon = lines[i].IndexOf(':');
                request.Headers[lines[i].Substring(0, colon)] = lines[i].Substring(colon + 1).Trim();
            }
            string length;
            if (request.Headers.TryGetValue("Content-Length", out length))
            {
                // Only a Content-Length body is read. A chunked body, which HTTP/1.1 also allows,
                // is left unread and Body stays empty.
                request.Body = Encoding.UTF8.GetString(ReadExactly(stream, int.Parse(length)));
            }
            return request;
        }

        public static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return buffer;
        }

        public static void Respond(Stream stream, int status, string json, Dictionary<string, string> headers)
        {
            byte[] body = Encoding.UTF8.GetBytes(json);
            // Every status but 200 gets the reason phrase Not Found, whatever its code.
            var head = new StringBuilder("HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\n");
            head.Append("Content-Type: application/json; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n");
            foreach (var header in headers)
            {
                head.Append(header.Key + ": " + header.Value + "\r\n");
            }
            byte[] headBytes = Encoding.ASCII.GetBytes(head.Append("\r\n").ToString());
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(body, 0, body.Length);
        }
    }
}
