/// <summary>
/// The short messages the level shows at the bottom of the screen; IngameMenu.showSubtitle shows
/// one for a few seconds.
/// </summary>
public class IngameSubtitles
{
    public enum SubtitleType
    {
        None,
        NoTool,
        NoSeed,
        NoWood,
        NoRock,
        NoCash,
        MaxTNT
    }
}
