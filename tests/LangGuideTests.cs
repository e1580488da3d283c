/*
 * Checks text lookup in LangManager and row loading in GuideManager, each taken fresh from its
 * singleton after Host.Reset. The Lang helper sets the device culture only while the manager is
 * first created and restores it afterwards, so every result that follows the culture shows that
 * the language is fixed at startup. Unknown ids return null quietly in some lookups and log an
 * error in others, which the tests tell apart through Host.Errors.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class LangGuideTests
{
    // A fresh host whose device speaks the given culture when LangManager first starts.
    private static LangManager Lang(string culture)
    {
        Host.Reset();
        // The old culture is restored in finally even if creation throws, so later tests run under
        // the usual culture.
        CultureInfo old = CultureInfo.CurrentUICulture;
        try
        {
            CultureInfo.CurrentUICulture = new CultureInfo(culture);
            return Singleton<LangManager>.Instance;
        }
        finally
        {
            CultureInfo.CurrentUICulture = old;
        }
    }

    [Theory]
    [InlineData("de-DE", SystemLanguage.German, "Karte", "Pflanze 2 von 6 Pflanzen (Beet)")]
    [InlineData("fr-FR", SystemLanguage.French, "Carte", "Plantez 2 sur 6 plantes (parterre)")]
    public void DeviceLanguageReadsItsOwnTable(string culture, SystemLanguage language, string map, string goal)
    {
        LangManager lang = Lang(culture);

        Assert.Equal(language, lang.Language);
        Assert.Equal(map, lang.GetText("villaMapButton"));
        // The subtype's name is appended in brackets after the goal noun, as in (Beet) for BedE.
        Assert.Equal(goal, lang.GetGoalText("plant", "BedE", 2, 6));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void GuideManagerAwakeLoadsTheGuideTable()
    {
        Host.Reset();

        // Reaching the instance is enough to run Awake and load the table, with no other setup.
        GuideManager.GuideData data = Singleton<GuideManager>.Instance.GetData("guideVan");

        Assert.Equal("guide_van", data.Image);
        Assert.Equal("Upgrade the van to get one more worker.", data.Text);
        Assert.Empty(Host.Errors);
    }

    // English, a language without a folder case and one unknown to the enum.
    [Fact]
    public void LanguageAndFolderFollowTheDevice()
    {
        LangManager lang = Lang("en-US");
        Assert.Equal(SystemLanguage.English, lang.Language);
        Assert.Equal("Back", lang.GetText("villaBackButton"));

        lang = Lang("ru-RU");
        Assert.True(lang.IsRussian);
        Assert.False(lang.IsEspanol);
        // Russian is detected but has no folder of its own, so texts come from the English folder.
        Assert.Equal("localization/en", lang.LocalFolder);
        Assert.Equal("Back", lang.GetText("villaBackButton"));

        // A culture the enum lacks gives Unknown, and texts still come out in English.
        lang = Lang("sw-KE");
        Assert.Equal(SystemLanguage.Unknown, lang.Language);
        Assert.Equal("Back", lang.GetText("villaBackButton"));
        Assert.Empty(Host.Errors);
    }

    // Case-free ids, the first of two rows, new lines, and an unknown id in both lookups.
    [Fact]
    public void TextLookupsAndUnknownIds()
    {
        LangManager lang = Lang("en-GB");

        Assert.Equal("Map", lang.GetText("VILLAMAPBUTTON"));
        Assert.Equal("Cash: [MONEYAMOUNT]", lang.GetTextOrNull("villacash"));
        Assert.Equal("Are you sure you want" + System.Environment.NewLine + "to buy this upgrade?",
            lang.GetTextWithNewLines("areYouSureYouWantToBuyThisUpgrade"));
        Assert.Null(lang.GetTextOrNull("noSuchText"));
        // GetTextOrNull gives null without logging, so no errors exist before the next two
        // lookups.
        Assert.Empty(Host.Errors);

        Assert.Equal("#noSuchText#", lang.GetText("noSuchText"));
        Assert.Equal("#goalNoSuchGoal#", lang.GetGoalText("goalNoSuchGoal"));
        // Each unknown id logs one error naming the id between single quotes, which Split takes as
        // the second piece.
        Assert.Equal(new[] { "noSuchText", "goalNoSuchGoal" }, Host.Errors.Select(e => e.Split('\'')[1]));
    }

    // Progress only where more than one is required; noMore and empty [MORE] leave one space.
    [Fact]
    public void GoalTextJoinsTemplateNounSubtypeAndProgress()
    {
        LangManager lang = Lang("en-US");
        Assert.Equal("Collect 2 of 5 wood logs", lang.GetGoalText("collect", "Wood", 2, 5));
        // With the flag after the required count set, the count is left out; with one or zero
        // required, the singular form replaces it.
        Assert.Equal("Collect wood logs", lang.GetGoalText("collect", "Wood", 2, 5, true));
        Assert.Equal("Collect one piece of wood", lang.GetGoalText("collect", "Wood", 0, 1));
        Assert.Equal("Collect one piece of wood", lang.GetGoalText("collect", "Wood", 0, 0));
        Assert.Equal("Plant one pot plant", lang.GetGoalText("plant", "PotA", 0, 1));

        lang = Lang("de-DE");
        Assert.Equal("Sammle 2 von 5 Holzscheite (Holz)", lang.GetGoalText("collect", "Wood", 2, 5));
        Assert.Equal("Sammle einen Holzscheit (Holz)", lang.GetGoalText("collect", "Wood", 1, 1, false, false));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void CreditsGiveTextHeaderSpaceAndPage()
    {
        LangManager lang = Lang("en-US");

        LangManager.CreditsText title = lang.GetCredits("creditsTitle");
        LangManager.CreditsText thanks = lang.GetCredits("CREDITSTHANKS");

        Assert.Equal(new object[] { "Credits", true, false, 1 }, new object[] { title.Text, title.Header, title.SpaceBefore, title.Page });
        Assert.Equal(new object[] { "Thank you for playing!", false, true, 2 },
            new object[] { thanks.Text, thanks.Header, thanks.SpaceBefore, thanks.Page });
        // An id found in the text table but not among the credits still gives null.
        Assert.Null(lang.GetCredits("villaMapButton"));
        Assert.Null(lang.GetCredits("noSuchCredits"));
        Assert.Empty(Host.Errors);
    }

    // The first of two rows stands, a short row is skipped, an empty key ends the sheet.
    [Fact]
    public void GuideRowsSkippedEndedAndKeptFirst()
    {
        Host.Reset();
        GuideManager guide = Singleton<GuideManager>.Instance;

        Assert.Equal("guide_plant", guide.GetData("guidePlant").Image);
        Assert.Equal("guide_storage", guide.GetData("guideStorage").Image);
        Assert.Null(guide.GetData("guideShort"));
        Assert.Null(guide.GetData("guideAfterEnd"));
        // The header row's key is not stored as a guide.
        Assert.Null(guide.GetData("Key"));
        Assert.Null(guide.GetData("noSuchGuide"));
        Assert.Empty(Host.Errors);
    }
}
