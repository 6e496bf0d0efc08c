using System;
using System.Collections.Generic;
using System.Linq;

namespace Selvedex.ModLib
{
    /// <summary>
    /// An index that maps location strings to IDs and vice versa.
    /// </summary>
    public sealed class GarageLibrarySubsetIndex
    {
        public readonly IReadOnlyDictionary<string, string> LocationToIdMap;
        public readonly IReadOnlyDictionary<string, string> IdToLocationMap;
        public readonly string[] SortedLocations;

        /// <summary>
        /// Both maps and the sorted array are built once here and never change afterwards.
        /// </summary>
        public GarageLibrarySubsetIndex(IReadOnlyDictionary<string, GarageSpec> options)
        {
            // Build bidirectional maps
            var locationToIdMap = new Dictionary<string, string>(options.Count);
            var idToLocationMap = new Dictionary<string, string>(options.Count);
            
            foreach (var kvp in options)
            {
                // Add throws ArgumentException when two specs share the same LocationLine, so
                // every location string must be unique across the options. A null LocationLine
                // throws ArgumentNullException. In either case the constructor fails and no index
                // is created.
                locationToIdMap.Add(kvp.Value.LocationLine, kvp.Key);
                // Keys from the source dictionary are already unique, so this Add never fails on a
                // duplicate id.
                idToLocationMap.Add(kvp.Key, kvp.Value.LocationLine);
            }
            
            // Assign immutable references
            LocationToIdMap = locationToIdMap;
            IdToLocationMap = idToLocationMap;
            
            // Sort locations alphabetically for efficient ordered access
            SortedLocations = locationToIdMap.Keys.ToArray();
            // Sorting uses the default string comparer, which is culture-sensitive, so the order
            // can depend on the current culture.
            Array.Sort(SortedLocations);
        }
        
        /// <summary>
        /// Gets the ID corresponding to a location string.
        /// </summary>
        /// <param name="location">The location string to look up.</param>
        /// <param name="id">When successful, contains the corresponding ID.</param>
        /// <returns>True if the location was found, false otherwise.</returns>
        public bool TryGetIdOfLocation(string location, out string id)
        {
            return LocationToIdMap.TryGetValue(location, out id);
        }
        
        /// <summary>
        /// Gets the location string corresponding to an ID.
        /// </summary>
        /// <param name="id">The ID to look up.</param>
        /// <param name="location">When successful, contains the corresponding location string.</param>
        /// <returns>True if the ID was found, false otherwise.</returns>
        public bool TryGetLocationOfId(string id, out string location)
        {
            return IdToLocationMap.TryGetValue(id, out location);
        }
        
        /// <summary>
        /// Returns the zero-based position of the location in SortedLocations, or false with index
        /// -1 when it is absent.
        /// </summary>
        public bool TryGetIndexOfSortedLocation(string location, out int index)
        {
            // This is a linear scan. A binary search over the sorted array would need the same
            // comparer that Array.Sort used.
            index = Array.IndexOf(SortedLocations, location);
            return index != -1;
        }
    }
}
