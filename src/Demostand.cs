/*
 * A Creaturestand that spawns Demoguy workers, registers itself as GameWorld's Demostand and shows
 * its TNT count on a child TextMesh. CollectTNT adds or removes held TNT and settles the
 * in-transit count m_isComming. CheckStandTNTCount and IsOverMaximum test a change against a cap
 * of 5 for held TNT plus TNT on the way.
 */
using UnityEngine;

public class Demostand : Creaturestand

{
    private int m_tntCnt;
    private int m_isComming;
    private TextMesh m_Counter;

    protected override void Awake()
    {
        m_Counter = GetComponentInChildren<TextMesh>();
        m_tntCnt = 0;
        m_isComming = 0;
        // The counter shows a number only when getLivingFrame returns 1 and stays blank otherwise
        // until a later update writes the count.
        if (getLivingFrame() == 1) {
            m_Counter.text = (m_tntCnt).ToString();
        } else {
            m_Counter.text = string.Empty;
        }
        base.Awake();
    }

    protected override void Start()
    {
        GameWorld.Instance.Demostand = this;
        // Set before base.Start, because Creaturestand.Start may call SpawnCreature, which names
        // and registers the worker with these values.
        m_WorkerName = "DemoGuy";
        m_WorkerType = HumanResourceType.Demoguy;
        base.Start();
    }

    protected override void OnActionFinish()
    {
        base.OnActionFinish();
        m_Counter.text = m_tntCnt.ToString();
    }

    public void CollectTNT(int count, bool reverse)
    {
        if (reverse) {
            // Reverse turns the count into a removal. Only a forward positive collection settles
            // in-transit TNT: with 2 coming, CollectTNT(2, false) adds 2 held and leaves 0 coming.
            count = -count;
        }
        m_tntCnt += count;
        m_Counter.text = m_tntCnt.ToString();
        if (!reverse && count > 0) {
            m_isComming -= count;
        }
    }

    public bool CheckStandTNTCount(int count, bool IsClicked = true)
    {
        // Held plus coming plus the change may not exceed 5. With 3 held and 1 coming, a request
        // of 2 gives 6 and is rejected, and the subtitle shows only when IsClicked is set.
        if (m_tntCnt + count + m_isComming > 5) {
            if (IsClicked) {
                IngameMenu.Instance.showSubtitle(IngameSubtitles.SubtitleType.MaxTNT);
            }
            return false;
        }

        // A removal also needs enough held TNT: with 1 held, a change of -2 is refused without a
        // subtitle.
        if (count < 0) {
            count = -count;
            if (m_tntCnt < count) {
                return false;
            }
        }
        
        return true;
    }

    public bool IsOverMaximum(int count)
    {
        // The same cap test as CheckStandTNTCount, without the subtitle or the removal check.
        if (m_tntCnt + count + m_isComming > 5) {
            return true;
        }
        return false;
    }

    public int TNTCount {
        get {
            return m_tntCnt;
        }
    }

    public int IsComming {
        get {
            return m_isComming;
        }
        set {
            m_isComming = value;
        }
    }
}
