// Stand-in for the Unity engine (UnityEngine.Networking, UnityEngine.Ping): UnityWebRequest doing real HTTP with
// HttpClient on a background task (isDone turns true when it ends) and Ping doing a real ICMP echo (isDone turns
// true only on a reply, as Unity's never completes for an address that doesn't answer).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Ping
    {
        volatile bool done;
        int ms = -1;

        public Ping(string address)
        {
            Task.Run(async () =>
            {
                try
                {
                    using (var ping = new System.Net.NetworkInformation.Ping())
                    {
                        var reply = await ping.SendPingAsync(address, 1000);
                        if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                        {
                            ms = (int)reply.RoundtripTime;
                            done = true;
                        }
                    }
                }
                catch (Exception) { }
            });
        }

        public bool isDone => done;
        public int time => done ? ms : -1;
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Every request in this stub fails as a network error after 30 seconds, from the shared
        /// client's timeout. Unity's default timeout of 0 sets no limit.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        byte[] body;
        volatile bool done;

        UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var request = new UnityWebRequest(uri, "POST");
            request.body = Encoding.UTF8.GetBytes(string.Join("&", formFields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value ?? ""))));
            request.headers["Content-Type"] = "application/x-www-form-urlencoded";
            return request;
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            var request = new UnityWebRequest(uri, "PUT") { body = bodyData };
            request.headers["Content-Type"] = "application/octet-stream";
            return request;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public bool isDone => done;

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation { webRequest = this };
            // The request runs on a thread-pool task, so isDone, responseCode, error and the
            // operation's completion change on that thread between frames. Unity updates them on
            // the main thread.
            Task.Run(async () =>
            {
                await Send();
                done = true;
                operation.Complete();
            });
            return operation;
        }

        async Task Send()
        {
            try
            {
                using (var message = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    if (body != null) message.Content = new ByteArrayContent(body);
                    foreach (var h in headers)
                    {
                        if (message.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                        if (message.Content == null) continue;
                        message.Content.Headers.Remove(h.Key);
                        message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    using (var response = await client.SendAsync(message))
                    {
                        responseCode = (long)response.StatusCode;
                        downloadHandler.text = await response.Content.ReadAsStringAsync();
                        if (responseCode >= 400)
                        {
                            isHttpError = true;
                            error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }

        /// <summary>
        /// Dispose does nothing here, and a request still in flight runs to its end. Unity's
        /// Dispose frees the request's resources.
        /// </summary>
        public void Dispose() { }
    }
}
