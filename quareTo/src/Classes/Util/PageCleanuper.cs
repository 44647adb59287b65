/*
 * Walks a page tree and releases it. Cleanup runs the given page's own Cleanup. If the page is a
 * MasterDetailPage, NavigationPage, TabbedPage or CarouselPage, the matching CleanupInside then
 * repeats Cleanup on each child that implements ICleanup. Children that do not implement ICleanup
 * are skipped, together with everything beneath them.
 */
using quareTo.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace quareTo.Classes.Util
{
    public static class PageCleanuper
    {
        public static void Cleanup(ICleanup page)
        {
            // A parent is always cleaned before its children.
            page.Cleanup();
            // None of these four container types derives from another, so at most one
            // CleanupInside runs per page; the returns just end the method early.
            if (page is MasterDetailPage mdp)
            {
                CleanupInside(mdp);
                return;
            }
            if (page is NavigationPage navPage)
            {
                CleanupInside(navPage);
                return;
            }
            if (page is TabbedPage tb)
            {
                CleanupInside(tb);
                return;
            }
            if (page is CarouselPage cr)
            {
                CleanupInside(cr);
            }
            
        }
        private static void CleanupInside(MasterDetailPage mdp)
        {
            if (mdp.Master is ICleanup cleanupable)
            {
                Cleanup(cleanupable);
            }
            if (mdp.Detail is ICleanup cleanupableDetail)
            {
                Cleanup(cleanupableDetail);
            }
        }
        private static void CleanupInside(NavigationPage navPage)
        {
            // Only pages on the navigation stack are visited, not the modal stack.
            foreach (Page page in navPage.Navigation.NavigationStack)
            {
                if(page is ICleanup cleanupable)
                {
                    Cleanup(cleanupable);
                }
            }
        }
        private static void CleanupInside(TabbedPage tabbedPage)
        {
            foreach(Page page in tabbedPage.Children)
            {
                if (page is ICleanup cleanupable)
                {
                    Cleanup(cleanupable);
                }
            }
        }
        private static void CleanupInside(CarouselPage carouselPage)
        {
            // Children are iterated as ContentPage, the child type a CarouselPage holds.
            foreach (ContentPage page in carouselPage.Children)
            {
                if (page is ICleanup cleanupable)
                {
                    Cleanup(cleanupable);
                }
            }
        }
    }
}
