using System.Collections.Generic;
using quareTo.Classes.Rest.DataTransferObjects;

namespace quareTo.Classes.Util.i18n.Extensions
{
    /// <summary>
    /// The catalogue's list filters as extension methods; a null list stays null.
    /// </summary>
    public static class ServiceListExtensions
    {
        public static IEnumerable<Service> DistinctServices(this IEnumerable<Service> services)
        {
            return ServicesCatalogue.DistinctServices(services);
        }

        public static IEnumerable<Service> FilterByCategory(this IEnumerable<Service> services, Category category)
        {
            return ServicesCatalogue.FilterByCategory(services, category);
        }

        public static IEnumerable<Service> FilterByInstitution(this IEnumerable<Service> services, Institution institution)
        {
            return ServicesCatalogue.FilterByInstitution(services, institution);
        }

        public static IEnumerable<Service> FilterByEServiceType(this IEnumerable<Service> services, string eServiceType)
        {
            return ServicesCatalogue.FilterByEServiceType(services, eServiceType);
        }
    }
}
