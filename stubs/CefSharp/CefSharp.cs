// Stand-in for CefSharp (the Chromium browser library), which no registry serves here and which is
// Windows-only native code. It holds the types MainForm and ViewRequest use and no others; it
// renders nothing and runs no JavaScript.
using System.IO;
using System.Net;

namespace CefSharp
{
    public class Settings
    {
        public string CachePath { get; set; }
    }

    public class BrowserSettings
    {
    }

    public static class CEF
    {
        public static Settings Settings { get; private set; }

        public static bool Initialize(Settings settings)
        {
            Settings = settings;
            return true;
        }
    }

    public enum NavigationType
    {
        Other
    }

    public interface IWebBrowser
    {
    }

    public interface IRequest
    {
        string Url { get; }
    }

    public interface IRequestResponse
    {
        IRequest Request { get; }
        void RespondWith(Stream stream, string mimeType);
    }

    public interface IDownloadHandler
    {
    }

    public interface IRequestHandler
    {
        bool GetAuthCredentials(IWebBrowser browser, bool isProxy, string host, int port, string realm, string scheme, ref string username, ref string password);
        bool GetDownloadHandler(IWebBrowser browser, string mimeType, string fileName, long contentLength, ref IDownloadHandler handler);
        bool OnBeforeBrowse(IWebBrowser browser, IRequest request, NavigationType navigationType, bool isRedirect);
        bool OnBeforeResourceLoad(IWebBrowser browser, IRequestResponse requestResponse);
        void OnResourceResponse(IWebBrowser browser, string url, int status, string statusText, string mimeType, WebHeaderCollection headers);
    }

    public interface ILifeSpanHandler
    {
        bool OnBeforePopup(IWebBrowser browser, string url, ref int x, ref int y, ref int width, ref int height);
        void OnBeforeClose(IWebBrowser browser);
    }
}
