/*
 * Declares read-only app, version, build and OS strings, plus an integer comparison of two version
 * strings.
 */
namespace quareTo.Extensions
{
    public interface IAppInfo
    {
        string AppName { get; }
        string AppID { get; }
        string VersionNumber { get; }
        string BuildNumber { get; }
        string OSVersion { get; }
        int CompareVersions(string version1, string version2);
    }
}
