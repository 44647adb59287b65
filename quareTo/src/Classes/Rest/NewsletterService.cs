using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using quareTo.Classes.Rest.DataTransferObjects;
using quareTo.Extensions;

namespace quareTo.Classes.Rest
{
    public static class NewsletterService
    {
        public static async Task<IEnumerable<Newsletter>> GetNewsletter()
        {
            return await DataStore.GetAsync<Newsletter[]>("/Newsletters") ?? Enumerable.Empty<Newsletter>();
        }

        public static async Task<IEnumerable<NewsletterContent>> GetNewsletterContent(int newsletterId)
        {
            return await DataStore.GetAsync<NewsletterContent[]>("/Newsletters/" + newsletterId + "/Content");
        }

        public static IEnumerable<Newsletter> SortByOrderSeq(IEnumerable<Newsletter> newsletters)
        {
            return newsletters?.OrderBy(n => n.OrderSeq ?? int.MaxValue).ToList();
        }

        public static IEnumerable<NewsletterContent> SortByContentId(IEnumerable<NewsletterContent> content)
        {
            return content?.OrderBy(c => c.ContentId).ToList();
        }

        /// <summary>
        /// Keeps the newsletters whose name holds the search text (already passed through
        /// FormatSearch); an empty search keeps all.
        /// </summary>
        public static IEnumerable<Newsletter> Filter(IEnumerable<Newsletter> newsletters, string search)
        {
            return string.IsNullOrEmpty(search)
                ? newsletters
                : newsletters?.Where(n => n.NewsLetterName.GetAlbanianNormalizedText()?.Contains(search) == true);
        }
    }
}
