/*
 * Comparers that sort Course lists by name, video time, favorite flag, creation date or start
 * date. Each one treats a null course as equal to anything. Each reverses its direction through
 * its up field, which defaults to true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RBLib.ExtensionMethods;
using UnityEngine;

public class SortName : IComparer<Course>
{
    public int Compare(Course x, Course y)
    {
        if (x == null || y == null)
        {
            return 0;
        }
        // When up is false the operands are swapped to reverse the order; both names must be
        // non-null for CompareTo.
        if (!up)
        {
            return y.name.CompareTo(x.name);
        }
        return x.name.CompareTo(y.name);
    }
    public bool up = true;
}

public class SortTime : IComparer<Course>
{
    public int Compare(Course x, Course y)
    {
        if (x == null || y == null)
        {
            return 0;
        }
        if (!up)
        {
            return y.videoTime.CompareTo(x.videoTime);
        }
        return x.videoTime.CompareTo(y.videoTime);
    }
    public bool up = true;
}

public class SortFavorite : IComparer<Course>
{
    public int Compare(Course x, Course y)
    {
        if (x == null || y == null)
        {
            return 0;
        }
        if (!up)
        {
            return y.isFavorite.CompareTo(x.isFavorite);
        }
        return x.isFavorite.CompareTo(y.isFavorite);
    }
    public bool up = true;
}

public class SortNewUpdate : IComparer<Course>
{
    public int Compare(Course x, Course y)
    {
        if (x == null || y == null)
        {
            return 0;
        }
        // Missions decide the order first only when up is true; with up false, the order comes
        // from createdAt alone.
        if (up)
        {
            int missionCompare = MissionData.CompareMission(x.missions, y.missions);
            if (missionCompare != 0)
            {
                return missionCompare;
            }
        }
        // Unlike the other comparers, up true gives descending createdAt; ordinal comparison goes
        // character by character, so "9" sorts after "10".
        if (up)
        {
            return string.Compare(y.createdAt, x.createdAt, StringComparison.Ordinal);
        }
        else
        {
            return string.Compare(x.createdAt, y.createdAt, StringComparison.Ordinal);
        }
    }
    public bool up = true;
}
public class SortStartTime : IComparer<Course>
{
    public int Compare(Course x, Course y)
    {
        if (x == null || y == null)
        {
            return 0;
        }
        // Mission order applies in both directions; up only reverses the startDate tie-break.
        int missionCompare = MissionData.CompareMission(x.missions, y.missions);
        if (missionCompare != 0)
        {
            return missionCompare;
        }
        if (!up)
        {
            return string.Compare(y.startDate, x.startDate, StringComparison.Ordinal);
        }
        return string.Compare(x.startDate, y.startDate, StringComparison.Ordinal);
    }
    public bool up = true;
}
