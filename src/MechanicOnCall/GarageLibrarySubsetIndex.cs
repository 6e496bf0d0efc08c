/*
 * Builds a two-way map between garage IDs and their location lines, plus an alphabetically sorted
 * array of those locations. The constructor fills everything in one pass over the specs, and the
 * lookup methods only read the result afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selvedex.ModLib;

namespace Selvedex.MechanicOnCall
{
    public sealed class GarageLibrarySubsetIndex
    {
        public readonly IReadOnlyDictionary<string, string> LocationToIdMap;
        public readonly IReadOnlyDictionary<string, string> IdToLocationMap;
        public readonly string[] SortedLocations;

        public GarageLibrarySubsetIndex(IReadOnlyDictionary<string, GarageSpec> options)
        {
            Dictionary<string, string> datasetLocationToIdMap = new Dictionary<string, string>(options.Count);
            Dictionary<string, string> datasetIdToLocationMap = new Dictionary<string, string>(options.Count);
            foreach (var i in options)
            {
                // Dictionary.Add throws on a duplicate key, so two specs sharing one LocationLine
                // make construction fail.
                datasetLocationToIdMap.Add(i.Value.LocationLine, i.Key);
                datasetIdToLocationMap.Add(i.Key, i.Value.LocationLine);
            }

            LocationToIdMap = datasetLocationToIdMap;
            IdToLocationMap = datasetIdToLocationMap;
            SortedLocations = datasetLocationToIdMap.Keys.ToArray();
            // Sorting uses the default string comparer, so index positions follow that order
            // rather than the order of the input dictionary.
            Array.Sort(SortedLocations);
        }

        public bool TryGetIdOfLocation(string location, out string id)
        {
            return LocationToIdMap.TryGetValue(location, out id);
        }

        public bool TryGetLocationOfId(string id, out string location)
        {
            return IdToLocationMap.TryGetValue(id, out location);
        }

        public bool TryGetIndexOfSortedLocation(string location, out int index)
        {
            // This is a linear scan of the sorted array, and -1 signals that the location is
            // absent.
            index = Array.IndexOf(SortedLocations, location);
            return index != -1;
        }
    }
}
