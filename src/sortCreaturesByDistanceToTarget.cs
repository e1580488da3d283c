using System.Collections.Generic;

/// <summary>
/// Orders creatures by cached distance, but creatures at home in the same home are ordered by
/// CreatureId instead.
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
    	
        if(a.IsAtHome && b.IsAtHome && a.Home == b.Home) 
        {
            // Equal ids at the same home still return -1, so only the same instance compares as
            // equal.
            if(a.CreatureId > b.CreatureId) {
                return 1;
            }
            return -1;
        }

        if (a.CachedDistanceToTarget > b.CachedDistanceToTarget) {
            return 1;
        }
        if (a.CachedDistanceToTarget < b.CachedDistanceToTarget) {
            return -1;
        }
        return 0;
    }
}
