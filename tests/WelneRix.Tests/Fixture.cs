using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using HostStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelneRix.Tests
{
    /// <summary>
    /// Every test starts on a fresh application-data folder and database, with the outside hosts
    /// served from a fresh folder by the host stand-in through the proxy setting.
    /// </summary>
    public abstract class Fixture : IDisposable
    {
        private static readonly StringWriter hostLog = new StringWriter();
        private static HostServer host;
        protected static string HostFolder;
        protected readonly string Root;
        private System.Windows.Forms.Timer messageBoxTimer;

        protected Fixture()
        {
            Root = Path.Combine(Path.GetTempPath(), "welnerix-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Root, "config"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            if (host == null)
            {
                HostFolder = Path.Combine(Root, "hosts");
                host = new HostServer(HostFolder, hostLog);
                host.Start(0);
                WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", host.Port);
                Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + host.Port);
            }
            foreach (string dir in Directory.Exists(HostFolder) ? Directory.GetDirectories(HostFolder) : new string[0])
            {
                Directory.Delete(dir, true);
            }
            lock (hostLog)
            {
                hostLog.GetStringBuilder().Clear();
            }
            // The download manager's timers rebuild a cleared manager from the database on their own
            // threads, so it is rebuilt here, after the database, before any timer can.
            Sqlite.init();
            SetStatic(typeof(elleria.ADCommon), "configuration", null);
            SetStatic(typeof(downloader.DownloadTaskManager), "_sharedManager", null);
            downloader.DownloadTaskManager.SharedManager();
        }

        /// <summary>
        /// As under Application.Run: what is posted to the UI thread runs while WaitFor pumps.
        /// </summary>
        protected static void UseUiThreadContext()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        }

        public void Dispose()
        {
            if (messageBoxTimer != null)
                messageBoxTimer.Dispose();
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                form.Dispose();
            }
            MainForm.playForm = null;
        }

        protected static string HostLog
        {
            get { lock (hostLog) { return hostLog.ToString(); } }
        }

        protected static void Serve(string url, string content)
        {
            Serve(url, Encoding.UTF8.GetBytes(content));
        }

        /// <summary>
        /// http://HOST/PATH?QUERY is served from HostFolder/HOST/PATH?QUERY.
        /// </summary>
        protected static void Serve(string url, byte[] content)
        {
            string path = Path.Combine(HostFolder, url.Substring("http://".Length));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, content);
        }

        protected static void SetStatic(Type type, string name, object value)
        {
            type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
        }

        /// <summary>
        /// Pumps the UI thread's messages until the condition holds or the time runs out.
        /// </summary>
        protected static bool WaitFor(Func<bool> condition, int milliseconds = 15000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                if (condition())
                    return true;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return condition();
        }

        /// <summary>
        /// Closes every message box as it opens and keeps its text (Mono's message box keeps it in
        /// a field of its own).
        /// </summary>
        protected StringBuilder CloseMessageBoxes()
        {
            StringBuilder texts = new StringBuilder();
            messageBoxTimer = new System.Windows.Forms.Timer { Interval = 50 };
            messageBoxTimer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (form.GetType().Name.Contains("MessageBox"))
                    {
                        foreach (FieldInfo field in form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(string)))
                            texts.Append(field.GetValue(form)).Append('\n');
                        form.Close();
                    }
                }
            };
            messageBoxTimer.Start();
            return texts;
        }

        /// <summary>
        /// A 16-bit mono PCM WAV of silence, long enough for libVLC to play and end.
        /// </summary>
        protected static byte[] Wav(double seconds)
        {
            int rate = 8000, samples = (int)(rate * seconds);
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(36 + samples * 2);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(rate);
            writer.Write(rate * 2);
            writer.Write((short)2);
            writer.Write((short)16);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(samples * 2);
            writer.Write(new byte[samples * 2]);
            return stream.ToArray();
        }
    }
}
