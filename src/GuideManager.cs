/*
 * Loads guide entries, each an image reference and a text, from the config/guideManager
 * spreadsheet into a map keyed by each row's first cell, and answers lookups by id. Awake runs
 * Load once the base singleton setup is done, so GetData sees the data from then on and gives null
 * for unknown ids.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuideManager : Singleton<GuideManager> 
{
	protected string            _source = @"config/guideManager";
    protected Dictionary<string, GuideData> _data = new Dictionary<string, GuideData>();

    #region MonoBehaviour
    public override void Awake()
    {
        base.Awake();

        Load();
    }
    #endregion
    //------------------------------------------------------------------------------
    public GuideData GetData(string id)
    {
        if (!_data.ContainsKey(id))
            return null;

        return _data[id];
    }
    //------------------------------------------------------------------------------
    public void Load()
    {
        _data.Clear();

        List<List<List<string>>> sheet = Utils.ReadSpreadsheet(_source);

        // Only one row is skipped in total, the header of the first sheet; later sheets have no
        // row skipped.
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
                if (entry.Count < 4)
                    continue;

                string key = entry[0];
                // An empty key ends the current sheet, not the whole load; reading resumes with
                // the next sheet.
                if (string.IsNullOrEmpty(key))
                    break;

                GuideData newConfig = new GuideData();
                newConfig.Image = entry[1];
                newConfig.Text = entry[2];

                // On a duplicate key the first row wins.
                if (!_data.ContainsKey(key))
                    _data.Add(key, newConfig);
            }
        }
    }
    //------------------------------------------------------------------------------
    public class GuideData
    {   
        public string Image;
        public string Text;
    }
}
