/// <summary>
/// Bonuses the player picked before the level; they stay in force for the level played.
/// </summary>
public static class BonusMenu
{
    // Traders ask half their price.
    public static bool HalfPrice;
}
