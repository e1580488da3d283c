using System.Collections.Generic;

/// <summary>
/// Orders creatures by cached distance; at equal distance creatures at home in the same home are
/// ordered by CreatureId.
/// </summary>
public class sortCreaturesByDistanceToTarget : IComparer<CreatureBase>
{
    public sortCreaturesByDistanceToTarget() 
    {
    }

    public int Compare(CreatureBase a, CreatureBase b) 
    {
    	if(a == b) {
    		return 0;
    	}
    	
        if (a.CachedDistanceToTarget > b.CachedDistanceToTarget) {
            return 1;
        }
        if (a.CachedDistanceToTarget < b.CachedDistanceToTarget) {
            return -1;
        }

        if(a.IsAtHome && b.IsAtHome && a.Home == b.Home) 
        {
            return a.CreatureId.CompareTo(b.CreatureId);
        }
        return 0;
    }
}
