/*
 * Draws attention to a van with two looping iTween effects: a white van image pulses its alpha
 * between 0 and 1, and a circle pulses its scale between 0.8 and 1.2, each ping-ponging every 0.5
 * s. The effects start in Start or on StartIndicator. The level-started, outro-dialogue and
 * level-finished events stop them and restore the hidden resting state.
 */
using System.Collections;
using UnityEngine;

public class VanIndicator : MonoBehaviour {
    public GameObject m_VanWhite;
    public GameObject m_VanCircle;

    protected static float IND_TIME = 0.5f;
    /// <summary>
    /// Shared by every instance; fades only the object itself, not its children.
    /// </summary>
    protected static Hashtable IND_PARAMS = iTween.Hash("time", IND_TIME,
                                                               "alpha", 1.0f,
                                                               "looptype", iTween.LoopType.pingPong,
                                                               "includechildren", false);

    protected static float CIRCLE_TIME = 0.5f;
    protected static Hashtable CIRCLE_PARAMS = iTween.Hash("time", CIRCLE_TIME,
                                                                  "scale", new Vector3(1.2f, 1.2f, 1f),
                                                                  "looptype", iTween.LoopType.pingPong,
                                                                  "easetype", "linear",
                                                                  "includechildren", false);

    int m_VanLevel;

    bool IsIndicatorEvent;

    void Awake() {
        // Resting state: a transparent image and a circle at 0.8, the values the ping-pong tweens
        // start from and that RemoveIndicatorEvent restores.
        m_VanWhite.renderer.material.color = new Color(1, 1, 1, 0);

        m_VanCircle.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);

        Singleton<EventManager>.Instance.Bind(GameEvent.LevelStarted, this, delegate (object o) {
            StopIndicator();
        });
        Singleton<EventManager>.Instance.Bind(GameEvent.OutroDialogue, this, delegate (object o) {
            StopIndicator();
        });
        Singleton<EventManager>.Instance.Bind(GameEvent.LevelFinished, this, delegate (object o) {
            StopIndicator();
        });
    }

    void Start() {
        StartIndicator();
    }
    
    public void StartIndicator() {
        StartCoroutine(StartIndicatorEvent());
    }

    public void StopIndicator() {
        RemoveIndicatorEvent();
    }

    public void SetLevel(int level) {
        // Frames are zero-based, so level 1 shows frame 0.
        m_VanWhite.GetComponent<FrameAssist>().Frame = level - 1;
    }

    protected IEnumerator StartIndicatorEvent() {
        // A running indicator is reset first, so a restart never layers new tweens over old ones.
        if (IsIndicatorEvent) {
            RemoveIndicatorEvent();
            yield return new WaitForSeconds(0.01f);
        }

        IsIndicatorEvent = true;
        
        m_VanWhite.renderer.enabled = true;
        iTween.FadeTo(m_VanWhite, IND_PARAMS);

        m_VanCircle.renderer.enabled = true;
        iTween.ScaleTo(m_VanCircle, CIRCLE_PARAMS);
    }

    protected void RemoveIndicatorEvent() {
        // Does nothing when no indicator is running, so the event handlers can call it repeatedly.
        if (IsIndicatorEvent) {
            iTween.Stop(m_VanWhite);
            iTween.Stop(m_VanCircle);

            m_VanWhite.renderer.material.color = new Color(1, 1, 1, 0);
            m_VanCircle.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);

            IsIndicatorEvent = false;

            m_VanWhite.renderer.enabled = false;
            m_VanCircle.renderer.enabled = false;
        }
    }

    protected void OnDestroy() {
        if (Singleton<EventManager>.Instance)
            Singleton<EventManager>.Instance.Unbind(this);
    }
}
