using System;

namespace quareTo.ViewModels
{
    /// <summary>
    /// One entry of the sliding menu.
    /// </summary>
    public class MenuItemViewModel
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public Action Action { get; set; }
        /// <summary>
        /// Such an entry is listed only while the user is signed in.
        /// </summary>
        public bool RequiresAuthentication { get; set; }
    }
}
