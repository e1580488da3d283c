/*
 * Finds the row for a level in the config/levelManager spreadsheet and turns it into a LevelData
 * record. Awake takes the loaded scene's name as the level id and looks it up once, caching the
 * result for CurrentLevel. getLevelData can be called with any id and reads the spreadsheet again
 * on every call. Columns are read strictly by position, so the sheet layout and the order of the
 * assignments must stay in step.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : Singleton<LevelManager>
{
    protected string             _source = @"config/levelManager";
    private string    m_LevelID;
    private LevelData m_CurrentLevel;
    //--------------------------------------------------------------------------
    public LevelData CurrentLevel { get { return m_CurrentLevel; } }
    public string    LevelID      { get { return m_LevelID; } }
    
    //--------------------------------------------------------------------------
    public override void Awake()
    {
        // The scene name is the lookup key, so a scene without a matching row leaves CurrentLevel
        // null.
        m_LevelID = Application.loadedLevelName;
        m_CurrentLevel = getLevelData( m_LevelID );
    }

    //--------------------------------------------------------------------------
    public LevelData getLevelData( string levelID )
    {   
        // Only the first sheet is searched, and its first row is skipped as a header.
        List<List<List<string>>> sheet = Utils.ReadSpreadsheet(_source);
        int skip = 1;
        foreach (List<string> entry in sheet[0])
        {
            if (skip > 0)
            { 
                skip--; 
                continue;
            }
            // A row needs at least 49 cells: the key plus one cell for each value read below, in
            // the exact order the columns appear.
            if (entry.Count < 49)
                continue;

            int i = 0;
            string key = entry[i++];
            // The search is linear; the first row whose key equals the id exactly, letter case
            // included, is returned, and no match gives null.
            if (key != levelID)
                continue;

            LevelData newLevel = new LevelData();

            newLevel.Soundtrack = Utils.ToInt(entry[i++]);
            newLevel.Head = entry[i++];
            newLevel.Ambient = entry[i++];
            newLevel.Time = entry[i++];
            newLevel.Expert = entry[i++];

			// Goal takes the next five columns in order, empty cells included.
			newLevel.Goal = new string[] {
				entry[i++],
				entry[i++],
				entry[i++],
				entry[i++],
                entry[i++] };

            newLevel.BonusDesignGoal = entry[i++];
            newLevel.SpecialValue = entry[i++];
            
            newLevel.WoodMana = Utils.ToInt(entry[i++]);
            newLevel.SeedMana = Utils.ToInt(entry[i++]);
            newLevel.ToolMana = Utils.ToInt(entry[i++]);
            newLevel.RockMana = Utils.ToInt(entry[i++]);
            newLevel.CashMana = Utils.ToInt(entry[i++]);
            newLevel.WaterMana = Utils.ToInt(entry[i++]);
            newLevel.DefaultCreature = entry[i++];

            newLevel.Prev = entry[i++];
            newLevel.Next = entry[i++];

            newLevel.VanLev = Utils.ToInt(entry[i++]);
            // Names are separated by single spaces: "a b" gives two names, an empty cell gives one
            // empty string, and a double space adds an empty entry.
            newLevel.VanCharacters = entry[i++].Split(' ');
            newLevel.WoodStandLev = Utils.ToInt(entry[i++]);
            newLevel.SeedStandLev = Utils.ToInt(entry[i++]);
            newLevel.ToolStandLev = Utils.ToInt(entry[i++]);
            newLevel.RockStandLev = Utils.ToInt(entry[i++]);
            newLevel.CashStandLev = Utils.ToInt(entry[i++]);
            newLevel.WaterStandLev = Utils.ToInt(entry[i++]);
            newLevel.PierLev = Utils.ToInt(entry[i++]);
            newLevel.GeneralStandLev = Utils.ToInt(entry[i++]);
            newLevel.AvailablePlants = entry[i++];
            newLevel.BlankStandLev = Utils.ToInt(entry[i++]);
            newLevel.UnlockedBonuses = entry[i++];

            // Water is on only when the cell converts to exactly 1; any other converted value
            // means no water.
            newLevel.HasWater = (Utils.ToInt(entry[i++]) == 1);
            newLevel.WaterBlend = entry[i++];
            newLevel.WaterPan = entry[i++];
            newLevel.WaterTileSize = entry[i++];
            newLevel.WaterAnimationSpeed = entry[i++];

            newLevel.RewardBronze = Utils.ToFloat(entry[i++]);
            newLevel.RewardSilver = Utils.ToFloat(entry[i++]);
            newLevel.RewardGold = Utils.ToFloat(entry[i++]);
            newLevel.RewardBonus = Utils.ToInt(entry[i++]);

            newLevel.DevScore = Utils.ToInt(entry[i++]);

            newLevel.IntroDialogue = entry[i++];
            newLevel.OutroDialogue = entry[i++];
            newLevel.VandalsMaxCount = Utils.ToInt(entry[i++]);
            // After this read i is 49, the count the length check demands.
            newLevel.HappyEnd = Utils.ToBool(entry[i++]);         

            return newLevel;
		}

        return null;
	}

    //--------------------------------------------------------------------------
    public class LevelData
    {
        public int Soundtrack;
        public string Head;
		public string Ambient;
		public string Time;
		public string Expert;
		/// <summary>
		/// Five goal cells, in the sheet's column order.
		/// </summary>
		public string[] Goal;
        public string BonusDesignGoal;
        public string SpecialValue;
		public int WoodMana;
		public int SeedMana;
		public int ToolMana;
		public int RockMana;
		public int CashMana;
        public int WaterMana;
        public string DefaultCreature;
        
        public string Prev;
		public string Next;

		public int VanLev;
        public string[] VanCharacters;
        public int WoodStandLev;
        public int SeedStandLev;
        public int ToolStandLev;
        public int RockStandLev;
        public int CashStandLev;
        public int WaterStandLev;
        public int PierLev;
        public int GeneralStandLev;
        public string AvailablePlants;

        public int BlankStandLev;
        public string UnlockedBonuses;
        public bool HasWater;
        public string WaterBlend;
        public string WaterPan;
        public string WaterTileSize;
        public string WaterAnimationSpeed;

		public float RewardBronze;
		public float RewardSilver;
		public float RewardGold;
        public int RewardBonus;

        public int DevScore;

        public string IntroDialogue;
        public string OutroDialogue;
        public int VandalsMaxCount;

        public bool HappyEnd;
    }
}
