/*
 * Downloads a file by URL through one of two paths chosen by Android version. Below KitKat it
 * fetches the bytes itself with HttpClient into the public Downloads folder and then registers the
 * finished file with DownloadManager. On KitKat and later it queues a DownloadManager request that
 * runs in the background and posts a completion notification. Either path shows toasts built from
 * string resources.
 */
using System.IO;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using quareTo.Extensions;
using Environment = Android.OS.Environment;
using Path = System.IO.Path;

[assembly: Xamarin.Forms.Dependency(typeof(quareTo.Droid.Dependencies.AndroidDownloadHandler))]

namespace quareTo.Droid.Dependencies
{
    public class AndroidDownloadHandler : IDownloadHandler
    {
        /// <summary>
        /// Each read builds a new client, which the using block below disposes. The callback
        /// accepts a certificate only when the platform reports no policy errors.
        /// </summary>
        private static HttpClient DefaultHttpClient
        {
            get
            {
                return new HttpClient(new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (message, certificate, chain, sslPolicyErrors) => sslPolicyErrors == System.Net.Security.SslPolicyErrors.None
                });
            }
        }

        /// <summary>
        /// async void: the caller cannot await this or observe its exceptions. Only the pre-KitKat
        /// path catches failures.
        /// </summary>
        async void IDownloadHandler.Download(string url, string fileName, string mimeType)
        {
            var context = Application.Context;

            var downloadManager = DownloadManager.FromContext(context);
             
            // Below API 19, the file is fetched by hand instead of through a queued request.
            if (Build.VERSION.SdkInt < BuildVersionCodes.Kitkat)
            {
                var downloadStarted = context.Resources.GetString(Resource.String.DownloadStarted);
                
                var downloadStartedToast = Toast.MakeText(context, downloadStarted, ToastLength.Long);
                downloadStartedToast.Show();

                var destinationInExternalPublicDir = Environment.GetExternalStoragePublicDirectory(Environment.DirectoryDownloads).AbsolutePath;
                var filePath = Path.Combine(destinationInExternalPublicDir, fileName);

                try
                {
                    using (var httpClient = DefaultHttpClient)
                    {
                        using (var downloadStream = await httpClient.GetStreamAsync(url))
                        {
                            using (FileStream fileStream = File.Create(filePath))
                            {
                                await downloadStream.CopyToAsync(fileStream);
                                // Called only after the copy completes, with the length of the
                                // written file, so an interrupted copy is never registered.
                                downloadManager.AddCompletedDownload(fileName, "e-Albania", true, mimeType, filePath, fileStream.Length, true);
                                downloadStartedToast.Cancel();

                                var downloadCompleted = context.Resources.GetString(Resource.String.DownloadCompleted);
                                Toast.MakeText(context, downloadCompleted, ToastLength.Long).Show();
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // The exception message is appended to the failure toast after a blank line.
                    var downloadCouldNotBeCompleted = context.Resources.GetString(Resource.String.DownloadCouldNotBeCompleted);
                    Toast.MakeText(context, downloadCouldNotBeCompleted + "\n\n" + ex.Message, ToastLength.Long).Show();
                }

                return;
            }

            var uri = Uri.Parse(url);
            var request = new DownloadManager.Request(uri);
   
            request.AllowScanningByMediaScanner();
            request.SetAllowedNetworkTypes(DownloadNetwork.Wifi | DownloadNetwork.Mobile);

            request.SetAllowedOverRoaming(true);
   
            request.SetTitle(fileName);
            request.SetDescription("e-Albania");
            request.SetMimeType(mimeType);
            request.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
            request.SetVisibleInDownloadsUi(true);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean)
                request.SetAllowedOverMetered(true);

            // From API 23 on, the file goes to the app's own external Downloads folder. Below
            // that, it goes to the shared public one.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                request.SetDestinationInExternalFilesDir(context, Environment.DirectoryDownloads, fileName);
            }
            else
                request.SetDestinationInExternalPublicDir(Environment.DirectoryDownloads, fileName);

            // Enqueue returns as soon as the download is queued, so the toast reports a start and
            // not a completion.
            var downloadId = downloadManager.Enqueue(request);
            
            Toast.MakeText(context, context.Resources.GetString(Resource.String.DownloadStarted), ToastLength.Long).Show();
        }
    }
}
