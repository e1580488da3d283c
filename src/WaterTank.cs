using UnityEngine;

/// <summary>
/// The level's water tank: the homes of creatures (van, stands) register with it, and pass it on to their workers, who
/// refill their water at home from it.
/// </summary>
public class WaterTank : MonoBehaviour
{
    private void Start()
    {
        // The homes fill their lists of inhabitants in their own Start, so this waits until all have run.
        Invoke("registerHomes", 0f);
    }

    private void registerHomes()
    {
        foreach (ObjectBase obj in FindObjectsOfType<ObjectBase>())
        {
            if (obj.GetComponent<HomeObject>() != null)
            {
                obj.RegisterWaterTank(this);
            }
        }
    }
}
