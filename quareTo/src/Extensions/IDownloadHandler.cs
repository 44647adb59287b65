/*
 * Declares a download action taking a URL, file name and MIME type.
 */
namespace quareTo.Extensions
{
    public interface IDownloadHandler
    {
        void Download(string url, string filename, string mimetype);
    }
}
