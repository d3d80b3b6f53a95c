/*
 * Five states; none has a set value, so Downloading is 0 and Clearing 4.
 */
namespace WelneRix.downloader
{
    public enum DownloadTaskStatus
    {
        Downloading,
        Stopped,
        Completed,
        Failed,
        Clearing
    }
}
