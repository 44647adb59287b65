using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using quareTo.Classes.Rest.DataTransferObjects;
using quareTo.Extensions;

namespace quareTo.Classes.Rest
{
    public static class NewsService
    {
        public static async Task<IEnumerable<News>> GetNews()
        {
            return await DataStore.GetAsync<News[]>("/News") ?? Enumerable.Empty<News>();
        }

        public static IEnumerable<News> SortByOrderSeq(IEnumerable<News> news)
        {
            return news?.OrderBy(n => n.OrderSeq ?? int.MaxValue).ToList();
        }

        /// <summary>
        /// Keeps the news whose title or description holds the search text (already passed through
        /// FormatSearch); an empty search keeps all.
        /// </summary>
        public static IEnumerable<News> Filter(IEnumerable<News> news, string search)
        {
            return string.IsNullOrEmpty(search)
                ? news
                : news?.Where(n => (n.NewsTitle + " " + n.NewsDescription).GetAlbanianNormalizedText().Contains(search));
        }
    }
}
