using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's balance, read from two tables (tab-separated, see Utils.ReadSpreadsheet).
///
/// config/balance holds two blocks, each begun by its header row; the header's first cell says
/// what the rows below it are:
///   object   worktime tool seed wood rock cash  score time tnt unused specialcash  creatures actors workanim specialtag
///     the costs in ResourceType order, then the special costs in SpecialResourceType order
///     (negative = paid, positive = gained); creatures are "type count" pairs ("worker 1").
///   creature speed actionchance randombehavior
///     keyed by the creature's type ("worker", "scorpion").
/// config/villa: one header row, then one row per villa element or sub-upgrade, by object name:
///   element  cost requirement hidelayers iconposition ("x y", empty for none) controlling
///     (space-separated element names).
/// Empty cells give 0, "" or nothing.
/// </summary>
public class BalanceManager : Singleton<BalanceManager>
{
    public class VillaData
    {
        public int UpgradeCost;
        public string UpgradeRequirement;
        public string UpgradeHideLayers;
        public Vector2? UpgradeIconPosition;
        public string[] UpgradeControlling;
    }

    protected string _source = @"config/balance";
    protected string _villaSource = @"config/villa";

    private Dictionary<string, ObjectBalance> m_Objects;
    private Dictionary<string, CreatureBalance> m_Creatures;
    private Dictionary<string, VillaData> m_Villa;

    public override void Awake()
    {
        base.Awake();
        ReadTables();
    }

    // Null for an unknown id.
    public ObjectBalance GetObjectBalance(string balanceID)
    {
        ObjectBalance balance;
        return balanceID != null && m_Objects.TryGetValue(balanceID, out balance) ? balance : null;
    }

    // Null for an unknown type.
    public CreatureBalance GetCreatureBalance(string creatureType)
    {
        CreatureBalance balance;
        return creatureType != null && m_Creatures.TryGetValue(creatureType, out balance) ? balance : null;
    }

    // Null for an object that is no villa element. The data is shared: a change is seen by all.
    public VillaData GetVillaData(GameObject obj)
    {
        VillaData data;
        return obj != null && m_Villa.TryGetValue(obj.name, out data) ? data : null;
    }

    private void ReadTables()
    {
        m_Objects = new Dictionary<string, ObjectBalance>(StringComparer.OrdinalIgnoreCase);
        m_Creatures = new Dictionary<string, CreatureBalance>(StringComparer.OrdinalIgnoreCase);
        m_Villa = new Dictionary<string, VillaData>();

        string block = null;
        foreach (List<string> row in Utils.ReadSpreadsheet(_source)[0])
        {
            string key = Cell(row, 0);
            if (key == "object" || key == "creature")
            {
                block = key;
                continue;
            }
            // On a repeated key the first row wins.
            if (key.Length == 0)
                continue;
            if (block == "object" && !m_Objects.ContainsKey(key))
                m_Objects.Add(key, ReadObject(row));
            else if (block == "creature" && !m_Creatures.ContainsKey(key))
                m_Creatures.Add(key, ReadCreature(row));
        }

        bool header = true;
        foreach (List<string> row in Utils.ReadSpreadsheet(_villaSource)[0])
        {
            string key = Cell(row, 0);
            if (header || key.Length == 0 || m_Villa.ContainsKey(key))
            {
                header = false;
                continue;
            }

            VillaData data = new VillaData();
            data.UpgradeCost = Utils.ToInt(Cell(row, 1));
            data.UpgradeRequirement = Cell(row, 2);
            data.UpgradeHideLayers = Cell(row, 3);
            if (Cell(row, 4).Length > 0)
                data.UpgradeIconPosition = Utils.ToVector2(Cell(row, 4));
            data.UpgradeControlling = Cell(row, 5).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            m_Villa.Add(key, data);
        }
    }

    private static ObjectBalance ReadObject(List<string> row)
    {
        ObjectBalance balance = new ObjectBalance();
        balance.WorkTime = Utils.ToFloat(Cell(row, 1));
        for (int i = 0; i < 5; i++)
        {
            balance.Costs[i] = Utils.ToInt(Cell(row, 2 + i));
            balance.SpecialCosts[i] = Utils.ToInt(Cell(row, 7 + i));
        }

        string[] creatures = Cell(row, 12).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i + 1 < creatures.Length; i += 2)
        {
            HumanResourceType type;
            if (Enum.TryParse(creatures[i], true, out type))
                balance.CreatureTypes[type] = Utils.ToInt(creatures[i + 1], 1);
            else
                Debug.LogError("BalanceManager: unknown creature type '" + creatures[i] + "' in " + Cell(row, 0));
        }

        balance.ActorCount = Utils.ToInt(Cell(row, 13));
        balance.WorkAnim = Cell(row, 14);
        balance.SpecialTag = Cell(row, 15);
        return balance;
    }

    private static CreatureBalance ReadCreature(List<string> row)
    {
        CreatureBalance balance = new CreatureBalance();
        balance.Speed = Utils.ToInt(Cell(row, 1));
        balance.ActionChance = Utils.ToFloat(Cell(row, 2));
        balance.RandomBehavior = Cell(row, 3);
        return balance;
    }

    private static string Cell(List<string> row, int index)
    {
        return index < row.Count ? row[index].Trim() : string.Empty;
    }
}
