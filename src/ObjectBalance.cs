using System.Collections.Generic;

/// <summary>
/// One object entry of config/balance. Costs are by ResourceType and SpecialCosts by
/// SpecialResourceType: negative is paid, positive is gained. Shared by all its users: copy
/// before changing.
/// </summary>
public class ObjectBalance
{
    public float WorkTime;
    public int[] Costs = new int[5];
    public int[] SpecialCosts = new int[5];
    public Dictionary<HumanResourceType, int> CreatureTypes = new Dictionary<HumanResourceType, int>();
    public int ActorCount;
    public string WorkAnim;
    public string SpecialTag;
}
