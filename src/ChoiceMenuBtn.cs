/*
 * A menu button that fades in and out, accepts clicks only once its fade-in time has passed, and
 * glides to new positions. When clicked, it reports its choice level to a ChoiceMenu on its
 * parent, then asks that menu to hide unless the menu's tutorial block is set.
 */
using UnityEngine;
using System.Collections;

public class ChoiceMenuBtn : GuiBehavior {
	public float m_FadeInTime;
	public float m_FadeOutTime;
	public float m_MoveTime;

	private int m_ChoiceLevel;
	
	private bool m_IsMoving;
	
	private Transform m_IconSprite;

	public int ChoiceLevel {
		get { return m_ChoiceLevel; }
		set { m_ChoiceLevel = value; }
	}
	public bool IsMoving {
		get { return m_IsMoving; }
	}
	public Sprite IconSprite {
		set {
			(m_IconSprite.renderer as SpriteRenderer).sprite = value;
		}
	}
	public override void Awake() {
		base.Awake();
		m_IconSprite = transform.FindChild("icon");

		hide();
	}
	public override void OnSortedMouseUpAsButton() {
		ChoiceMenu root = null;
		if(transform.parent != null) {
			root = transform.parent.GetComponent<ChoiceMenu>();
		}
		if(Clickable) {
			base.OnSortedMouseUpAsButton();
			if(root != null) {
				root.OnChoiceSelected(ChoiceLevel);
			}
		}
		// Hide runs even when the button is not Clickable, so clicking a disabled choice still
		// closes the menu.
		if(root != null && !root.TutorialBlockChoiceMenu) {
			root.Hide();
		}
	}
	public void show() {
		//Stop color animacie
		iTween.Stop(gameObject, "color");
		iTween.FadeTo(gameObject, Clickable ? 1f : 0.7f, m_FadeInTime);
		//collider sa zapne az po skonceni fade in
		if(IsInvoking("enableComponent")) {
			CancelInvoke("enableComponent");	//Zrusi predoslu invokaciu
		}
		Invoke("enableComponent", m_FadeInTime);
		
	}
	public void hide() {
		//Vypnutie invokacii
		if(IsInvoking("enableComponent")) {
			CancelInvoke("enableComponent");
		}
		//Animacia alpha kanala na 0
		iTween.Stop(gameObject, "color");
		iTween.FadeTo(gameObject, 0, m_FadeOutTime);
		Utils.SetVisibleRecursively(gameObject, false); //Rekurzivne skrytie, funkcia v Utils
		collider2D.enabled = false; //vypnutie collideru, aby skryty button nezachytaval kliky
	}
	private void enableComponent() {
		collider2D.enabled = true;
	}
	public void MoveBy(Vector3 offset) {
		// Stopping the running move first makes the new offset start from the current position.
		StopCoroutine("MoveToPosition");
		StartCoroutine("MoveToPosition", transform.position + offset);
	}
	private IEnumerator MoveToPosition(Vector3 target) {
		m_IsMoving = true;
		while(transform.position != target) {
			// m_MoveTime is a speed in units per second, not a duration; at 100, a 50-unit move
			// takes 0.5 s.
			transform.position = Vector3.MoveTowards(transform.position, target, m_MoveTime * Time.deltaTime);
			yield return 0;
		}
		m_IsMoving = false;
	}
}
