// Stand-in for the usage statistics service com.truecolor.pc.TCClick. It keeps what it is started
// with and sends nothing.
namespace com.truecolor.pc
{
    public static class TCClick
    {
        public static string Url { get; private set; }
        public static string Source { get; private set; }

        public static void Start(string url, string source)
        {
            Url = url;
            Source = source;
        }
    }
}
