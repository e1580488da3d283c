/*
 * Points a tutorial arrow at a world position. show works out a target point from a position, a
 * size and an optional subtype. It places the arrow a fixed distance from that point along its
 * direction, then starts a looping coroutine. The loop slides the arrow in, bobs it twice between
 * the target and the halfway point while the child light pulses, slides it back out and repeats.
 * The move and fade settings live in two shared hashtables that each step rewrites before calling
 * iTween. hide makes everything transparent and stops the loop and its tweens; Awake calls it so
 * the arrow starts invisible.
 */
using System.Collections;
using UnityEngine;

public class TutorialArrow : MonoBehaviour {
    /// <summary>
    /// Distance in world units between the arrow's start point and its target.
    /// </summary>
    private static float m_InitialLength = 40.0f;
    private static float m_LongerMoveTime = 0.9f;
    private static float m_ShorterMoveTime = 0.6f;
    private static float m_FadeTime = 0.3f;

    public Transform m_ArrowLightTransform;
    
    private Vector3 m_DestinationPos;
    private Vector3 m_HalfwayPos;
    private Vector3 m_InitPos;
    /// <summary>
    /// Reused by every tween, so each step must set position and time before MoveTo, or the values
    /// from the previous step stay in the table.
    /// </summary>
    private Hashtable m_TweenerArgs = iTween.Hash();
    private Hashtable m_FadeArgs = iTween.Hash();

    private void Awake() {
        hide();
    }

    public void show(Vector3? pos, string dir, Vector3? size, string subType = null) {
        Vector2 destFinalPos = new Vector2();

        float angle = getAngle(dir);
        
        // With a subtype, both pos and size are read. Example with pos (10,20) and size (8,4): the
        // listed subtypes aim at pos plus a quarter of the size, (12,21); Van2 gives (12,22); any
        // other subtype aims at the centre, (14,22).
        if(subType != null) {
            if(//Field
                subType == "PotPlant" ||
                subType == "BedPlant" ||
                
                //Worker
                subType == "WaterPlant" ||
                subType == "WaterPlant1" ||
                subType == "WaterPlant2" ||
                subType == "WaterStand" ||
                subType == "ToolStand" ||
                subType == "SeedStand" ||
                subType == "WoodStand" ||
                subType == "AnimalStand" ||
                subType == "StorageStand" ||
                subType == "GhostStand" ||
                subType == "ExchangeOutpost" ||

                subType == "Chapel") {
                // The Vector3 sum is assigned to a Vector2, so its z is dropped.
                destFinalPos = pos.Value + (size.Value / 4);
            } else if (subType == "Van2") {
                destFinalPos.x = pos.Value.x + (size.Value.x / 4);
                destFinalPos.y = pos.Value.y + (size.Value.y / 2);
            } else {
                destFinalPos.x = pos.Value.x + (size.Value.x / 2);
                destFinalPos.y = pos.Value.y + (size.Value.y / 2);
            }

        } else if (!pos.HasValue){
            // Without a subtype, a null pos aims at the origin and size is not read.
            destFinalPos.x = destFinalPos.y = 0;
        } else {
            destFinalPos = pos.Value;
        }

        //convert to radians and find the x,y of the vector that points in that direction
        float rad = (angle + 90) * (Mathf.PI/180);
        // The +90 turns the rotation angle into the side the arrow comes from: "S" (angle 0) gives
        // π/2 and the vector (0,1), so the arrow starts 40 units above the target; "N" (180) gives
        // (0,-1), so it starts 40 units below.
        Vector2 normalizedVector = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
        
        m_DestinationPos = destFinalPos;
        m_InitPos = destFinalPos + (normalizedVector * m_InitialLength);
        m_HalfwayPos = (m_DestinationPos + m_InitPos) / 2;

        m_TweenerArgs["easetype"] = iTween.EaseType.easeInOutQuad;
        m_TweenerArgs["ignoretimescale"] = true;
        m_FadeArgs["ignoretimescale"] = true;
        
        // This is the same point as m_InitPos, so the first MoveTo in ActivateArrow covers the
        // full 40 units.
        transform.position = destFinalPos + (normalizedVector * m_InitialLength);
        transform.rotation = Quaternion.AngleAxis(angle, new Vector3(0, 0, 1));
        transform.localScale = new Vector3(0.6f, 0.6f);
        
        // Started by name so that hide can stop it with StopCoroutine("ActivateArrow").
        StartCoroutine("ActivateArrow");
    }

