using System;
using System.Collections.Generic;
using MoonSharp.Interpreter;

namespace WelneRix
{
    /// <summary>
    /// Runs the script of an &lt;mp4&gt; node. definition(hd) returns the segments as
    /// {url=..., duration=seconds, bytes=n}; a url of "{{PENDING}}" is asked of segmentUrl(index)
    /// when it is needed. A script that fails, or has no definition, leaves no segments.
    /// </summary>
    public class LuaScript
    {
        public int clarity;
        public List<string> UrlSegments = new List<string>();
        public List<int> Durations = new List<int>();
        public List<int> VideoBytes = new List<int>();

        private const string PENDING = "{{PENDING}}";
        private readonly Script script = new Script(CoreModules.Preset_SoftSandbox);

        /// <summary>
        /// The text runs as it comes: the server's encoding of it is not known here.
        /// </summary>
        public void ExecuteEncrypted(string scriptText)
        {
            try
            {
                lock (script)
                {
                    script.DoString(scriptText);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// clarity must be set before this is called.
        /// </summary>
        public void ExecuteScriptEncrypted(string scriptText)
        {
            ExecuteEncrypted(scriptText);
            DefinitionCall(clarity == 1);
        }

        public void DefinitionCall(bool hd)
        {
            UrlSegments.Clear();
            Durations.Clear();
            VideoBytes.Clear();
            try
            {
                lock (script)
                {
                    DynValue definition = script.Globals.Get("definition");
                    if (definition.Type != DataType.Function)
                    {
                        return;
                    }
                    DynValue segments = script.Call(definition, hd);
                    if (segments.Type != DataType.Table)
                    {
                        return;
                    }
                    for (int i = 1; i <= segments.Table.Length; i++)
                    {
                        DynValue segment = segments.Table.Get(i);
                        if (segment.Type != DataType.Table)
                        {
                            continue;
                        }
                        UrlSegments.Add(segment.Table.Get("url").CastToString());
                        Durations.Add((int)(segment.Table.Get("duration").CastToNumber() ?? 0));
                        VideoBytes.Add((int)(segment.Table.Get("bytes").CastToNumber() ?? 0));
                    }
                }
            }
            catch (Exception)
            {
                UrlSegments.Clear();
                Durations.Clear();
                VideoBytes.Clear();
            }
        }

        public int GetSegmentsCount()
        {
            return UrlSegments.Count;
        }

        public int GetDurationOfSegmentAt(int index)
        {
            return index >= 0 && index < Durations.Count ? Durations[index] : 0;
        }

        public int GetVideoByteOfSegmentAt(int index)
        {
            return index >= 0 && index < VideoBytes.Count ? VideoBytes[index] : 0;
        }

        public string GetUrlOfSegmentAt(int index)
        {
            if (index < 0 || index >= UrlSegments.Count)
            {
                return null;
            }
            string url = UrlSegments[index];
            if (url != PENDING)
            {
                return url;
            }
            try
            {
                lock (script)
                {
                    return script.Call(script.Globals.Get("segmentUrl"), index).CastToString();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A Lua table comes back as a Dictionary of strings, a string as a string, anything else
        /// as null.
        /// </summary>
        public object ReadGlobal(string name)
        {
            lock (script)
            {
                DynValue value = script.Globals.Get(name);
                if (value.Type == DataType.String)
                {
                    return value.String;
                }
                if (value.Type != DataType.Table)
                {
                    return null;
                }
                Dictionary<string, string> table = new Dictionary<string, string>();
                foreach (TablePair pair in value.Table.Pairs)
                {
                    table[pair.Key.CastToString()] = pair.Value.CastToString();
                }
                return table;
            }
        }

        /// <summary>
        /// The user agent the script asks for: downloadHeader["User-Agent"], else
        /// downloadUserAgent.
        /// </summary>
        public string GetHttpHeaders()
        {
            Dictionary<string, string> header = ReadGlobal("downloadHeader") as Dictionary<string, string>;
            string userAgent;
            if (header != null && header.TryGetValue("User-Agent", out userAgent))
            {
                return userAgent;
            }
            return ReadGlobal("downloadUserAgent") as string;
        }
    }
}
