using UnityEngine;
using System;

public class ChoiceMenu : MonoBehaviour {
	[Serializable]
	public class ChoiceSet {
		public string Name;
		public Sprite[] Icons;
	}

	public GameObject 	m_Button;
	public float 		m_Radius;
	public ChoiceSet[] 	m_ChoiceSets;

	public Action<ChoiceMenu> OnHide;
	public Action<ChoiceMenu, int> OnMouseEnter, OnMouseClick;
	public Action<ChoiceMenu> OnMouseExit;

	private ChoiceMenuBtn[] m_Buttons;

	private Component m_Target;
	private bool m_InactiveVersion;
	private ChoiceSet m_ActualSet;
	private bool m_Enabled = true;

	public bool TutorialBlockChoiceMenu { get; set; }
	public bool VillaBlockChoiceMenu { get; set; }
	public bool TutorialBlockButtons { get; set; }
	private bool m_WasChoiceClicked;
	
	public Component Target { get { return m_Target; } }
	public ChoiceMenuBtn[] Buttons { get { return m_Buttons; } }
	public ChoiceSet ActualSet {
		set {
			m_ActualSet = value;
			RefreshSet();
		}
	}
	private void SetActualSetData(string setName, bool customMode, int levels, int[] levelOrder) {
		foreach(ChoiceSet set in m_ChoiceSets) {
			if(set.Name == setName) {
				m_ActualSet = set;
				RefreshSet(customMode, levels, levelOrder);
				break;
			}
		}	
	}
	protected void Awake () {
		m_Buttons = new ChoiceMenuBtn[4];
		for(int i = 0; i < m_Buttons.Length; i++) {
			//Pomocna lokalna premenna pre prechod hodnoty do delegatu
			int buttonLevel = i;

			//Instancovanie button prefabu
			m_Buttons[i] = (Instantiate(m_Button) as GameObject).GetComponent<ChoiceMenuBtn>();
			//Priradenie delegatov k eventom buttonu
			m_Buttons[i].OnMouseEnter += delegate(GuiBehavior gui) {
				if(OnMouseEnter != null) { OnMouseEnter(this, buttonLevel); }
			};
			m_Buttons[i].OnMouseExit += delegate(GuiBehavior gui) {
				if(OnMouseExit != null) OnMouseExit(this);
			};
		}

		//Default set
		ActualSet = m_ChoiceSets[0];

		TutorialBlockChoiceMenu = false;
		VillaBlockChoiceMenu = false;
		m_WasChoiceClicked = false;

		EventManager manager = EventManager.Instance;
		//Update stavu sa vola ked sa robi nejaka akcia na policku
		manager.Bind(GameEvent.ObjectActionFinish, this, delegate(object obj) {
			UpdateInternal();
		});
		
		//Update stavu pri zmene zdrojov
		manager.Bind(GameEvent.ResourceChanged, this, delegate(object obj) {
			UpdateInternal();
		});
	}
	public void Hide() { //Skryje vetky buttony v menu
		// After a choice in Villa mode the next Hide call is swallowed once, so the button's own
		// Hide right after OnChoiceSelected leaves the menu open.
		if(VillaBlockChoiceMenu && m_WasChoiceClicked) {
			m_WasChoiceClicked = false;
			return;
		}
		foreach(ChoiceMenuBtn button in m_Buttons) {
			button.hide();
		}
		m_Target = null;
		if(OnHide != null) OnHide(this);
	}
	protected void UpdateInternal() { //nepekny ale pouzitelny internal update
		//returnujeme ak nemame m_Target alebo menu nie je v neaktivnej verzii
		if (m_Target == null || !m_InactiveVersion) return;
		//Ak nie je plant, alebo switch hned returnujeme
		if (!(m_Target is Plant) && !(m_Target is StandSwitch)) return;
		ObjectBase obj = (ObjectBase)m_Target;
		if (!obj.ParentField.IsReachable) return;
		//Mame dostatok atributov na umiestnenie objektu?
		if (!obj.hasEnoughHumanResorces()) return;
		
		//Ak nepostacuju zdroje, returnujeme
		if (!obj.canAffordAction(false)) return;

		//Ziskanie dat z plant/switch instancii a volanie menu
		if (obj is Plant) {
			Plant plant = (Plant)obj;
ShowButtons(true, plant.AvailablePlantLevel, plant.GrownLevel, plant.OriginalBalanceID);
		} else if (obj is StandSwitch) {
			StandSwitch sw = (StandSwitch)obj;
			ShowButtons(true, sw.AvailableLevels, sw.SwitchCurResId + 1, sw.getOriginalBalanceID(), true, sw.AvailableResources);
		}
	}
	//Nastavenie ikon z aktualneho setu do buttonov
	protected void RefreshSet(bool customMode = false, int levels = 0, int[] levelOrder = null) { 
		if(m_ActualSet == null) return;
		
		//Nastavenie dat buttonov
		if (customMode) {
			// In custom mode levelOrder decides which icon goes on each button. levelOrder must
			// not be longer than 4, and every entry must be a valid icon index.
			for(int i = 0; i < levelOrder.Length; i++) {
				ChoiceMenuBtn button = m_Buttons[i];
				//Nastavenie ikony podla poradia v levelOrder
				button.IconSprite = m_ActualSet.Icons[levelOrder[i]];
				button.transform.parent = gameObject.transform;
				Utils.SetVisible(button.gameObject, false);
			}
		} else {
			//Nastavenie ikoniek do buttons, ked customMode = false
			for(int i = 0; i < m_ActualSet.Icons.Length; i++) {
				ChoiceMenuBtn button = m_Buttons[i];
				button.IconSprite = m_ActualSet.Icons[i];
				button.transform.parent = gameObject.transform;
				Utils.SetVisible(button.gameObject, false);
			}
		}
	}
	