    /// <summary>
    /// One cycle lasts 0.9 + 4 × 0.6 + 0.9 = 4.2 real seconds and ends by starting itself again by
    /// name.
    /// </summary>
    private IEnumerator ActivateArrow() {
        m_TweenerArgs["position"] = m_DestinationPos;
        m_TweenerArgs["time"] = m_LongerMoveTime;
        // The first fade brings the arrow itself to full alpha in 0.3 s, while the move takes 0.9
        // s.
        m_FadeArgs["time"] = m_FadeTime;
        m_FadeArgs["alpha"] = 1.0f;
         
        iTween.MoveTo(this.gameObject, m_TweenerArgs);
        iTween.FadeTo(this.gameObject, m_FadeArgs);

        yield return StartCoroutine(WaitForRealSeconds(m_LongerMoveTime));
        
        // From here the fades target only the child light, and moves and fades share the 0.6 s
        // duration.
        m_TweenerArgs["time"] = m_ShorterMoveTime;
        m_FadeArgs["time"] = m_ShorterMoveTime;
        
        // Must come after the time assignments and overwrites only position and alpha: out to the
        // halfway point as the light fades to 0, then back in as it fades to 1.
        CloserOutMoveArgs();
        
        iTween.MoveTo(this.gameObject, m_TweenerArgs);
        iTween.FadeTo(m_ArrowLightTransform.gameObject, m_FadeArgs);
        
        yield return StartCoroutine(WaitForRealSeconds(m_ShorterMoveTime));
        
        CloserInMoveArgs();
        
        iTween.MoveTo(this.gameObject, m_TweenerArgs);
        iTween.FadeTo(m_ArrowLightTransform.gameObject, m_FadeArgs);
        
        yield return StartCoroutine(WaitForRealSeconds(m_ShorterMoveTime));
        
        CloserOutMoveArgs();

        iTween.MoveTo(this.gameObject, m_TweenerArgs);
        iTween.FadeTo(m_ArrowLightTransform.gameObject, m_FadeArgs);
        
        yield return StartCoroutine(WaitForRealSeconds(m_ShorterMoveTime));
        
        CloserInMoveArgs();
        
        iTween.MoveTo(this.gameObject, m_TweenerArgs);
        iTween.FadeTo(m_ArrowLightTransform.gameObject, m_FadeArgs);
        
        yield return StartCoroutine(WaitForRealSeconds(m_ShorterMoveTime));
        
        // Reverse of the entry: back to the start point over 0.9 s while the arrow fades out, so
        // it is invisible when the next cycle begins.
        m_TweenerArgs["position"] = m_InitPos;
        m_TweenerArgs["time"] = m_LongerMoveTime;
        m_FadeArgs["alpha"] = 0.0f;
        m_FadeArgs["time"] = m_LongerMoveTime;

        iTween.MoveTo(this.gameObject, m_TweenerArgs);
        iTween.FadeTo(this.gameObject, m_FadeArgs);
        
        yield return StartCoroutine(WaitForRealSeconds(m_LongerMoveTime));

        StartCoroutine("ActivateArrow");
    }

    private void CloserInMoveArgs() {
        m_TweenerArgs["position"] = m_DestinationPos;
        m_FadeArgs["alpha"] = 1.0f;
    }

    private void CloserOutMoveArgs() {
        m_TweenerArgs["position"] = m_HalfwayPos;
        m_FadeArgs["alpha"] = 0.0f;
    }

    /// <summary>
    /// Compass codes map to fixed degrees; any other string is converted by Utils.ToFloat and then
    /// normalised by getAngleByValue.
    /// </summary>
    private float getAngle(string dir) {
        switch(dir) {
            case "N":
                return 180.0f;
            case "E":
                return 90.0f;
            case "S":
                return 0.0f;
            case "W":
                return 270.0f;
            case "NE":
                return 135.0f;
            case "SE":
                return 45.0f;
            case "SW":
                return 315.0f;
            case "NW":
                return 225.0f;
            default:
                return getAngleByValue(Utils.ToFloat(dir));
        }
    }
    
    /// <summary>
    /// Brings an angle into 0..360: 725 becomes 725 − 360 × 2 = 5, and −90 becomes 360 − 90 = 270.
    /// Exactly 360 is returned unchanged.
    /// </summary>
    private float getAngleByValue(float angle)  {
        if (angle > 360)
            return angle = angle - 360 * Mathf.Floor(Mathf.Abs(angle)/360);
        else if(angle < 0)
            return angle = 360-getAngleByValue(Mathf.Abs(angle));
        return angle;
    }

    public void hide() {
        // Every renderer on this object or its children is set to transparent white, the alpha
        // from which the first fade starts.
        Renderer[] renderers = transform.GetComponentsInChildren<Renderer>();
        foreach(Renderer ren in renderers) {
            ren.material.color = new Color (1, 1, 1, 0);
        }

        StopCoroutine("ActivateArrow");
        // Both the arrow's and the light's tweens are stopped, because the loop fades each of
        // them.
        iTween.Stop(this.gameObject);
        iTween.Stop(m_ArrowLightTransform.gameObject);
    }
    
    public void ChangeToGuiLayer(bool isTrue) {
        string layer = (isTrue) ? "Gui" : "Default";
        gameObject.layer = LayerMask.NameToLayer(layer);
        m_ArrowLightTransform.gameObject.layer = LayerMask.NameToLayer(layer);
    }
    
    /// <summary>
    /// Counts Time.realtimeSinceStartup instead of scaled time, which matches the ignoretimescale
    /// tweens, so the steps stay in step even when Time.timeScale is zero.
    /// </summary>
    private IEnumerator WaitForRealSeconds(float time) {
        float start =  Time.realtimeSinceStartup;
        
        while (Time.realtimeSinceStartup < start + time) {
            yield return null;
        }
    }
}
