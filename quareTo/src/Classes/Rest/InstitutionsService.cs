using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using quareTo.Classes.Rest.DataTransferObjects;
using quareTo.Extensions;

namespace quareTo.Classes.Rest
{
    public static class InstitutionsService
    {
        public static async Task<IEnumerable<Institution>> GetInstitutions()
        {
            return (await DataStore.GetAsync<InstitutionsList>("/Institutions"))?.Institutions ?? Enumerable.Empty<Institution>();
        }

        /// <summary>
        /// Institutions with an order number come first, in that order; the rest keep the server's
        /// order.
        /// </summary>
        public static IEnumerable<Institution> SortByOrderSeq(IEnumerable<Institution> institutions)
        {
            return institutions?.OrderBy(i => i.OrderSeq ?? int.MaxValue).ToList();
        }

        /// <summary>
        /// Keeps the institutions whose name or short name holds the search text (already passed
        /// through FormatSearch); an empty search keeps all.
        /// </summary>
        public static IEnumerable<Institution> Filter(IEnumerable<Institution> institutions, string search)
        {
            return string.IsNullOrEmpty(search)
                ? institutions
                : institutions?.Where(i => (i.InstitutionName + " " + i.ShortName).GetAlbanianNormalizedText().Contains(search));
        }
    }
}
