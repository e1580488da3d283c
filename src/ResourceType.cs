/// <summary>
/// The five resources of a level; the values index the 5-slot cost arrays. Stone is another name
/// for Rock.
/// </summary>
public enum ResourceType
{
    Tool = 0,
    Seed = 1,
    Wood = 2,
    Rock = 3,
    Stone = 3,
    Cash = 4
}
