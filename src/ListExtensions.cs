using System.Collections.Generic;

public static class ListExtensions
{
    // Elements are numbered from 1: ByID(1) is the first.
    public static T ByID<T>(this List<T> list, int id)
    {
        return list[id - 1];
    }
}
