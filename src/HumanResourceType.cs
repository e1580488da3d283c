/// <summary>
/// Kinds of creatures that work for the player; the values 0..7 index ResourceManager's lists.
/// </summary>
public enum HumanResourceType
{
    None = 0,
    Worker = 1,
    Waterguy = 2,
    Ghosthunter = 3,
    Securityguard = 4,
    Animalhunter = 5,
    Demoguy = 6,
    Burglar = 7
}
