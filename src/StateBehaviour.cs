using UnityEngine;

/// <summary>
/// A behaviour whose state is kept when a level is left unfinished. GameStateManager saves each
/// live one with a UniqueID into its own StateContext and gives it back on the next start of the
/// level. It declares no Awake, Start or OnDestroy, so subclasses keep their own.
/// </summary>
public class StateBehaviour : MonoBehaviour
{
    // The save key; null keeps the object out of the saved state.
    public virtual string UniqueID
    {
        get { return null; }
    }

    // Writes the object's state; the base has nothing of its own to keep.
    public virtual void Save(StateContext ctx)
    {
    }

    // Reads back what Save wrote.
    public virtual void Load(StateContext ctx)
    {
    }

    // Called instead of Load when a saved level holds nothing under this UniqueID.
    public virtual void StateContextNotFound()
    {
    }

    // Called on every saved object once all of them have loaded.
    public virtual void Postload()
    {
    }
}
