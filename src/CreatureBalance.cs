/// <summary>
/// One creature entry of config/balance.
/// </summary>
public class CreatureBalance
{
    public int Speed;
    // Chance (0..1) that a creature acting on its own does something at a decision point.
    public float ActionChance;
    public string RandomBehavior;
}
