using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's interface: its choice menu, the subtitle line and the numbers that rise from an
/// object when resources are gained or spent ("+2 Wood").
/// </summary>
public class IngameMenu : Singleton<IngameMenu>
{
    private const float SUBTITLE_TIME = 4f;
    private const float INDICATOR_TIME = 1.5f;
    private const float INDICATOR_RISE = 40f;
    private const float INDICATOR_SPACING = 15f;
    // By ResourceType; Rock and Stone share a value, so the name is fixed here.
    private static readonly string[] RESOURCE_NAMES = new string[] { "Tool", "Seed", "Wood", "Rock", "Cash" };

    public ChoiceMenu m_ChoiceMenu;

    private IngameSubtitles.SubtitleType m_Subtitle = IngameSubtitles.SubtitleType.None;
    private List<GameObject> m_Indicators = new List<GameObject>();
    private List<float> m_IndicatorEnds = new List<float>();

    // The choice menu set on the interface, or else the one in the scene.
    public ChoiceMenu ChoiceMenu
    {
        get
        {
            if (!m_ChoiceMenu)
                m_ChoiceMenu = FindObjectOfType<ChoiceMenu>();
            return m_ChoiceMenu;
        }
    }

    // The subtitle on screen, None when there is none.
    public IngameSubtitles.SubtitleType CurrentSubtitle
    {
        get { return m_Subtitle; }
    }

    public void showSubtitle(IngameSubtitles.SubtitleType type)
    {
        CancelInvoke("hideSubtitle");
        m_Subtitle = type;
        if (type != IngameSubtitles.SubtitleType.None)
            Invoke("hideSubtitle", SUBTITLE_TIME);
    }

    private void hideSubtitle()
    {
        showSubtitle(IngameSubtitles.SubtitleType.None);
    }

    /// <summary>
    /// Shows a rising number at the source for each resource that changed: with gain the positive
    /// amounts, otherwise the paid (negative) ones, given back when reverse.
    /// </summary>
    public void SpawnResourceIndicators(GameObject source, int[] amounts, int[] specialAmounts, bool reverse, bool gain)
    {
        if (!source)
            return;

        int row = 0;
        for (int i = 0; amounts != null && i < amounts.Length && i < RESOURCE_NAMES.Length; i++)
            SpawnIndicator(source, amounts[i], RESOURCE_NAMES[i], reverse, gain, ref row);

        // Special cash is gained through the regular Cash slot, which shows it already.
        for (int i = 0; specialAmounts != null && i < specialAmounts.Length; i++)
        {
            if (i != (int)SpecialResourceType.Cash && System.Enum.IsDefined(typeof(SpecialResourceType), i))
                SpawnIndicator(source, specialAmounts[i], ((SpecialResourceType)i).ToString(), reverse, gain, ref row);
        }
    }

    private void SpawnIndicator(GameObject source, int amount, string resource, bool reverse, bool gain, ref int row)
    {
        if (gain ? amount <= 0 : amount >= 0)
            return;

        int shown = !gain && reverse ? -amount : amount;
        GameObject indicator = new GameObject("resourceIndicator" + resource);
        indicator.transform.position = source.transform.position + new Vector3(0, row * INDICATOR_SPACING, 0);
        indicator.AddComponent<TextMesh>().text = (shown > 0 ? "+" : string.Empty) + shown + " " + resource;
        m_Indicators.Add(indicator);
        m_IndicatorEnds.Add(Time.time + INDICATOR_TIME);
        row++;
    }

    // The numbers rise and go when their time is up.
    private void Update()
    {
        for (int i = m_Indicators.Count - 1; i >= 0; i--)
        {
            GameObject indicator = m_Indicators[i];
            if (indicator && Time.time < m_IndicatorEnds[i])
            {
                indicator.transform.position += new Vector3(0, INDICATOR_RISE / INDICATOR_TIME * Time.deltaTime, 0);
                continue;
            }

            if (indicator)
                Destroy(indicator);
            m_Indicators.RemoveAt(i);
            m_IndicatorEnds.RemoveAt(i);
        }
    }
}
