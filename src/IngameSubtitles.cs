/// <summary>
/// The short messages the level shows at the bottom of the screen; IngameMenu.showSubtitle shows
/// them with the text "subtitle" + type from the lang table.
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
