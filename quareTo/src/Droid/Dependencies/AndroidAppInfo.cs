/*
 * Reads the app's label, package name, version name, version code and Android release once, in the
 * constructor, and returns them through the IAppInfo members. The constructor calls the package
 * manager, so an instance needs a running application context.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using quareTo.Extensions;
using static Android.OS.Build;

[assembly: Xamarin.Forms.Dependency(typeof(quareTo.Droid.Dependencies.AndroidAppInfo))]

namespace quareTo.Droid.Dependencies
{
    public class AndroidAppInfo : IAppInfo
    {
        private readonly string _appName;
        private readonly string _appID;
        private readonly string _versionNumber;
        private readonly string _buildNumber;
        private readonly string _osVersion;
        
        string IAppInfo.AppName => _appName;
        string IAppInfo.AppID => _appID;
        string IAppInfo.VersionNumber => _versionNumber;
        string IAppInfo.BuildNumber => _buildNumber;
        string IAppInfo.OSVersion => _osVersion;

        public AndroidAppInfo()
        {
            var context = Application.Context;
            var manager = context.PackageManager;
            var packageName = context.PackageName;

            var info = manager.GetPackageInfo(packageName, 0);

            _appName = info.ApplicationInfo.LoadLabel(manager);
            _appID = packageName;
            _versionNumber = info.VersionName;
            // VersionCode is the integer build number, stored as text.
            _buildNumber = info.VersionCode.ToString();
            _osVersion = VERSION.Release;
        }

        int IAppInfo.CompareVersions(string version1, string version2)
        {
            // Compares as whole integers, so "10" sorts after "9". A string that is not a plain
            // integer, such as "1.2", makes int.Parse throw.
            return int.Parse(version1).CompareTo(int.Parse(version2));
        }
    }
}
