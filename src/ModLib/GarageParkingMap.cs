using System;
using System.Collections.Generic;
using System.Linq;

using Selvedex.Core;

namespace Selvedex.ModLib
{
    /// <summary>
    /// Spreads floored specs over floors of FloorCapacity each, in list order; specs failing the
    /// floored check are kept apart as specials and are on no floor.
    /// </summary>
    public sealed class GarageParkingMap<T> where T : class, IGaragedVehicleSpec
    {
        public delegate void SpecAction(T spec);
        public delegate void SpotSpecAction(int index, T spec);
        public delegate bool SpecPredicate(T spec);

        private IReadOnlyList<T> _specs;
        public GarageSpec Garage { get; private set; }
        public IReadOnlyList<T> VehicleSpecs => _specs;

        #region Floor Map

        private readonly List<T> _floored = new List<T>();
        public IReadOnlyList<T> FlooredVehicleSpecs => _floored;

        private readonly List<T> _specials = new List<T>();
        public IReadOnlyList<T> SpecialVehicleSpecs => _specials;

        /// <summary>
        /// Number of floors in the map, after totally empty floors above the first were removed.
        /// </summary>
        public int FloorCount { get; private set; }
        public int FloorCapacity { get; private set; }
        public string FloorTerm { get; private set; }

        private readonly List<string> _floorNames = new List<string>();
        public IReadOnlyList<string> FloorNames => _floorNames;

        /// <summary>
        /// The full map of floored vehicles - that is, vehicles that are inside the intended floor range, ordered by their index
        /// without specials (which should be accounted for seperately from this).
        /// </summary>
        private readonly Dictionary<int, List<T>> _specsByFloor = new Dictionary<int, List<T>>();
        public IReadOnlyDictionary<int, List<T>> VehicleSpecsByFloor => _specsByFloor;

        /// <summary>
        /// Target for this map. The map generated will take into account the map target and capacity to 
        /// provide a stable <see cref="TargetFloor"/>.
        /// </summary>
        public T TargetSpec { get; private set; }

        /// <summary>
        /// Floor <see cref="TargetSpec"/> is in.
        /// </summary>
        public int TargetFloor { get; private set; }

        #region Deallocation
        public void Reset()
        {
            Garage = null;
            _specs = null;
            _floored.Clear();
            _specials.Clear();
            FloorCount = 0;
            FloorCapacity = 0;
            FloorTerm = null;

            _floorNames.Clear();
            _specsByFloor.Clear();
            TargetSpec = null;
            TargetFloor = 0;
        }

        private bool IsFloorOccupied(List<T> floorSpecs, SpecPredicate vacantCheck)
        {
            for (int i = floorSpecs.Count, j = 0; j < i; j++)
            {
                T iterSpec = floorSpecs[j];
                if (!vacantCheck(iterSpec))
                {
                    return true;
                }
            }
            return false;
        }

        public void Rebuild(GarageSpec garage, IReadOnlyList<T> specs, SpecPredicate flooredPredicate, SpecPredicate vacantPredicate, T target, out int floorOfTarget)
        {
            Reset();

            Garage = garage;
            TargetSpec = target;
            _specs = specs;

            foreach (var spec in _specs)
            {
                if (flooredPredicate(spec))
                {
                    _floored.Add(spec);
                }
                else
                {
                    _specials.Add(spec);
                }
            }

            FloorTerm = Garage.Type == GarageType.Underground ? @"Sublevel" : @"Level";

            FloorCapacity = Garage.Interior.Capacity;
            // Ceiling division, e.g. 23 floored specs with capacity 10 give 3 floors holding 10,
            // 10 and 3.
            FloorCount = NumericValueUtil.GetBatchCount(_floored.Count, FloorCapacity);

            _floorNames.Clear();
            for (int shownFloor = 0; shownFloor < FloorCount; shownFloor++)
            {
                _floorNames.Add($"{FloorTerm} {shownFloor + 1}");
            }

            for (int i = 0; i < FloorCount; i++)
            {
                var floor = new List<T>();
                // Floor i covers indices i*capacity up to the next floor's start, clamped on the
                // last floor: with capacity 10 and 23 specs, floor 2 covers 20 to 22.
                int startOfFloor = i * FloorCapacity, limitOfFloor = startOfFloor + FloorCapacity;
                if (limitOfFloor > _floored.Count)
                {
                    limitOfFloor = _floored.Count;
                }
                for (int j = startOfFloor; j < limitOfFloor; j++)
                {
                    floor.Add(_floored[j]);
                    if (TargetSpec != null && _floored[j] == TargetSpec)
                    {
                        TargetFloor = i; //is relative so works fine using the calculated map
                    }
                }

                _specsByFloor.Add(i, floor);
            }

            // Taken before empty top floors are dropped; a target on a dropped floor keeps that
            // index, which is then outside FloorCount.
            floorOfTarget = TargetFloor;

            //skip going fully through the floors to fully define their contents,
            //rather, do a limited iteration to remove any totally empty floors
            for (int i = FloorCount - 1; i > 0; i--) //intentional to not clear the first floor
            {
                if (IsFloorOccupied(_specsByFloor[i], vacantPredicate))
                {
                    //The first occupied floor we find at the top, will mean 
                    //we do not need to remap anything further below.
                    break;
                }

                _specsByFloor.Remove(i);
                _floorNames.RemoveAt(i);
                FloorCount--;
            }
        }
        #endregion end rebuild
        #endregion end floor map

