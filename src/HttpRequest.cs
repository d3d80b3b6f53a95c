using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace WelneRix
{
    /// <summary>
    /// A reply's status and its body as UTF-8 text.
    /// </summary>
    class HttpResponse
    {
        public HttpStatusCode StatusCode;
        public string Content;
    }

    /// <summary>
    /// Every network call of the program. Requests go through WebRequest, so the system proxy
    /// setting applies. No answer at all gives null; an error status still comes back as a
    /// response with its code and body.
    /// </summary>
    class HttpRequest
    {
        public delegate void HttpRequestCompletedDelegate(HttpResponse response);

        public static HttpResponse DoGet(string url)
        {
            try
            {
                return ReadResponse(DoGetBinary(url));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void DoGetAsync(string url, HttpRequestCompletedDelegate callback)
        {
            RunAsync(() => DoGet(url), callback);
        }

        /// <summary>
        /// The caller reads the body from the response stream and closes it.
        /// </summary>
        public static HttpWebResponse DoGetBinary(string url)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                return GetResponse(request);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Posts the body as it is; isFormData sends it as form fields, otherwise as JSON.
        /// </summary>
        public static HttpResponse DoPostDirect(string url, string body, bool isFormData)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = isFormData ? "application/x-www-form-urlencoded" : "application/json; charset=utf-8";
                byte[] data = Encoding.UTF8.GetBytes(body ?? "");
                request.ContentLength = data.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                return ReadResponse(GetResponse(request));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void DoPostDirectAsync(string url, string body, bool isFormData, HttpRequestCompletedDelegate callback)
        {
            RunAsync(() => DoPostDirect(url, body, isFormData), callback);
        }

        private static HttpWebResponse GetResponse(HttpWebRequest request)
        {
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                return (HttpWebResponse)e.Response;
            }
        }

        private static HttpResponse ReadResponse(HttpWebResponse webResponse)
        {
            if (webResponse == null)
            {
                return null;
            }
            using (webResponse)
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8))
            {
                HttpResponse response = new HttpResponse();
                response.StatusCode = webResponse.StatusCode;
                response.Content = reader.ReadToEnd();
                return response;
            }
        }

        /// <summary>
        /// The callback runs on the calling thread's context when it has one (the UI thread), so
        /// it may change controls directly.
        /// </summary>
        private static void RunAsync(Func<HttpResponse> request, HttpRequestCompletedDelegate callback)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            ThreadPool.QueueUserWorkItem(state =>
            {
                HttpResponse response = request();
                if (callback == null)
                {
                    return;
                }
                if (context != null)
                {
                    context.Post(o => callback(response), null);
                }
                else
                {
                    callback(response);
                }
            });
        }
    }
}
