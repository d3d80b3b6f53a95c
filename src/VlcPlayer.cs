using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace WelneRix
{
    /// <summary>
    /// One libVLC instance and player. Times are in seconds; libVLC counts milliseconds.
    /// </summary>
    public class VlcPlayer
    {
        public IntPtr libvlc_instance_;
        public IntPtr libvlc_media_player_;
        private readonly List<string> mediaOptions = new List<string>();
        /// <summary>
        /// libVLC 3 has no option that ends an HTTP range, so the byte count asked for is only
        /// kept here, and libVLC reads the segment whole.
        /// </summary>
        public string RangeEndOffset;

        /// <summary>
        /// The plugin folder is where a Windows install keeps libVLC's plugins; elsewhere libVLC
        /// finds its own, so the path is passed only where it exists.
        /// </summary>
        public VlcPlayer(string pluginPath)
        {
            List<string> args = new List<string> { "--no-video-title-show" };
            if (Directory.Exists(pluginPath))
            {
                args.Add("--plugin-path=" + pluginPath);
            }
            libvlc_instance_ = LibVlcAPI.libvlc_new(args.Count, args.ToArray());
            libvlc_media_player_ = LibVlcAPI.libvlc_media_player_new(libvlc_instance_);
            // Clicks and keys on the picture go to the window, not to libVLC.
            LibVlcAPI.libvlc_video_set_mouse_input(libvlc_media_player_, 0);
            LibVlcAPI.libvlc_video_set_key_input(libvlc_media_player_, 0);
        }

        /// <summary>
        /// A window handle on Windows, an X11 window id elsewhere.
        /// </summary>
        public void SetRenderWindow(int handle)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                LibVlcAPI.libvlc_media_player_set_hwnd(libvlc_media_player_, new IntPtr(handle));
            }
            else
            {
                LibVlcAPI.libvlc_media_player_set_xwindow(libvlc_media_player_, (uint)handle);
            }
        }

        public void PlayUrl(string url)
        {
            Play(LibVlcAPI.libvlc_media_new_location(libvlc_instance_, Utf8(url)));
        }

        /// <summary>
        /// Off Windows the backslashes of the program's paths become slashes, since libVLC does
        /// not see Mono's path mapping.
        /// </summary>
        public void PlayFile(string path)
        {
            if (Path.DirectorySeparatorChar == '/')
            {
                path = path.Replace('\\', '/');
            }
            Play(LibVlcAPI.libvlc_media_new_path(libvlc_instance_, Utf8(path)));
        }

        /// <summary>
        /// The options set since the last media (the user agent) apply to this media only.
        /// </summary>
        private void Play(IntPtr media)
        {
            if (media == IntPtr.Zero)
            {
                return;
            }
            foreach (string option in mediaOptions)
            {
                LibVlcAPI.libvlc_media_add_option(media, Utf8(option));
            }
            mediaOptions.Clear();
            LibVlcAPI.libvlc_media_player_set_media(libvlc_media_player_, media);
            LibVlcAPI.libvlc_media_release(media);
            LibVlcAPI.libvlc_media_player_play(libvlc_media_player_);
        }

        public void Play()
        {
            LibVlcAPI.libvlc_media_player_set_pause(libvlc_media_player_, 0);
        }

        public void Pause()
        {
            LibVlcAPI.libvlc_media_player_set_pause(libvlc_media_player_, 1);
        }

        public void Stop()
        {
            LibVlcAPI.libvlc_media_player_stop(libvlc_media_player_);
        }

        public void SetPlayTime(int seconds)
        {
            LibVlcAPI.libvlc_media_player_set_time(libvlc_media_player_, seconds * 1000L);
        }

        public double GetPlayTime()
        {
            return LibVlcAPI.libvlc_media_player_get_time(libvlc_media_player_) / 1000.0;
        }

        public double VideoTime()
        {
            return LibVlcAPI.libvlc_media_player_get_length(libvlc_media_player_) / 1000.0;
        }

        public void SetHeader(string userAgent)
        {
            mediaOptions.Add(":http-user-agent=" + userAgent);
        }

        public void SetRangeEndOffset(string bytes)
        {
            RangeEndOffset = bytes;
        }

        private static byte[] Utf8(string text)
        {
            return Encoding.UTF8.GetBytes(text + "\0");
        }
    }
}