        /// <summary>
        /// Changes targeted vehicle offering to the spec, which must exist in garage's samples! 
        /// If it is not on any floor, the target is left unchanged and 0 is returned.
        /// </summary>
        /// <param name="spec"></param>
        /// <returns></returns>
        public int Target(T spec)
        {
            int floor = FindFloorOf(spec);
            if (floor < 0)
            {
                return 0;
            }

            TargetSpec = spec;
            TargetFloor = floor;
            return floor;
        }

        /// <summary>
        /// Loop over specs, calling <paramref name="action"/> for each.
        /// </summary>
        /// <param name="action"></param>
        public void IterateSpecs(SpecAction action) => IterateSpecs(null, action);
        /// <summary>
        /// Loop over specs with an optional preceding <paramref name="predicate"/>.
        /// </summary>
        /// <param name="predicate"></param>
        /// <param name="action"></param>
        public void IterateSpecs(SpecPredicate predicate, SpecAction action)
        {
            foreach (var spec in VehicleSpecs)
            {
                if (predicate == null || predicate(spec))
                    action(spec);
            }
        }

        /// <summary>
        /// Loop over specs of <paramref name="floor"/>, calling <paramref name="action"/> for each with its spot index.
        /// </summary>
        /// <param name="floor"></param>
        /// <param name="action"></param>
        public void IterateFloored(int floor, SpotSpecAction action) => IterateFloored(floor, null, action);
        /// <summary>
        /// Loop over specs of <paramref name="floor"/> with an optional preceding <paramref name="predicate"/>, providing the spot index.
        /// </summary>
        /// <param name="floor"></param>
        /// <param name="predicate"></param>
        /// <param name="action"></param>
        public void IterateFloored(int floor, SpecPredicate predicate, SpotSpecAction action)
        {
            if (floor < 0 || floor >= FloorCount)
            {
                return;
            }

            var specs = VehicleSpecsByFloor[floor];

            // Runs at most FloorCapacity spots and stops early on a shorter last floor; the index
            // passed on is the spot on that floor.
            for (int spot = FloorCapacity, index = 0; index < spot; index++)
            {
                //If the spec exists. Will not generate enough loops on last floor to be able to run through spec list
                if (index >= specs.Count)
                {
                    break;
                }

                var spec = specs[index];
                if (predicate == null || predicate(spec))
                    action(index, spec);
            }
        }

        /// <summary>
        /// Loop over special specs, calling <paramref name="action"/> on each of them.
        /// Does not take into account any floor capacity changes, such as changing garage or offering mode.
        /// Warranted to not care.
        /// </summary>
        /// <param name="action"></param>
        public void IterateSpecials(SpecAction action) => IterateSpecials(null, action);
        /// <summary>
        /// Loop over special specs with an optional preceding <paramref name="predicate"/>.
        /// Does not take into account any floor capacity changes, such as changing garage or offering mode.
        /// Warranted to not care.
        /// </summary>
        /// <param name="action"></param>
        public void IterateSpecials(SpecPredicate predicate, SpecAction action)
        {
            var specials = _specials;
            for (int i = 0; i < specials.Count; i++)
            {
                var spec = specials[i];
                if (predicate == null || predicate(spec))
                {
                    action(spec);
                }
            }
        }
        public bool IsSpecial(T policy) => policy != null && _specials.Contains(policy);
        public bool IsFloored(T policy) => policy != null && _floored.Contains(policy);
        public bool Has(T policy) => policy != null && _specs.Contains(policy);

        public int FindFloorOf(T spec)
        {
            if (spec == null)
            {
                return -1;
            }

            // Searches only the floors left after trimming, so specials and specs on dropped
            // floors give -1.
            for (int i = FloorCount, j = 0; j < i; j++)
            {
                if (_specsByFloor[j].Contains(spec))
                {
                    return j;
                }
            }

            return -1;
        }
    }
}
