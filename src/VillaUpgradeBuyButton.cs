/*
 * Drives the buy or change button placed over one villa upgrade: assigning Upgrade reparents and
 * positions it, then picks its sprite or hides it depending on money and ownership. Visibility is
 * done by alpha fades, and the collider is only enabled once a show fade has run. A freeze flag
 * stops fadeIn and fadeOut from touching the alpha until show(true) or unFreeze clears it.
 */
using UnityEngine;

public class VillaUpgradeBuyButton : GuiBehavior
{
	private const float FADE_TIME = 0.3f;

	public Sprite m_BuySprite;
	public Sprite m_ChangeSprite;
	public Sprite m_ProblemSprite;

	VillaUpgradeElement m_Upgrade;
	public VillaUpgradeElement Upgrade {
		get {
			return m_Upgrade;
		}
		set {
			m_Upgrade = value;
			transform.parent = value.transform;
			transform.localScale = new Vector3(0.8f, 0.8f, 1);
			transform.localPosition = new Vector3(0, 0, 0);

			// Get the position where the button should be placed
			BalanceManager.VillaData data = value.Upgrades[0].Data;
			if (data.UpgradeIconPosition != null) {
				Vector2 pos = (Vector2)data.UpgradeIconPosition;
				transform.position = new Vector2(pos.x, -pos.y);
			}
			data = value.Data;
			if (data.UpgradeIconPosition != null) {
				Vector2 pos = (Vector2)data.UpgradeIconPosition;
				transform.position = new Vector2(pos.x, -pos.y);
			}

			SpriteRenderer renderer = (SpriteRenderer)GetComponent(typeof(SpriteRenderer));

			// Select sprite
			if (data.UpgradeCost > Singleton<SaveManager>.Instance.ProfileData.VillaMoneyAmount && !value.IsChangeable) {
				show(false);
			} else if (!value.IsBought) {
				renderer.sprite = m_BuySprite;
			} else {
				renderer.sprite = m_ChangeSprite;
			}
		} // set
	} // Upgrade

	public override void Awake()
	{
		// Starts fully transparent with no collider, so nothing is clickable until show(true).
		gameObject.renderer.material.color = new Color(1, 1, 1, 0);

		// Disable collision
		enableCollision(false);
	} // Awake

	/// <summary>
	/// Changeable upgrades fade to 0.6 instead of 1.0; the collider comes on only after FADE_TIME,
	/// and hiding cancels any pending enable so a quick show then hide leaves it off.
	/// </summary>
	public void show(bool isTrue)
	{
		if (isTrue) {
			unFreeze();
			float resultingAlpha = 1.0f;
			if (m_Upgrade != null && m_Upgrade.IsChangeable) {
				resultingAlpha = 0.6f;
			}
			iTween.FadeTo(gameObject, resultingAlpha, FADE_TIME);
		} else {
			iTween.FadeTo(gameObject, 0.0f, FADE_TIME);
		}

		// Enable collision
		if (isTrue)
			Invoke("SetCollider", FADE_TIME);
		else {
			CancelInvoke("SetCollider");
			enableCollision(false);
		}
	}

	public void SetCollider()
	{
		enableCollision(true);
	}

	/// <summary>
	/// Leaves the button visible at 0.4 alpha but not clickable.
	/// </summary>
	public void showDisabled()
	{
		iTween.FadeTo(gameObject, 0.4f, FADE_TIME);

		// Disable collision
		enableCollision(false);
	}

	public void enableCollision(bool isTrue)
	{
		gameObject.collider2D.enabled = isTrue;
	}

	/// <summary>
	/// Alpha is 1.0 normally or 0.6 for a changeable upgrade; nothing happens while frozen.
	/// </summary>
	public void fadeIn()
	{
		float resultingAlpha = 1.0f;
		if (m_Upgrade != null && m_Upgrade.IsChangeable) {
			resultingAlpha = 0.6f;
		}

		if (!m_isFrozen) {
			iTween.FadeTo(gameObject, resultingAlpha, FADE_TIME);
		}
	}

	/// <summary>
	/// Dims to 0.4, or 0.2 for a changeable upgrade, and is also skipped while frozen.
	/// </summary>
	public void fadeOut()
	{
		float resultingAlpha = 0.4f;
		if (m_Upgrade != null && m_Upgrade.IsChangeable) {
			resultingAlpha = 0.2f;
		}

		if (!m_isFrozen) {
			iTween.FadeTo(gameObject, resultingAlpha, FADE_TIME);
		}
	}

	/// <summary>
	/// Set by freeze, cleared by unFreeze and by show(true).
	/// </summary>
	bool m_isFrozen;

	public void freeze()
	{
		m_isFrozen = true;
	}

	public void unFreeze()
	{
		m_isFrozen = false;
	}
}