	//Pri update sa zisti ci je menu objekt zobrazene, ak ano a myska klikne mimo, tak sa vola schovanie
	protected void Update () {
		if (TutorialBlockChoiceMenu)
			return;

		var sortedRaycastManager = SortedRaycastManager.Instance;

		if (VillaBlockChoiceMenu) {
			UpdateForVilla();
			return;
		}
		
		//V tomto case chceme zatvorit menu keby sme klikli mimo objekty, takze keby sme klikli mimo, tak sa
		//menu zatvori, inak sa drzi
		if (Input.GetMouseButtonDown(0) && m_Target != null && !sortedRaycastManager.InteractWith(m_Target.gameObject)) {
			bool interact = true;
			foreach(ChoiceMenuBtn button in m_Buttons) {
				if(sortedRaycastManager.InteractWith(button.gameObject)) {
					interact = false;
					break;
				}
			}
			if(interact) {
				Hide();
				m_Target = null;
			}
		}
	}

	protected void UpdateForVilla() {
		var sortedRaycastManager = SortedRaycastManager.Instance;
		
		//V tomto case chceme zatvorit menu keby sme klikli mimo objekty, takze keby
		//sme klikli mimo, tak sa menu zatvori, inak sa drzi
		if (Input.GetMouseButtonUp(0) && m_Target != null && !sortedRaycastManager.InteractWith(m_Target.gameObject)) {
			bool interact = true;
			foreach(ChoiceMenuBtn button in m_Buttons) {
				if(sortedRaycastManager.InteractWith(button.gameObject)) {
					interact = false;
					break;
				}
			}
			if(interact) {
				Hide();
				m_Target = null;
			}
		}
	}
	public void OnChoiceSelected(int level) {
		if (TutorialBlockButtons)
			return;

		if(!m_Enabled) return;
		if(m_Target is Plant) { //Mame plant
			Plant target = (Plant)m_Target;	//Plantu ziskame
			if (LevelManager.Instance.LevelID == "a02" && target.gameObject.name == "PotAPlant1" && !target.CanChangeType) {
				if (Tutorial.Instance.Shown)
					return;

				if(!Tutorial.Instance.IsTutorialSkipped) {
					if(level == 1) {
						// Tutorial step on level a02: choosing level 1 turns the first button into
						// a non-interactive visual, then locks the whole menu until the tutorial
						// unlocks it.
						m_Buttons[0].collider2D.enabled = false;
						m_Buttons[0].Clickable = false;
						m_Buttons[0].show();
						Tutorial.Instance.PlantTutorialA02Hack();
						TutorialBlockButtons = false;
						TutorialBlockChoiceMenu = true;
						return;
					} else {
						TutorialBlockChoiceMenu = false;
						Tutorial.Instance.CustomArrowA02Hack();
					}
				}
			} 
			target.BuildByChoice(level); //Postavime na plante co bolo vybrate v menu
		}
		if(m_Target is StandSwitch) { //Mame switch
			StandSwitch target = (StandSwitch)m_Target;	//Switch ziskame
			target.BuildByChoice(level);
		}
		// m_Target is cleared before Hide, so OnHide and OnMouseClick see a menu with no target.
		m_Target = null;
		if(VillaBlockChoiceMenu) {
			m_WasChoiceClicked = true;
		} else {
			Hide();
		}
		if(OnMouseClick != null){
			OnMouseClick(this, level);
		}
		
	}
	public void Show(StandSwitch target, bool enabled = true) { 
		// Switch resource IDs are offset by one here to match the 1-based button levels.
		Show(target, enabled, target.AvailableLevels, target.SwitchCurResId + 1, target.getOriginalBalanceID(), true, target.AvailableResources);
	}
	public void Show(Plant target, bool enabled = true) {
		Show(target, enabled, target.AvailablePlantLevel, target.GrownLevel, target.OriginalBalanceID);
	}
	public void Show(Component target, bool enabled, int level, int actualLevel, string setName, bool customMode = false, int[] levelOrder = null) {
		// Clicking the same target again does nothing, so the buttons are not re-faded and the
		// open sound does not replay.
		if(target != null && target == m_Target)
			return;
		
		Component tmp = m_Target;
		m_Target = target;
		
		ShowButtons(enabled, level, actualLevel, setName, customMode, levelOrder);
		// The buttons fan out only when the target actually changed, whether from nothing or from
		// another object.
		if(tmp == null || tmp != m_Target) {
			Expand(level);
		}

		//Zvuk menu
		AudioManager.Instance.PlayFX("gui_dialog_open", transform);
	}
	//Zobrazenie buttonov pre dany level
	private void ShowButtons(bool enabled, int level, int actualLevel, string setName, bool customMode = false, int[] levelOrder = null) {
		//Ak sme klikli mimo stale sa snazime zobrazit buttons, ale tato premena je null takze nieco sa zle chova
		if (m_Target == null) {
			return;
		}
		// An inactive menu shows buttons that cannot be clicked. UpdateInternal only re-shows a
		// menu in this state, once the target becomes affordable and reachable after an action or
		// resource change.
		m_InactiveVersion = !enabled;
		SetActualSetData(setName, customMode, level, levelOrder); // nastavime Set dat (zo struktury)
		// level must not exceed 4, the size of m_Buttons. Buttons at index level and above are
		// left in whatever state they were in before.
		for(int i = 0; i < level; i++) { //prejdeme buttony pre cely level

			ChoiceMenuBtn button = m_Buttons[i];
			iTween.Stop(button.gameObject);

			button.ChoiceLevel = i + 1;

			//zobrazime button
			Utils.SetVisible(button.gameObject, i < level);

			if(i < level) {
				//Ak sme ho nemali aktivovat buttony zostanu neklikatelne
				if(!enabled) {
					button.Clickable = false;
				} else {
					// The button for the level already built (1-based actualLevel) is shown but
					// cannot be clicked.
					button.Clickable = i + 1 != actualLevel;	//Aktualny klik nemusi byt klikatelny, vzhladom na to ze uz plant je na danom leveli
				}
				
				button.show();
			}
		}
	}
	private void Expand(int level) { 	// Expanzia == roztiahne buttony okolo objektu
		//Ak je target null, nic nerozvijame
		if (m_Target == null) return;
		Vector2 center = m_Target.transform.position;
		//Cita hodnoty plantu t.j. okraje
		Vector2 targetSize = new Vector2(m_Target.renderer.bounds.extents.x, m_Target.renderer.bounds.extents.y);
		// The radius shrinks by a flat 20 when the target's half-width or half-height reaches it,
		// e.g. m_Radius 100 and extents 120 give 80, but only once, so a very large target can
		// still cover the buttons.
		float radius = m_Radius;
		//ak je target vacsi alebo rovny radiusu, radius sa zmensi
		if(radius <= targetSize.x || radius <= targetSize.y) {
			radius = m_Radius - 20;
		}
		// Fraction places button i at offset + i/level of a turn. With 2 buttons and offset 0.5
		// they sit at 0.5 and 1.0 (wrapped to 0), which is left and right. With 4 buttons and
		// offset 0.25 they sit at 0.25, 0.5, 0.75 and 0, starting at the top and moving
		// counter-clockwise.
		float offset = level == 2 ? 0.5f : 0.25f;	//Posun uhla podla poctu buttonov
		//Vlastne rozvrhnutie ikon po kruznici cez Mathf.Cos a Mathf.Sin
		for(int i = 0; i < level; i++) {
			ChoiceMenuBtn button = m_Buttons[i];
			button.ChoiceLevel = i + 1;
			float appliedOffset = Fraction(i, level, offset, 1f, true);
			Vector2 dir = new Vector2(Mathf.Cos(appliedOffset * 2 * Mathf.PI), Mathf.Sin(appliedOffset * 2 * Mathf.PI));
			// The button is first placed half a radius out, then MoveBy adds the same vector, so
			// it ends one full radius from the center.
			button.transform.position = new Vector3(center.x + dir.x * radius * 0.5f, 
			                                        center.y + dir.y * radius * 0.5f,
			                                        button.transform.position.z);
			//animacia pre zobrazenie menu/buttonov, chodi to do ChoiceMenuBtn
			if(i < level) {
				button.MoveBy(new Vector3(dir.x * radius * 0.5f, 
				                          dir.y * radius * 0.5f,
				                          0));
			}
		}
	}
	/// <summary>
	/// The result is kept in [0,1). When range is below 1, count drops by one so the first and last
	/// buttons land on the ends of the arc. With range 1 that would double the starting position.
	/// </summary>
	private float Fraction(int i, int count, float offset, float range, bool clockWise) {//Pomocna funkcia pre Expand, vrati podiel kruhu pre i-ty button
		if(range < 1f) count--;
		float result = clockWise ? ((float)i / count) * range + offset : 1 - (((float)i / count) * range - offset);
		// A negative result such as -0.25 has the ceiling of its magnitude added, giving 0.75.
		if(result < 0) result += Mathf.Ceil(-result);
		if(result >= 1) result -= Mathf.Floor(result);
		return result;
	}

