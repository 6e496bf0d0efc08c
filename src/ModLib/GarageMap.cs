/*
 * Splits a list of vehicle specs into floored specs, paged across floors of the garage interior's
 * capacity, and specials, then offers filtered iteration and lookups over the result. Rebuild
 * clears all state, sorts the specs with the caller's predicate, and builds the floor pages while
 * recording which floor holds the target spec. Target later moves the target to another floored
 * spec. The iterate and lookup methods read this built state, so Rebuild must run before them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GTA;

namespace Selvedex.ModLib;

public sealed class GarageMap<T> where T : class, IVehicleSpec
{
    public delegate void SpecAction(T spec);
    public delegate bool SpecPredicate(T spec);
    public delegate void SpotSpecAction(int index, T spec);

    public GarageInfo Garage { get; internal set; }
    public readonly List<T> Floored = new();
    public readonly List<T> Specials = new();
    public IReadOnlyList<T> Specs;
    public int FloorCount { get; internal set; }
    public int FloorCapacity { get; internal set; }
    public string FloorTerm { get; internal set; }
    public readonly List<string> FloorNames = new();
    public readonly Dictionary<int, List<T>> SpecsByFloor = new();
    public T TargetSpec;
    public int TargetFloor;

    public GarageMap() { }

    public void Reset()
    {
        Garage = null;
        Specs = null;
        Floored.Clear();
        Specials.Clear();
        FloorCount = default;
        FloorCapacity = default;
        FloorTerm = default;
        FloorNames.Clear();
        SpecsByFloor.Clear();
        TargetSpec = null;
        TargetFloor = default;
    }

    /// <summary>
    /// Returns the target's floor. It returns 0 when the target is null or not floored, because
    /// Reset leaves TargetFloor at its default.
    /// </summary>
    public int Rebuild(GarageInfo garage, IReadOnlyList<T> specs, SpecPredicate flooredPredicate, T target)
    {
        Reset();
        Garage = garage;
        TargetSpec = target;
        Specs = specs;
        foreach (var spec in Specs)
        {
            if (flooredPredicate(spec))
                Floored.Add(spec);
            else
                Specials.Add(spec);
        }
        BuildFloorData();
        return TargetFloor;
    }

    /// <summary>
    /// When the spec is on no floor, this returns 0 and leaves the current target and floor
    /// unchanged.
    /// </summary>
    public int Target(T spec)
    {
        var floor = FindFloorOf(spec);
        if (floor < 0)
            return 0;
        TargetSpec = spec;
        TargetFloor = floor;
        return floor;
    }

    void BuildFloorData()
    {
        FloorTerm = Garage.Type == GarageType.Underground
            ? "Sublevel"
            : "Level";
        FloorCapacity = Garage.Interior.Capacity;
        // At least one floor exists even with no floored specs. Example: 25 floored specs at
        // capacity 10 give the ceiling of 2.5, which is 3 floors, named Level 1 to 3, or Sublevel
        // 1 to 3 for underground garages.
        FloorCount = Math.Max(1, (int)Math.Ceiling((float)Floored.Count / (float)FloorCapacity));
        FloorNames.Clear();
        for (int floor = 0; floor < FloorCount; floor++)
            FloorNames.Add($"{FloorTerm} {floor + 1}");
        for (int floor = 0; floor < FloorCount; floor++)
        {
            var floorName = FloorNames[floor];
            var list = new List<T>();
            // Each floor takes a contiguous slice of Floored. With 25 specs and capacity 10, floor
            // 2 covers indices 20 to 24, because the end index is clamped to the count.
            int startIndex = floor * FloorCapacity;
            int endIndex = startIndex + FloorCapacity;
            if (endIndex > Floored.Count)
                endIndex = Floored.Count;
            for (int i = startIndex; i < endIndex; i++)
            {
                list.Add(Floored[i]);
                // The target is matched by reference here, while the lookup methods below use the
                // list's equality comparison.
                if (TargetSpec != null && ReferenceEquals(TargetSpec, Floored[i]))
                    TargetFloor = floor;
            }
            SpecsByFloor.Add(floor, list);
        }
    }

    public void IterateSpecs(SpecAction action)
        => IterateSpecs(null, action);

    public void IterateSpecs(SpecPredicate predicate, SpecAction action)
    {
        foreach (var spec in Specs)
        {
            if (predicate == null || predicate(spec))
                action(spec);
        }
    }

    public void IterateFloored(int floor, SpotSpecAction action)
        => IterateFloored(floor, null, action);

    /// <summary>
    /// Floors outside 0 to FloorCount minus 1 are ignored. The index passed to the action is the
    /// spec's position within its floor, counting from 0.
    /// </summary>
    public void IterateFloored(int floor, SpecPredicate predicate, SpotSpecAction action)
    {
        if (floor < 0 || floor >= FloorCount)
            return;
        var list = SpecsByFloor[floor];
        for (var index = 0; index < FloorCapacity; index++)
        {
            if (index >= list.Count)
                break;
            var spec = list[index];
            if (predicate == null || predicate(spec))
                action(index, spec);
        }
    }

    public void IterateSpecials(SpecAction action)
        => IterateSpecials(null, action);

    public void IterateSpecials(SpecPredicate predicate, SpecAction action)
    {
        var list = Specials;
        for (var i = 0; i < list.Count; i++)
        {
            var spec = list[i];
            if (predicate == null || predicate(spec))
                action(spec);
        }
    }

    public bool IsSpecial(T policy)
    {
        if (policy is null)
            return false;
        return Specials.Contains(policy);
    }

    public bool IsFloored(T policy)
    {
        if (policy is null)
            return false;
        return Floored.Contains(policy);
    }

    public bool Has(T policy)
    {
        if (policy is null)
            return false;
        return Specs.Contains(policy);
    }

    /// <summary>
    /// Scans floors in order and returns the first one that contains the spec. It returns -1 for
    /// null or unfloored specs, including specials.
    /// </summary>
    public int FindFloorOf(T policy)
    {
        if (policy is null)
            return -1;
        for (int i = 0; i < FloorCount; i++)
        {
            if (SpecsByFloor[i].Contains(policy))
                return i;
        }
        return -1;
    }
}
