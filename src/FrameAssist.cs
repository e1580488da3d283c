using UnityEngine;

/// <summary>
/// Which frame of the object's sprite sheet is shown.
/// </summary>
public class FrameAssist : MonoBehaviour
{
    public int Frame { get; set; }
}
