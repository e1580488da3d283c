/// <summary>
/// Slots of the 5-slot special cost arrays; slot 3 is unused and Cash shares its slot with
/// ResourceType.Cash.
/// </summary>
public enum SpecialResourceType
{
    Score = 0,
    Time = 1,
    TNT = 2,
    Cash = 4
}
