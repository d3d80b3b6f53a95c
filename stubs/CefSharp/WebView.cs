// Stand-in for CefSharp.WinForms.WebView. It draws the address it holds and, when the request
// handler answered the document locally, the size of that answer (the bytes from the stream's
// position on, as a browser reads them). It fetches nothing and runs no
// JavaScript. The page's side of the bridge is SendToNative (also reached by typing a message into
// its input line and pressing Enter); EvaluateScript answers only the bridge's _fetchQueue and
// writes every other script to standard output.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class WebView : Control, IWebBrowser, INotifyPropertyChanged
    {
        private const string QueueSignal = "wvjbscheme://__WVJB_QUEUE_MESSAGE__";
        private readonly List<string> queue = new List<string>();
        private readonly TextBox input = new TextBox();
        private long answeredBytes = -1;

        public event EventHandler LoadCompleted;
        public event PropertyChangedEventHandler PropertyChanged;

        public string Address { get; private set; }
        public bool IsBrowserInitialized { get; private set; }
        public IRequestHandler RequestHandler { get; set; }
        public ILifeSpanHandler LifeSpanHandler { get; set; }

        public WebView(string address, BrowserSettings settings)
        {
            Address = address;
            input.Dock = DockStyle.Bottom;
            input.KeyDown += (sender, e) =>
            {
                if (e.KeyCode != Keys.Enter || input.Text.Trim().Length == 0)
                    return;
                e.SuppressKeyPress = true;
                string message = input.Text;
                input.Text = "";
                SendToNative(message);
            };
            Controls.Add(input);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            IsBrowserInitialized = true;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("IsBrowserInitialized"));
        }

        public void Load(string url)
        {
            Address = url;
            answeredBytes = -1;
            Invalidate();
            if (Navigate(url))
                return;
            if (RequestHandler != null)
            {
                RequestResponse requestResponse = new RequestResponse(url);
                RequestHandler.OnBeforeResourceLoad(this, requestResponse);
                if (requestResponse.Stream != null)
                    answeredBytes = requestResponse.Stream.Length - requestResponse.Stream.Position;
            }
            if (LoadCompleted != null)
                LoadCompleted(this, EventArgs.Empty);
        }

        public void Reload()
        {
            Load(Address);
        }

        /// <summary>
        /// Queues one bridge message and signals it the way the page does.
        /// </summary>
        public void SendToNative(string messageJson)
        {
            lock (queue)
            {
                queue.Add(messageJson);
            }
            Navigate(QueueSignal);
        }

        public object EvaluateScript(string script)
        {
            if (script.Trim() == "WebViewJavascriptBridge._fetchQueue();")
            {
                lock (queue)
                {
                    string messages = "[" + string.Join(",", queue) + "]";
                    queue.Clear();
                    return messages;
                }
            }
            Console.WriteLine("EvaluateScript: " + script);
            return null;
        }

        private bool Navigate(string url)
        {
            return RequestHandler != null && RequestHandler.OnBeforeBrowse(this, new Request(url), NavigationType.Other, false);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            string text = Address;
            if (answeredBytes >= 0)
                text += "\n" + answeredBytes + " bytes";
            e.Graphics.DrawString(text, Font, Brushes.Black, new RectangleF(8, 8, Width - 16, Height - 40));
        }

        private class Request : IRequest
        {
            public Request(string url)
            {
                Url = url;
            }

            public string Url { get; private set; }
        }

        private class RequestResponse : IRequestResponse
        {
            public RequestResponse(string url)
            {
                Request = new Request(url);
            }

            public IRequest Request { get; private set; }
            public Stream Stream { get; private set; }

            public void RespondWith(Stream stream, string mimeType)
            {
                Stream = stream;
            }
        }
    }
}
