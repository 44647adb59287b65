/*
 * Checks for app updates and announces them. HasUpdate compares Constants.APP_LATEST_VERSION with
 * the installed build number through the IAppInfo dependency service. NotifyUpdateAsync asks the
 * user and opens Constants.APP_UPDATE_LINK if they accept. Both read values set by
 * Constants.LoadFromApplicationSettings.
 */
using System;
using System.Threading.Tasks;
using quareTo.Extensions;
using Xamarin.Forms;

namespace quareTo.Classes.Util
{
    public static class UpdateManager
    {
        public static bool CheckedForUpdate = false;
        public static bool HasUpdate
        {
            get
            {
                var appInfo = DependencyService.Get<IAppInfo>();
                var currentVersion = appInfo.BuildNumber;
                var storeVersion = Constants.APP_LATEST_VERSION;

                return appInfo.CompareVersions(storeVersion, currentVersion) > 0;
            }
        }
     

        public static async Task NotifyUpdateAsync(Page page)
        {
            bool answer = await page.DisplayAlert(Constants.APP_UPDATE_AVAILABLE_MSG_TITLE, Constants.APP_UPDATE_AVAILABLE_MSG, Constants.APP_UPDATE_AVAILABLE_UPDATE_BTN, Constants.APP_UPDATE_AVAILABLE_CANCEL_BTN);
            
            // Only the accept button, labelled by APP_UPDATE_AVAILABLE_UPDATE_BTN, opens the link.
            if (answer)
            {
                Device.OpenUri(new Uri(Constants.APP_UPDATE_LINK));
            }
        }
    }
}
