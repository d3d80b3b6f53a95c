/*
 * Declares the native libvlc entry points, all with the cdecl convention. Callers own the returned
 * handles and free each object made by a _new function with its matching _release. Strings pass as
 * byte arrays, which libvlc reads as NUL-terminated UTF-8, so the caller encodes them and appends
 * the zero byte.
 */
using System;
using System.Runtime.InteropServices;

namespace WelneRix
{
    /// <summary>
    /// The libVLC 3 functions the player uses. "libvlc" is mapped to libvlc.so.5 on Linux by
    /// WelneRix.exe.config.
    /// </summary>
    public static class LibVlcAPI
    {
        /// <summary>
        /// The bare name lets the runtime add the platform's prefix and suffix or follow a mapping
        /// in the config file.
        /// </summary>
        private const string LibVlc = "libvlc";

        /// <summary>
        /// The delegate given to libvlc_event_attach must stay referenced from managed code until
        /// it is detached, or the garbage collector may collect it while native code still calls
        /// it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void EventCallBackDelegate(IntPtr userData);

        /// <summary>
        /// The values follow libvlc's media player event numbering; the numbers between them belong
        /// to events not listed here.
        /// </summary>
        public enum libvlc_event_type_t
        {
            libvlc_MediaPlayerPlaying = 0x104,
            libvlc_MediaPlayerStopped = 0x106,
            libvlc_MediaPlayerEndReached = 0x109,
            libvlc_MediaPlayerEncounteredError = 0x10A,
            libvlc_MediaPlayerTimeChanged = 0x10B
        }

        /// <summary>
        /// argc and argv pass startup options; IntPtr.Zero comes back when the library cannot
        /// start.
        /// </summary>
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libvlc_new(int argc, string[] argv);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_release(IntPtr instance);

        /// <summary>
        /// location takes a URL with a scheme and path takes a local file; set_media holds its own
        /// reference, so the caller may release the media afterwards.
        /// </summary>
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libvlc_media_new_location(IntPtr instance, byte[] url);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libvlc_media_new_path(IntPtr instance, byte[] path);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_add_option(IntPtr media, byte[] option);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_release(IntPtr media);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libvlc_media_player_new(IntPtr instance);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_player_release(IntPtr player);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_player_set_media(IntPtr player, IntPtr media);

        /// <summary>
        /// Returns 0 when the play request is accepted and -1 on error; the Playing event signals
        /// when playback has actually started.
        /// </summary>
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libvlc_media_player_play(IntPtr player);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_player_set_pause(IntPtr player, int pause);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_player_stop(IntPtr player);

        /// <summary>
        /// Times and lengths are in milliseconds, and -1 means no media is loaded.
        /// </summary>
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern long libvlc_media_player_get_time(IntPtr player);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_player_set_time(IntPtr player, long time);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern long libvlc_media_player_get_length(IntPtr player);

        /// <summary>
        /// set_hwnd takes a Windows handle and set_xwindow an X11 window id; the player draws into
        /// the one that is set.
        /// </summary>
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_player_set_hwnd(IntPtr player, IntPtr hwnd);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_player_set_xwindow(IntPtr player, uint window);

        /// <summary>
        /// Passing 0 stops libvlc from taking mouse or key input, so the events reach the host
        /// window.
        /// </summary>
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_video_set_mouse_input(IntPtr player, uint on);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_video_set_key_input(IntPtr player, uint on);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libvlc_media_player_event_manager(IntPtr player);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libvlc_event_attach(IntPtr eventManager, libvlc_event_type_t eventType, EventCallBackDelegate callback, IntPtr userData);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_event_detach(IntPtr eventManager, libvlc_event_type_t eventType, EventCallBackDelegate callback, IntPtr userData);
    }
}
