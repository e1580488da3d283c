/*
 * Holds localized strings for the device language. The private constructor runs Load, which first
 * has CheckDeviceLocalization pick the folder and source path, then reads that lang spreadsheet
 * into a map from key to the row's remaining cells. GetText and its variants read the first of
 * those cells, goal lookups the second, and credits rows carry four. The composite GetGoalText
 * builds a sentence from several template entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LangManager : Singleton<LangManager>
{
    protected bool m_ForceBreakLines;
    protected string m_ParentFolder = "localization";
    protected string m_DefaultFolder = "localization/en";
    protected string m_LocalizationFolder = @"localization/en";
    protected string m_Source = @"localization/lang";
    protected SystemLanguage              m_CurrentLanguage = SystemLanguage.Unknown;
	/// <summary>
	/// Keys compare ordinal and case-insensitively, so "Title" and "title" are one entry.
	/// </summary>
	protected Dictionary<string, string[]> m_Data = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

    //--------------------------------------------------------------------------------
    private LangManager() { Load(); }

    public string LocalFolder
    {
        get { return m_LocalizationFolder; }
    }

	public SystemLanguage Language
	{
        get { return m_CurrentLanguage; }
    }

    public bool IsRussian
    {
        get { return (Language == SystemLanguage.Russian); }
    }
    public bool IsEspanol
    {
        get { return (Language == SystemLanguage.Spanish); }
    }

    //--------------------------------------------------------------------------------
    /// get localized text
    private string[] GetData( string id )
	{
        if (!m_Data.ContainsKey(id))
        {
            Debug.LogError("LangManager::GetData ERROR: id '" + id + "' not found!");
            // A missing id logs an error and yields a one-cell array holding "#id#", so the gap
            // shows in the text.
            return new string[] { "#" + id + "#" };
        }

		return m_Data[id];
	}

    public CreditsText GetCredits(string id)
    {
        if (!m_Data.ContainsKey(id))
        {
            return null;
        }

        string[] items = m_Data[id];
        // Credits rows need text, kind, space-before flag and page; the kind counts as a header
        // only when it reads "header" in any letter case.
        if (items.Length < 4)
            return null;


        CreditsText c = new CreditsText();

        c.Text = items[0];
        c.Header = items[1].ToLowerInvariant() == "header";
        c.SpaceBefore = Utils.ToBool(items[2]);
        c.Page = Utils.ToInt(items[3]);        

        return c;
    }

    //--------------------------------------------------------------------------------
    public string GetText( string id )
    {
        string[] strs = GetData(id);
        return strs[0];
    }

    public string GetTextWithNewLines(string id)
    {
        string res = GetText(id);
        // Replaces the two-character sequence backslash-n stored in the sheet, not a real newline,
        // with the platform line break.
        return res.Replace(@"\n", Environment.NewLine);
    }

    public string GetGoalText(string id)
    {
        string[] strs = GetData(id);
        // Goal lookups read the second cell; a missing id gives the "#id#" fallback's only cell.
        return m_Data.ContainsKey(id) ? strs[1] : strs[0];
	}

    private string GetGoalNoun(string id)
    {
        string[] strs = GetData(id);
        return strs[0];
    }

    public string GetTextOrNull(string id)
    {
        // Unlike GetText, an unknown id logs nothing and gives null.
        if (m_Data.ContainsKey(id))
        {
            return m_Data[id][0];
        }

        return null;
    }

    public string GetGoalText(string type, string subtype,
                                int amount, int required,
                                bool noMore = false, bool allowNL = true )
    {
        string more = string.Empty;

        // A zero or negative requirement is treated as 1, which also selects the id ending in "1"
        // below.
        if (required <= 0)
        {
            required = 1;
            more = string.Empty;
        }
        else if (required != 1)
        {
            // For required 3 and amount 1, the goalMore template gets [AMOUNTCOMPLETE] set to 1
            // and [AMOUNTTOTAL] to 3.
            more = GetGoalText("goalMore")
                           .Replace("[AMOUNTCOMPLETE]", amount.ToString());
            more = more.Replace("[AMOUNTTOTAL]", required.ToString());
        }
        else
        {
            more = string.Empty;
        }
       
        // Example: type "collect", subtype "Wood", required 1 gives id "goalcollectWood1", whose
        // first cell names the noun and whose second cell fills [SUBTYPE]; the template key is
        // "goalCollect", with only type's first letter upper-cased, so type must not be empty.
        string id = "goal" + type + subtype + (required == 1 ? "1" : string.Empty);
		string noun = GetGoalNoun(id);
        string text = GetGoalText("goal" + char.ToUpper(type[0]) + type.Substring(1));
        // The noun is looked up indirectly: its key is "goalNoun" plus the noun cell, and that
        // entry's second cell is inserted.
        text = text.Replace("[NOUN]", GetGoalText("goalNoun" + noun));
        text = text.Replace("[SUBTYPE]", GetGoalText(id));
        if (noMore)
            text = text.Replace("[MORE]", string.Empty);
        else 
            text = text.Replace("[MORE]", more);

        if (!allowNL)
            text = text.Replace('\n', ' ');

        // Double spaces left by empty placeholders are reduced to one space.
        text = text.Replace("  ", " ");

        return text;
    }

    //--------------------------------------------------------------------------------
    private void Load()
    {
        m_Data.Clear();

        CheckDeviceLocalization();

        List<List<List<string>>> sheet = Utils.ReadSpreadsheet(m_Source);
        
        int skipCount = 1;
        foreach (List<List<string>> currentSheet in sheet)
        {
            foreach (List<string> entry in currentSheet)
            {
                if (skipCount > 0)
                {
                    skipCount--;
                    continue;
                }

                string key = entry[0];
                if (key == string.Empty)
                    continue;

                try
                {
                    // Each value is the row minus its key; a duplicate key makes Add throw, the
                    // exception is swallowed and the first row stays.
                    m_Data.Add(key, entry.Skip(1).ToArray());
                }
                catch (Exception e) { }
            }
        }
    }

    private void CheckDeviceLocalization()
    {
        var currentLanguage = SystemLanguage.Unknown;

        // The locale comes from Java's Locale through the Android bridge; its display language is
        // requested in US English, giving names such as "German" that Enum.Parse can match to
        // SystemLanguage member names.
        AndroidJavaClass javaUtilLocale = new AndroidJavaClass("java/util/Locale");

        AndroidJavaObject javaLocaleDefault = javaUtilLocale.CallStatic<AndroidJavaObject>("getDefault");
        AndroidJavaObject displayLocale = javaUtilLocale.GetStatic<AndroidJavaObject>("US");

        string locale = javaLocaleDefault.Call<string>("getDisplayLanguage", displayLocale);;

        try
        {
            currentLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage),locale);
        }
        catch
        {
            // A name with no matching SystemLanguage member makes Enum.Parse throw, and the
            // language falls back to Unknown.
            currentLanguage = SystemLanguage.Unknown;
        }

        switch (currentLanguage)
        {
            case SystemLanguage.English:
		        m_LocalizationFolder = m_ParentFolder + @"/en";
                break;
            case SystemLanguage.German:
                m_LocalizationFolder = m_ParentFolder + @"/de";
                break;
            case SystemLanguage.French:
                m_LocalizationFolder = m_ParentFolder + @"/fr";
                break;
            case SystemLanguage.Italian:
                m_LocalizationFolder = m_ParentFolder + @"/it";
                break;
            case SystemLanguage.Spanish:
                m_LocalizationFolder = m_ParentFolder + @"/esp";
                break;
            case SystemLanguage.Dutch:
                m_LocalizationFolder = m_ParentFolder + @"/nl";
                break;
            case SystemLanguage.Portuguese:
                m_LocalizationFolder = m_ParentFolder + @"/por";
                break;
            case SystemLanguage.Swedish:
                m_LocalizationFolder = m_ParentFolder + @"/swe";
                break;
            default: //set default
                // A language outside this list, such as Russian, still becomes the current
                // Language while its text is read from the default folder.
                m_LocalizationFolder = m_DefaultFolder;
                break;
        }

        // Load reads this path right after this call, so the folder must be chosen before the
        // spreadsheet is read.
        m_Source =  m_LocalizationFolder + "/lang";
        m_CurrentLanguage = currentLanguage;
    }

    //--------------------------------------------------------------------------------
    public class CreditsText
    {
        public string Text;
        public bool Header;
        public bool SpaceBefore;
        public int Page;
    }
}
