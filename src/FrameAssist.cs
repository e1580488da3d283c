using UnityEngine;

/// <summary>
/// Which frame of the object's sprite sheet is shown. With m_Frames set, the SpriteRenderer shows
/// the sprite of that frame.
/// </summary>
public class FrameAssist : MonoBehaviour
{
    public Sprite[] m_Frames;

    private int m_Frame;

    public int Frame
    {
        get { return m_Frame; }
        set
        {
            m_Frame = value;
            SpriteRenderer spriteRenderer = renderer as SpriteRenderer;
            if (m_Frames != null && value >= 0 && value < m_Frames.Length && spriteRenderer)
                spriteRenderer.sprite = m_Frames[value];
        }
    }
}
