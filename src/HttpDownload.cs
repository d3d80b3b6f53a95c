/*
 * Copies the body of one HTTP GET into a file on a background thread, and exposes the size and
 * progress through public fields that another thread can poll. stopDownload sets a volatile flag
 * that is checked before each 8 KB read, so a stop takes effect after the current buffer. Any
 * failure ends the thread silently; the caller only sees that totalDownloadedByte stops growing.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace WelneRix
{
    /// <summary>
    /// Downloads one file on a background thread; fileSize and totalDownloadedByte can be read
    /// while it runs.
    /// </summary>
    class HttpDownload
    {
        public long fileSize;
        public long totalDownloadedByte;
        private volatile bool stopped;

        public void DownloadAsync(string url, string path)
        {
            Thread thread = new Thread(() => Download(url, path));
            thread.IsBackground = true;
            thread.Start();
        }

        public void stopDownload()
        {
            stopped = true;
        }

        private void Download(string url, string path)
        {
            try
            {
                using (HttpWebResponse response = HttpRequest.DoGetBinary(url))
                {
                    // No reply or a status other than 200 returns before File.Create, so no file
                    // is made.
                    if (response == null || response.StatusCode != HttpStatusCode.OK)
                    {
                        return;
                    }
                    // ContentLength is -1 when the server sends no length, so fileSize is not
                    // always a usable total.
                    fileSize = response.ContentLength;
                    using (Stream stream = response.GetResponseStream())
                    using (FileStream file = File.Create(path))
                    {
                        byte[] buffer = new byte[8192];
                        int read;
                        while (!stopped && (read = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            file.Write(buffer, 0, read);
                            totalDownloadedByte += read;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
