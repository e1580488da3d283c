/// <summary>
/// What a creature knows of itself from the balance.
/// </summary>
public class CreatureData
{
    public CreatureBalance Balance;
}