	private void OnDestroy() {
		if (EventManager.Instance != null) {
			EventManager.Instance.Unbind(this);
		}
		for (int i = 0; i < m_Buttons.Length; i++) {
				// The instantiated button GameObjects go too, parented to the menu or not.
				DestroyImmediate(m_Buttons[i].gameObject);
		}
		m_Buttons = null; //Cim skorej dereferencujem objekt pre Garbage Collector
	}

	
	public void ShowWithPositionCheck(Component target, bool enabled, int level, int actualLevel, string setName) { 
		if(target != null && target == m_Target)
			return;	//Sme v tom istom menu

		Component tmp = m_Target;
		m_Target = target;	//Nastavi sa novy target
		ShowButtons(enabled, level, actualLevel, setName, false, null);
		if(tmp == null || tmp != m_Target) {
			ExpandWithPositionCheck(level);
		}
		
		//Zvuk menu
		AudioManager.Instance.PlayFX("gui_dialog_open", transform);
	}

	
	public void ExpandWithPositionCheck(int level) { 
		//rozvinie menu a kontroluje, ci buttony nevyjdu mimo obrazovky
		float edge = Camera.main.orthographicSize * Camera.main.aspect;
		
		//Ak nemame target, nic nezobrazujeme
		if (m_Target == null) {
			return;
		}
		//center objektu, do ktoreho sa kliklo
		Vector2 center = m_Target.transform.position;
		//rozmery v zmysle vysky a sirky, sme v xy systeme t.j. len dvojrozmerny
		Vector2 targetSize = new Vector2(m_Target.renderer.bounds.extents.x, 
		                                 m_Target.renderer.bounds.extents.y);
		float radius = m_Radius;
		if(radius <= targetSize.x || radius <= targetSize.y) {
			radius = m_Radius - 20;
		}

		
		//ak je level 2 tak sa to posunie o 1/2, inak o 1/4
		float offset = level == 2 ? 0.5f : 0.25f;
		int posChanger = 0;
		int ySide = 1;
		
		//prejdu sa buttony, a ak by button vysiel mimo obrazovky, prepocita sa s posunom a otocenim po y
		for(int i = 0; i < level; i++)
		{
			ChoiceMenuBtn button = m_Buttons[i];//dame sa button do premennej
			button.ChoiceLevel = i + 1; //nastavi sa k nemu level
			// Each edge hit raises posChanger, and the next try uses index i+2p out of level+2p
			// slots. That slides the button around the circle to a different angle. After level
			// retries the buttons are placed where they land, so a target by the edge cannot loop.
			float appliedOffset = Fraction(i + posChanger + posChanger, level + posChanger + posChanger, offset, 1f, true); //dopocita sa podiel kruhu
			Vector2 dir = new Vector2(Mathf.Cos(appliedOffset * 2 * Mathf.PI), Mathf.Sin(appliedOffset * 2 * Mathf.PI)); // zo sucasnej hodnoty cez trigonometriu si zistime smer
			button.transform.position = new Vector3(center.x + dir.x * radius * 0.5f,
			                                        center.y + dir.y * radius * 0.5f * ySide,
			                                        button.transform.position.z);
			// The check adds the offset a second time because MoveBy will carry the button one
			// more half-radius outward. That makes this the button's final x, measured against the
			// camera's half-width minus a 20 margin.
			if(posChanger < level && button.transform.position.x + dir.x * radius * 0.5f > edge - 20) 
			{
				//mimo pravy okraj
				posChanger++;
				// i-- retries the same button with the new angle. Every later button keeps ySide
				// -1, so the whole rest of the fan is mirrored vertically.
				i--;
				ySide = -1;
			}
			else if(posChanger < level && button.transform.position.x + dir.x * radius * 0.5f < -edge + 20) 
			{
				//mimo lavy okraj
				posChanger++;
				i--;
				ySide = -1;
			}
			else if(i < level + posChanger) {
				//Posunutie ikonky, menu
				button.MoveBy(new Vector3(dir.x * radius * 0.5f, 
				                          dir.y * radius * 0.5f * ySide,
				                          0));
			}
		}
	}
}
