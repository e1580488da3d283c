using System;
using UnityEngine;

/// <summary>
/// A button of the interface. SortedRaycastManager delivers its clicks to
/// OnSortedMouseUpAsButton, which calls OnMouseClick while it is Clickable; OnMouseEnter and
/// OnMouseExit follow the mouse over its renderer while its collider is on.
/// </summary>
public class GuiBehavior : MonoBehaviour
{
    public Action<GuiBehavior> OnMouseEnter;
    public Action<GuiBehavior> OnMouseExit;
    public Action<GuiBehavior> OnMouseClick;

    private bool m_Clickable = true;
    private bool m_MouseOver;

    public bool Clickable
    {
        get { return m_Clickable; }
        set { m_Clickable = value; }
    }

    // Buttons live on the interface layer.
    public virtual void Awake()
    {
        int guiLayer = LayerMask.NameToLayer("Gui");
        if (guiLayer >= 0)
            gameObject.layer = guiLayer;
    }

    public virtual void OnSortedMouseUpAsButton()
    {
        if (m_Clickable && OnMouseClick != null)
            OnMouseClick(this);
    }

    private void Update()
    {
        bool over = IsMouseOver();
        if (over == m_MouseOver)
            return;

        m_MouseOver = over;
        Action<GuiBehavior> handler = over ? OnMouseEnter : OnMouseExit;
        if (handler != null)
            handler(this);
    }

    private bool IsMouseOver()
    {
        Collider2D buttonCollider = collider2D;
        Renderer buttonRenderer = renderer;
        if (!buttonCollider || !buttonCollider.enabled || !buttonRenderer)
            return false;

        return Utils.Covers(buttonRenderer.bounds, Input.mousePosition);
    }
}
