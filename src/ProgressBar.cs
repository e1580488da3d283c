/*
 * Draws a bar whose golden child fills from nothing to full width over a given time, after which
 * the bar destroys itself. Awake finds the child named GoldenBar and collapses it to zero X scale
 * at the bar's left edge. SetTime starts linear iTween move and scale tweens on that child, and
 * OnFinishMove, called when the move completes, stops them and destroys the whole bar.
 */
using System;
using System.Collections;
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
    //<fields>
    
    private GameObject m_GoldenBar;
    private float m_Width;
    private Vector3 m_CreatureOffset = new Vector3(0f, 30f, 0f);
    private float m_ActionTime;
    private Vector3 m_StandOffset = new Vector3(0f, 40f, 0f);
    //</fields>


    
    private void Awake()
    {
        foreach (Transform child in transform)
        {
            if (child.name == "GoldenBar")
            {
                this.m_GoldenBar = child.gameObject;
            }
        }
        // The width comes from the sprite bounds, so the renderer must be a SpriteRenderer; half
        // of it is the distance to the left edge.
        this.m_Width = (renderer as SpriteRenderer).sprite.bounds.size.x;
        this.m_GoldenBar.transform.localScale = new Vector3(0f, 1f, 1f);
        this.m_GoldenBar.transform.position = new Vector3(-this.m_Width / 2f, 0f, 0f) + transform.position;
        this.m_ActionTime = 0f;
    }

    public void ActivateProgressBar(Vector3 position, float time, bool isStand = false)
    {
        // Creatures use an offset of 30 units up and stands 40 units up.
        if (!isStand)
        {
            this.SetPosition(position + this.m_CreatureOffset);
        }
        else
        {
            this.SetPosition(position + this.m_StandOffset);
        }
        this.SetTime(time);
    }

    public void SetPosition(Vector3 position)
    {
        transform.position = position;
    }

    public void SetTime(float time)
    {
        this.m_ActionTime = time;
        // The move target is the bar's own centre, so the golden bar slides there from the left
        // edge while its X scale goes from 0 to 1.
        Hashtable moveArgs = iTween.Hash("time", time, "position", transform.position, "easetype", iTween.EaseType.linear,
            "oncomplete", "OnFinishMove", "oncompletetarget", gameObject);
        Hashtable scaleArgs = iTween.Hash("time", time, "scale", Vector3.one, "easetype", iTween.EaseType.linear);
        iTween.MoveTo(this.m_GoldenBar, moveArgs);
        iTween.ScaleTo(this.m_GoldenBar, scaleArgs);
    }

    public void Show()
    {
        // Show fades alpha to 1 over 1 second; Hide fades to 0 instantly.
        iTween.FadeTo(gameObject, 1f, 1f);
    }

    public void Hide()
    {
        iTween.FadeTo(gameObject, 0f, 0f);
    }

    public void OnFinishMove()
    {
        iTween.Stop(this.m_GoldenBar);
        Destroy(gameObject);
    }

    public void OnDestroy()
    {
        // Stops tweens still running on the golden bar if the bar is destroyed before they finish.
        iTween.Stop(this.m_GoldenBar);
    }
}
