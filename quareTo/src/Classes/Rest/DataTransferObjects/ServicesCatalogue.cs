using quareTo.Extensions;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using System.Linq;

namespace quareTo.Classes.Rest.DataTransferObjects
{
    public class ServicesCatalogue
    {
        private Service[] _services;
        [JsonProperty("services")]
        public Service[] Services
        {
            get
            {
                return _services;
            }
            set
            {
                _services = value;
            }
        }

        public void BuildIndex()
        {
            if (_services != null)
            {
                foreach (var service in _services)
                {
                    service._searchIndex = (service.ServiceName + service.Keyword + service.InstitutionName).GetAlbanianNormalizedText();
                }
            }
        }

        private static IEnumerable<Service> DefaultServiceSort(IEnumerable<Service> services)
        => services.OrderByDescending(s => s.ServiceUsageScore.HasValue)
            .ThenByDescending(s => s.ServiceUsageScore).ThenByDescending(s => s.OrderSeq.HasValue)
            .ThenBy(s => s.OrderSeq).ThenBy(s => s.ServiceName.ToLower());

        private struct SearchScore
        {
            public decimal score;
            public Service service;
        }

        public IEnumerable<Service> Find(string search)
        {
            if (_services is null)
            {
                return Enumerable.Empty<Service>();
            }

            if (string.IsNullOrEmpty(search))
            {
                return _services;
            }

            var searchParts = search.GetAlbanianNormalizedText().Split(default(char[]), StringSplitOptions.RemoveEmptyEntries);

            int numParts = searchParts.Count();
            if (numParts == 1) // simple search
            {
                var searchPart = searchParts[0];
                return _services.Where(s => s._searchIndex.Contains(searchPart));
            }
            else // score/rank search
            {
                var scores = new List<SearchScore>();
                foreach (var service in _services)
                {
                    string searchIndex = service._searchIndex;
                    int partsDistanceAggregate = 0;
                    bool containsMissingPart = false;
                    for (int partIdx = 0; partIdx < numParts; partIdx++)
                    {
                        int start = searchIndex.IndexOf(searchParts[partIdx], StringComparison.Ordinal);
                        if (start < 0)
                        {
                            containsMissingPart = true;
                            break;
                        }
                        partsDistanceAggregate += start;
                    }

                    // Higher score means better match
                    if (!containsMissingPart)
                    {
                        var indexLength = searchIndex.Length;
                        var score = (Decimal)((numParts * indexLength) - partsDistanceAggregate) / (Decimal)indexLength;

                        scores.Add(new SearchScore
                        {
                            score = score,
                            service = service
                        });
                    }
                }
                return scores.OrderByDescending(s => s.service.ServiceUsageScore.HasValue)
                             .ThenByDescending(s => s.service.ServiceUsageScore).ThenByDescending(s => s.score)
                             .ThenByDescending(s => s.service.OrderSeq.HasValue).ThenBy(sc => sc.service.OrderSeq)
                             .ThenBy(s => s.service.ServiceName.ToLower()).Select(s => s.service);
            }
        }

        public static IEnumerable<Service> FilterByCategory(IEnumerable<Service> services, Category category)
        {
            if (services is null)
            {
                return null;
            }

            if (category is null)
            {
                return services;
            }

            var catId = category.ServiceCategoryId;
            return services.Where(s => s.ServiceCategoryId.HasValue && s.ServiceCategoryId.Value == catId);
        }

        public static IEnumerable<Service> FilterByInstitution(IEnumerable<Service> services, Institution institution)
        {
            if (services is null)
            {
                return null;
            }

            if (institution is null)
            {
                return services;
            }

            var instId = institution.InstitutionId;
            return services.Where(s => s.DepartmentId.HasValue && s.DepartmentId.Value == instId);
        }

        public static IEnumerable<Service> FilterByEServiceType(IEnumerable<Service> services, string eServiceType)
        {
            if (services is null)
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(eServiceType))
            {
                return services;
            }

            return services.Where(s => s.EServiceYn == eServiceType);
        }

        public static IEnumerable<Service> DistinctServices(IEnumerable<Service> services)
        {
            if (services == null)
            {
                return null;
            }

            var distinctServices = new List<Service>(services.Count());
            foreach (var service in services)
            {
                if (!distinctServices.Any(ds => ds.ServiceCode == service.ServiceCode))
                {
                    distinctServices.Add(service);
                }
            }
            return distinctServices;
        }
    }
}
