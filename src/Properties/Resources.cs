/*
 * Gives the embedded images as static properties, and each property looks its image up by name in
 * one shared ResourceManager on every read. Nothing is cached here, so a caller that draws often
 * may keep the result in a field instead of reading the property again. Most images come as a
 * plain name and a _2x name, while the button, search and selection images have a single version
 * each. Property names follow C# identifier rules, and the key strings use the same spelling as
 * the properties.
 */
using System.Drawing;
using System.Resources;

namespace WelneRix.Properties
{
    /// <summary>
    /// The images of Resources.resx, one property per name the code reads.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// The base name must match the embedded .resources name; if it does not, every lookup
        /// throws MissingManifestResourceException.
        /// </summary>
        private static ResourceManager resourceManager = new ResourceManager("WelneRix.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// The cast requires each stored resource to be a Bitmap: another stored type throws
        /// InvalidCastException, and an absent name gives null.
        /// </summary>
        private static Bitmap Image(string name)
        {
            // The lookup uses the current UI culture and falls back to the neutral resources; keys
            // are case-sensitive, so a name must match its key exactly.
            return (Bitmap)resourceManager.GetObject(name);
        }

        /// <summary>
        /// C# identifiers cannot start with a digit, so names such as 56 and 58dm take a leading
        /// underscore, and the keys carry it too.
        /// </summary>
        internal static Bitmap _56 { get { return Image("_56"); } }
        internal static Bitmap _56_2x { get { return Image("_56_2x"); } }
        internal static Bitmap _58dm { get { return Image("_58dm"); } }
        internal static Bitmap _58dm_2x { get { return Image("_58dm_2x"); } }
        internal static Bitmap acfun { get { return Image("acfun"); } }
        internal static Bitmap acfun_2x { get { return Image("acfun_2x"); } }
        internal static Bitmap bestv { get { return Image("bestv"); } }
        internal static Bitmap bestv_2x { get { return Image("bestv_2x"); } }
        internal static Bitmap bilibili { get { return Image("bilibili"); } }
        internal static Bitmap bilibili_2x { get { return Image("bilibili_2x"); } }
        internal static Bitmap cntv { get { return Image("cntv"); } }
        internal static Bitmap cntv_2x { get { return Image("cntv_2x"); } }
        internal static Bitmap dailymotion { get { return Image("dailymotion"); } }
        internal static Bitmap dailymotion_2x { get { return Image("dailymotion_2x"); } }
        internal static Bitmap funshion { get { return Image("funshion"); } }
        internal static Bitmap funshion_2x { get { return Image("funshion_2x"); } }
        internal static Bitmap ifeng { get { return Image("ifeng"); } }
        internal static Bitmap ifeng_2x { get { return Image("ifeng_2x"); } }
        internal static Bitmap imgo { get { return Image("imgo"); } }
        internal static Bitmap imgo_2x { get { return Image("imgo_2x"); } }
        internal static Bitmap ku6 { get { return Image("ku6"); } }
        internal static Bitmap ku6_2x { get { return Image("ku6_2x"); } }
        internal static Bitmap kuaikan { get { return Image("kuaikan"); } }
        internal static Bitmap kuaikan_2x { get { return Image("kuaikan_2x"); } }
        internal static Bitmap kumi { get { return Image("kumi"); } }
        internal static Bitmap kumi_2x { get { return Image("kumi_2x"); } }
        internal static Bitmap kuwo { get { return Image("kuwo"); } }
        internal static Bitmap kuwo_2x { get { return Image("kuwo_2x"); } }
        internal static Bitmap letv { get { return Image("letv"); } }
        internal static Bitmap letv_2x { get { return Image("letv_2x"); } }
        internal static Bitmap m1905 { get { return Image("m1905"); } }
        internal static Bitmap m1905_2x { get { return Image("m1905_2x"); } }
        internal static Bitmap pps { get { return Image("pps"); } }
        internal static Bitmap pps_2x { get { return Image("pps_2x"); } }
        internal static Bitmap pptv { get { return Image("pptv"); } }
        internal static Bitmap pptv_2x { get { return Image("pptv_2x"); } }
        internal static Bitmap qiyi { get { return Image("qiyi"); } }
        internal static Bitmap qiyi_2x { get { return Image("qiyi_2x"); } }
        internal static Bitmap qqlive { get { return Image("qqlive"); } }
        internal static Bitmap qqlive_2x { get { return Image("qqlive_2x"); } }
        internal static Bitmap sina { get { return Image("sina"); } }
        internal static Bitmap sina_2x { get { return Image("sina_2x"); } }
        internal static Bitmap sohu { get { return Image("sohu"); } }
        internal static Bitmap sohu_2x { get { return Image("sohu_2x"); } }
        internal static Bitmap tucao { get { return Image("tucao"); } }
        internal static Bitmap tucao_2x { get { return Image("tucao_2x"); } }
        internal static Bitmap tudou { get { return Image("tudou"); } }
        internal static Bitmap tudou_2x { get { return Image("tudou_2x"); } }
        internal static Bitmap wasu { get { return Image("wasu"); } }
        internal static Bitmap wasu_2x { get { return Image("wasu_2x"); } }
        internal static Bitmap yingshidaquan { get { return Image("yingshidaquan"); } }
        internal static Bitmap yingshidaquan_2x { get { return Image("yingshidaquan_2x"); } }
        internal static Bitmap youku { get { return Image("youku"); } }
        internal static Bitmap youku_2x { get { return Image("youku_2x"); } }
        internal static Bitmap youtube { get { return Image("youtube"); } }
        internal static Bitmap youtube_2x { get { return Image("youtube_2x"); } }
        internal static Bitmap zybus { get { return Image("zybus"); } }
        internal static Bitmap zybus_2x { get { return Image("zybus_2x"); } }
        /// <summary>
        /// default is a C# keyword and needs the underscore, while default_2x is a legal identifier
        /// without one; the key strings differ in the same way.
        /// </summary>
        internal static Bitmap _default { get { return Image("_default"); } }
        internal static Bitmap default_2x { get { return Image("default_2x"); } }
        /// <summary>
        /// Each playback button has a normal image and a _pressed image, with no _2x version.
        /// </summary>
        internal static Bitmap btn_play { get { return Image("btn_play"); } }
        internal static Bitmap btn_pause { get { return Image("btn_pause"); } }
        internal static Bitmap btn_prev { get { return Image("btn_prev"); } }
        internal static Bitmap btn_next { get { return Image("btn_next"); } }
        internal static Bitmap btn_play_pressed { get { return Image("btn_play_pressed"); } }
        internal static Bitmap btn_pause_pressed { get { return Image("btn_pause_pressed"); } }
        internal static Bitmap btn_prev_pressed { get { return Image("btn_prev_pressed"); } }
        internal static Bitmap btn_next_pressed { get { return Image("btn_next_pressed"); } }
        /// <summary>
        /// The search box images come in single versions.
        /// </summary>
        internal static Bitmap search_btn { get { return Image("search_btn"); } }
        internal static Bitmap search_cancel { get { return Image("search_cancel"); } }
        internal static Bitmap search_text_bg_2 { get { return Image("search_text_bg_2"); } }
        /// <summary>
        /// The selected and unselected images form a pair of states for one control.
        /// </summary>
        internal static Bitmap selected { get { return Image("selected"); } }
        internal static Bitmap unselected { get { return Image("unselected"); } }
    }
}
