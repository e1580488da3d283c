using UnityEngine;

/// <summary>
/// What a level object is in the balance: the entry it uses now (BalanceID), the one it was
/// placed with (BalanceIDBase), that entry's values and the point it is sorted by.
/// </summary>
public class LevelObject
{
    public string BalanceID;
    public string BalanceIDBase;
    public ObjectBalance Balance;
    public Vector2 SortPoint;
}
