/*
 * Runs an obstacle that turns into a trader, either on its first finished action or at Start when
 * its frame is 1. As a trader, its costs, special costs and work time come from the tradeio and
 * tradetime fields, and each later finished action counts toward a trophy. DamageMe reverts it to
 * the original subtype and shows the build icon again. Save and Load carry the trader state across
 * sessions.
 */
using UnityEngine;
using System;

public class Trader : Obstacle
{
    public GameObject m_BuildIcon;

    private bool m_isTrader;
    private string m_originalBalanceID;

    private int[] m_TradeValues;
    private int[] m_TradeSpecialValues;
    private float m_TradeTime;

    override protected void Start()
    {
        base.Start();

        // Captured before any switch, so both the trader subtype and the reverted subtype derive
        // from the base id.
        m_originalBalanceID = m_LevelObject.BalanceID;
        m_isTrader = false;
        Utils.SetVisible(m_BuildIcon, true);

        if (m_FrameAssist.Frame == 1) {
            switchToTrader();
        }

        setTradeValues();
    }

    override public void Save(StateContext ctx)
    {
        ctx["isTrader"] = m_isTrader;
        base.Save(ctx);
    }

    override public void Load(StateContext ctx)
    {
        base.Load(ctx);
        // base.Load runs first, and the trader subtype is then reapplied on top.
        if (Convert.ToBoolean(ctx["isTrader"])) {
            switchToTrader();
        }
    }

    private void switchToTrader()
    {
        m_isTrader = true;
        // The trader subtype id is the base id plus "Trader".
        switchSubType(m_originalBalanceID + "Trader", false, false);
        Utils.SetVisible(m_BuildIcon, false);
    }

    private void setTradeValues()
    {
        // tradeio holds type and amount pairs. For example, "wood -5 cash 10" sets wood to -5 and
        // cash to 10, unlisted kinds stay 0, and unknown names are ignored.
        string tradeString = m_DynamicFields.GetValue("tradeio");

        if (m_DynamicFields.HasField("tradetime")) {
            m_TradeTime = Convert.ToSingle(m_DynamicFields.GetValue("tradetime"));
        } else {
            // -1 marks a missing tradetime, and getWorkTime then falls back to the base time.
            m_TradeTime = -1f;
        }

        // Index order is tool, seed, wood, rock, cash; "time" goes to special index 1.
        m_TradeValues = new int[5];
        m_TradeSpecialValues = new int[5];
        m_TradeValues[0] = 0;
        m_TradeValues[1] = 0;
        m_TradeValues[2] = 0;
        m_TradeValues[3] = 0;
        m_TradeValues[4] = 0;

        m_TradeSpecialValues[0] = 0;
        m_TradeSpecialValues[1] = 0;
        m_TradeSpecialValues[2] = 0;
        m_TradeSpecialValues[3] = 0;
        m_TradeSpecialValues[4] = 0;

        if (tradeString != null) {
            string[] tokens = tradeString.Split(new char[] { ' ' });

            string type = string.Empty;
            int amount = 0;
            for (int i = 0; i < tokens.Length; i += 2) {
                type = tokens[i].ToLower();
                amount = Convert.ToInt16(tokens[i + 1]);

                switch (type) {
                    case "tool":    m_TradeValues[0] = amount;  break;
                    case "seed":    m_TradeValues[1] = amount;  break;
                    case "wood":    m_TradeValues[2] = amount;  break;
                    case "rock":    m_TradeValues[3] = amount;  break;
                    case "cash":    m_TradeValues[4] = amount;  break;
                    case "time":    m_TradeSpecialValues[1] = amount;  break;
                }
            }
        } else {
            Debug.LogError("Trader error: No TradeIO values set!");
        }
    }

    private int[] getTradeValues()
    {
        if (BonusMenu.HalfPrice) {
            // Cloning keeps the stored values intact. Only negative entries are halved, rounding
            // down, so -5 becomes -3, -4 becomes -2, and positive entries stay as they are.
            int[] halfTradeValues = m_TradeValues.Clone() as int[];
            
            for (int i = 0; i < halfTradeValues.Length; i++) {
                halfTradeValues[i] = (halfTradeValues[i] < 0) ? Mathf.FloorToInt(halfTradeValues[i] / 2f) : halfTradeValues[i];
            }
            
            return halfTradeValues;
        }
        return m_TradeValues;
    }

    override public int[] getObjectCosts()
    {
        if (m_isTrader) return getTradeValues();
        return base.getObjectCosts();
    }

    override public int[] getObjectSpecialCosts()
    {
        if (m_isTrader) return m_TradeSpecialValues;
        return base.getObjectSpecialCosts();
    }

    override protected float getWorkTime()
    {
        if (m_isTrader && m_TradeTime != -1f) {
            return m_TradeTime;
        }
        return base.getWorkTime();
    }

    override public bool isDead()
    {
        if (m_isTrader) {
            return !IsAttacked;
        }
        return base.isDead();
    }

    override protected void OnActionFinish()
    {
        base.OnActionFinish();

        // The first finish only converts the obstacle into a trader; later finishes count as
        // trades.
        if (!m_isTrader) {
            switchToTrader();
            return;
        }

        SaveData saveData = Singleton<SaveManager>.Instance.ProfileData;
        saveData.TrophyTrader += 1;
        Singleton<SocialManager>.Instance.ReportAchievement("trophyRealTrader", 1);
        // Trophy tiers unlock only when the count equals exactly 10, 100 or 250.
        switch (saveData.TrophyTrader) {
            case 10:    saveData.UnlockTrophy("trophyRealTrader", 1); break;
            case 100:   saveData.UnlockTrophy("trophyRealTrader", 2); break;
            case 250:   saveData.UnlockTrophy("trophyRealTrader", 3); break;
        }

        resetCreatureCounters();
        GaveResource = false;
    }

    override public bool IsDamageable()
    {
        // The bool converts to 1 for a trader and 0 otherwise, so with a limit of 0 only a trader
        // can be damaged.
        return System.Convert.ToInt32(m_isTrader) > m_DegradeLimit;
    }

    public override void DamageMe()
    {
        m_isTrader = false;
        // Reverts to the base subtype before the base damage handling runs.
        switchSubType(m_originalBalanceID, true, false);
        Utils.SetVisible(m_BuildIcon, true);
        
        base.DamageMe();
    }
}
