/*
 * Tracks the five regular resource pools, each tied to an on-screen frame, and lists of human
 * creatures by type. It checks costs, spends and refunds amounts, and picks creatures for a job.
 * Cost arrays use negative entries for what is spent and positive entries for what is gained,
 * indexed by resource type. Initialize must run before InitializeResource, and InitializeResource
 * fills one slot per type for the current level. Every change to the resource pools ends by
 * raising the ResourceChanged game event. Save and Load write the counts by enum name, plus the
 * amounts that workers were carrying, which are added back as gains on load.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ResourceManager : Singleton<ResourceManager>
{
	/// <summary>
	/// Couples one pool's numbers with the frame that displays it.
	/// </summary>
	public class Resource
	{
		/// <summary>
		/// Running total of amounts added through AddResources; spending does not lower it.
		/// </summary>
		public int Gathered;
		public ResFrame m_ResFrame { get; private set; }
		private int count;
		/// <summary>
		/// Every assignment, including += in AddResources and SubtractResources, rewrites the
		/// frame's label, so the frame must be set before Count is first assigned.
		/// </summary>
		public int Count { 
			get { 
				return count; 
			} 
			set {
				count = value; 
				m_ResFrame.LabelCount = count.ToString();
			} 
		}
		/// <summary>
		/// Subtitle chosen by GetMissingResourceSubtitleType when this pool is short.
		/// </summary>
		private IngameSubtitles.SubtitleType m_ProblemType;
		public IngameSubtitles.SubtitleType ProblemType { 
			get { 
				return m_ProblemType; 
			} 
			set {
				m_ProblemType = value; 
			} 
		}
		
		public Resource(ResFrame resFrame){
			m_ResFrame = resFrame;
		}

		public void Blink(){
			// The coroutine runs on the frame's MonoBehaviour, so it stops if the frame is
			// destroyed or disabled.
			m_ResFrame.StartCoroutine(m_ResFrame.Blink());
		}

		public void StopBlink(){
			m_ResFrame.StopBlink();
		}
	}

	public static int[] Free = new int[5];

	private Resource[] Res;
	/// <summary>
	/// One list per human resource type, indexed by the enum value; each list is created only when
	/// the first creature of that type is added.
	/// </summary>
	private List<CreatureBase>[] m_HumanResourceBase;
	private sortCreaturesByDistanceToTarget m_HumanResourceComparer;
	/// <summary>
	/// LoadProfile replaces the SaveData object, so this reference stays the one that was current
	/// when Initialize ran.
	/// </summary>
	private SaveData m_ProfileData;

	private ResourceManager()
	{
	}

	public void Initialize()
	{
		// Five slots, indexed by (int)ResourceType; a slot stays null until InitializeResource
		// fills it, and most methods skip null slots.
		Res = new Resource[5];
		m_HumanResourceBase = new List<CreatureBase>[8];

		m_HumanResourceComparer = new sortCreaturesByDistanceToTarget();

		m_ProfileData = Singleton<SaveManager>.Instance.ProfileData;
	}

	public void InitializeResource(ResourceType type, ResFrame resFrame)
	{
		LevelManager.LevelData level = Singleton<LevelManager>.Instance.CurrentLevel;

		// Without a current level the slot stays null, and every pool check treats that resource
		// as absent.
		if (level == null)
			return;

		Resource res = new Resource(resFrame);

		switch (type)
		{
			case ResourceType.Tool:
				res.Count = level.ToolMana;
				res.ProblemType = IngameSubtitles.SubtitleType.NoTool;
				break;
			case ResourceType.Seed:
				res.Count = level.SeedMana;
				res.ProblemType = IngameSubtitles.SubtitleType.NoSeed;
				break;
			case ResourceType.Wood:
				res.Count = level.WoodMana;
				res.ProblemType = IngameSubtitles.SubtitleType.NoWood;
				break;
			case ResourceType.Rock:
				res.Count = level.RockMana;
				res.ProblemType = IngameSubtitles.SubtitleType.NoRock;
				break;
			case ResourceType.Cash:
				res.Count = level.CashMana;
				res.ProblemType = IngameSubtitles.SubtitleType.NoCash;
				break;
		}

		// A type outside these cases still gets a slot, with count 0 and the default problem type.
		Res[(int)type] = res;
	}

	public override string UniqueID
	{
		get { return "resourceManager"; }
	}

	public override void Save(StateContext ctx)
	{
		for (int i = 0; i < Res.Length; ++i)
		{
			if (Res[i] == null)
				continue;

			// Keys are the enum names, so Load can only find a count if the same enum name still
			// maps to the same index.
			ctx[Enum.GetName(typeof(ResourceType), (ResourceType)i)] = Res[i].Count;
		}

		// count up the resources carried by active workers
		int[] costs = new int[5];
		int[] specialCosts = new int[5];
		// These are amounts that workers have taken out of the pools but not yet delivered. They
		// are stored apart, so Load can return them to the pools.
		Worker[] workers = GameObject.FindObjectsOfType<Worker>();
		for (int i = 0; i < workers.Length; ++i) {
			int[] workerCosts = workers[i].CarriedObjectCosts;
			int[] workerSpecialCosts = workers[i].CarriedObjectSpecialCosts;
			if (workerCosts != null) {
				for (int actualIndex = 0; actualIndex < costs.Length; ++actualIndex) {
					// Each worker's array is assumed to have at least five entries, because the
					// loop reads them by costs.Length.
					costs[actualIndex] += workerCosts[actualIndex];
				}
			}
			if (workerSpecialCosts != null) {
				for (int actualIndex = 0; actualIndex < specialCosts.Length; ++actualIndex) {
					specialCosts[actualIndex] += workerSpecialCosts[actualIndex];
				}
			}
		}
		ctx["costs"] = costs;
		ctx["specialCosts"] = specialCosts;
	}

	public override void Load(StateContext ctx)
	{
		for (int i = 0; i < Res.Length; ++i)
		{
			if (Res[i] == null)
				continue;

			// Convert.ToInt32 accepts whatever boxed numeric type the context returns for the
			// stored int.
			Res[i].Count = Convert.ToInt32(ctx[Enum.GetName(typeof(ResourceType), (ResourceType)i)]);
		}

		// Carried amounts are added back through the regular gain path, so they also raise
		// Gathered and the trophy counter and play the gain sound.
		Singleton<ResourceManager>.Instance.AddResources((int[])ctx["costs"]);
		Singleton<ResourceManager>.Instance.AddSpecialResources((int[])ctx["specialCosts"]);
		OnResourceChanged();
	}

	public void OnResourceChanged()
	{
		Singleton<EventManager>.Instance.Trigger (GameEvent.ResourceChanged);
	}

	
	// Human Resources

	public void AddHumanResource(HumanResourceType type, CreatureBase creature)
	{
		// The enum value picks the list, so the type must fall within the eight lists.
		int i = (int)type;
		
		if (m_HumanResourceBase[i] == null)
			m_HumanResourceBase[i] = new List<CreatureBase>();
		
		m_HumanResourceBase[i].Add(creature);
		// The id is the creature's 1-based position at insertion, e.g. the third worker added gets
		// id 3.
		creature.CreatureId = m_HumanResourceBase[i].Count;
	}
	
	public bool CheckHumanResource(HumanResourceType type, int amount)
	{
		if (m_HumanResourceBase[(int)type] == null)
			return false;
		
		return m_HumanResourceBase[(int)type].Count >= amount;
	}

	// Regular Resources

	public bool CheckResources(int[] costs, bool blink = true)
	{
		bool success = true;
		// Each slot is checked, not just up to the first failure, so every short resource blinks
		// at once.
		for (int i = 0; i < Res.Length; ++i)
		{
			if (Res[i] == null)
				continue;

			// All blinking is cleared first, so only the resources that are short in this check
			// keep blinking.
			if (blink)
				Res[i].StopBlink();

			// Positive and zero entries are gains or no cost and never fail. For example, a cost
			// of -5 against a count of 3 fails because 5 > 3.
			if (costs[i] > 0)
				continue;

			if ((-costs[i]) > Res[i].Count)
			{
				if (blink)
					Res[i].Blink();
				success = false;
			}
		}
		return success;
	}

	public IngameSubtitles.SubtitleType GetMissingResourceSubtitleType(int[] costs)
	{
		// Returns the problem type of the first short resource in index order, or None when all
		// costs are covered.
		for (int i = 0; i < Res.Length; ++i)
		{
			if (Res[i] == null)
				continue;

			if (costs[i] > 0)
				continue;

			if ((-costs[i]) > Res[i].Count)
			{
				return Res[i].ProblemType;
			}
		}
		return IngameSubtitles.SubtitleType.None;
	}

	public int GetHumanResourceCount(HumanResourceType type)
	{
		if (m_HumanResourceBase[(int)type] == null)
			return 0;

		return m_HumanResourceBase[(int)type].Count;
	}

	public int GetHumanGatheredResource(ResourceType type) 
	{
		// Throws if that resource slot was never initialized.
		return Res[(int)type].Gathered;
	}


	public void ChangeResource(ResourceType type, int amount)
	{
		// Sets an absolute count rather than adding to it.
		Res[(int)type].Count = amount;
		OnResourceChanged();
	}
	
	public bool CheckResource(ResourceType type, int amount)
	{
		int i = (int)type;
		// A type with no slot counts as affordable, so the check passes.
		if (i >= Res.Length || Res[i] == null)
			return true;

		return Res[i].Count >= amount;
	}

	public bool CheckTntCount(int amount)
	{
		// With no Demostand, TNT never blocks an action.
		if (GameWorld.Instance.Demostand == null)
			return true;

		return GameWorld.Instance.Demostand.CheckStandTNTCount(amount, true);
	}

	public int GetResource(ResourceType type)
	{
		if (Res[(int)type] == null)
			return 0;

		return Res[(int)type].Count;
	}

	public int GetSpecialResource(SpecialResourceType type)
	{
		// Score, time and TNT come from the game world; any other special type is read from the
		// regular slot with the same index.
		switch (type)
		{
			case SpecialResourceType.Score:
				return GameWorld.Instance.Score;
			case SpecialResourceType.Time:
				return (int)GameWorld.Instance.TimeLeft;
			case SpecialResourceType.TNT:
				return GameWorld.Instance.Demostand == null ? 0 : GameWorld.Instance.Demostand.TNTCount;
		}

		if (Res[(int)type] == null)
			return 0;

		return Res[(int)type].Count;
	}

	public void AddResources(int[] amounts, GameObject source = null)
	{
		// The value from before this call is kept, so the thresholds below fire only on the call
		// that crosses them.
		int prevCount = m_ProfileData.TrophyResourceCount;
		SocialManager socialMgr = Singleton<SocialManager>.Instance;
		for (int i = 0; i < amounts.Length; ++i)
		{
			// Only positive entries are gains; null slots are skipped, so they neither count
			// toward trophies nor play a sound.
			if (amounts[i] <= 0 || Res[i] == null)
				continue;

			Res[i].Count += amounts[i];
			Res[i].Gathered += amounts[i];
			m_ProfileData.TrophyResourceCount += amounts[i];

			socialMgr.ReportAchievement("trophyRealResources", amounts[i]);
			if (i == (int)ResourceType.Cash)
			{
				// A sound that is already playing is not started again, so a gain of several
				// resources plays each sound at most once.
				if (!Singleton<AudioManager>.Instance.IsPlayingFX("g_resource_cash_gain"))
					Singleton<AudioManager>.Instance.PlayFX("g_resource_cash_gain", source == null ? Vector3.zero : source.transform.position);
			}
			else
			{
				if (!Singleton<AudioManager>.Instance.IsPlayingFX("g_resource_gain"))
					Singleton<AudioManager>.Instance.PlayFX("g_resource_gain", source == null ? Vector3.zero : source.transform.position);
			}

		}

		if (source != null)
			IngameMenu.Instance.SpawnResourceIndicators(source, amounts, null, false, true);

		// A single large gain can cross several thresholds and unlock several tiers at once; for
		// example, going from 95 to 1,200 unlocks tiers 1 and 2.
		if (prevCount < 100 && m_ProfileData.TrophyResourceCount >= 100)
		{
			m_ProfileData.UnlockTrophy("trophyRealResources", 1);
			Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealResources", 1);
		}
		if (prevCount < 1000 && m_ProfileData.TrophyResourceCount >= 1000)
		{
			m_ProfileData.UnlockTrophy("trophyRealResources", 2);
			Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealResources", 2);
		}
		if (prevCount < 10000 && m_ProfileData.TrophyResourceCount >= 10000)
		{
			m_ProfileData.UnlockTrophy("trophyRealResources", 3);
			Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealResources", 3);
		}
		
		int tools = GetResource(ResourceType.Tool);
		int rock = GetResource(ResourceType.Rock);
		int wood = GetResource(ResourceType.Wood);
		int seeds = GetResource(ResourceType.Seed);
		// Any one of the four non-cash pools reaching 250 is enough.
		if (tools >= 250 || rock >= 250 || seeds >= 250 || wood >= 250)
		{
			m_ProfileData.UnlockTrophy("trophyRealChal250Res", 3);
			socialMgr.UnlockAchievement("trophyRealChal250Res", 3);
		}
		
		// Once the four non-cash pools together reach 15, the flag stays set, and
		// SubtractResources needs it before it can award the zero-resources trophy.
		if (GetResource(ResourceType.Rock) + GetResource(ResourceType.Seed) + GetResource(ResourceType.Tool) + GetResource(ResourceType.Wood) >= 15)
		{
			if (!GameWorld.Instance.TrophyAllowZeroTrophy)
				GameWorld.Instance.TrophyAllowZeroTrophy = true;
		}

		OnResourceChanged();
	}

	public void AddSpecialResources(int[] amounts, GameObject source = null)
	{
		int cashAmount = amounts[(int)SpecialResourceType.Cash];
		if (cashAmount > 0)
		{
			// Cash goes through AddResources in the fifth slot, so it gets the same sounds,
			// counters, trophies and indicators as a regular gain.
			int[] resAmounts = new int[] { 0, 0, 0, 0, cashAmount };
			AddResources(resAmounts, source);
		}

		int timeAmount = amounts[(int)SpecialResourceType.Time];
		if (timeAmount > 0)
		{
			GameWorld.Instance.ModifyTime(timeAmount);

			if (!Singleton<AudioManager>.Instance.IsPlayingFX("g_resource_time_gain"))
				Singleton<AudioManager>.Instance.PlayFX("g_resource_time_gain", source == null ? Vector3.zero : source.transform.position);
		}

		int scoreAmount = amounts[(int)SpecialResourceType.Score];
		if (scoreAmount > 0)
		{
			GameWorld.Instance.addToScore(scoreAmount);
		}

		int tntAmount = amounts[(int)SpecialResourceType.TNT];
		if (tntAmount > 0)
		{
			// This line dereferences Demostand without the null check used elsewhere.
			GameWorld.Instance.Demostand.CollectTNT(tntAmount, false);
		}

		// One set of indicators for time, score and TNT; cash showed its own through AddResources.
		if (source != null && (timeAmount > 0 || scoreAmount > 0 || tntAmount > 0))
			IngameMenu.Instance.SpawnResourceIndicators(source, null, amounts, false, true);

		OnResourceChanged();
	}

	public void SubtractAllResources(int[] amounts, int[] amountsSpecial, bool reverse, GameObject source = null)
	{
		// Both calls always run, since each is evaluated before the check below.
		bool changedResource = SubtractResources(amounts, reverse, source);
		bool changedSpecialResource = SubtractSpecialResources(amountsSpecial, reverse, source);

		// If no amount was negative, no indicator appears and no event fires.
		if (changedResource || changedSpecialResource)
		{
			if (source != null)
				IngameMenu.Instance.SpawnResourceIndicators(source, amounts, amountsSpecial, reverse, false);

			OnResourceChanged();
		}
	}

	private bool SubtractResources(int[] amounts, bool reverse, GameObject source = null)
	{
		bool changedResource = false;
		for (int i = 0; i < amounts.Length; ++i)
		{
			// Only negative entries are spends. With reverse set, the amount is refunded; for
			// example, -4 becomes +4.
			if (amounts[i] >= 0 || Res[i] == null)
				continue;

			changedResource = true;

			Res[i].Count += reverse ? -amounts[i] : amounts[i];

			if (reverse)
			{
				// No cash sound plays on either spend or refund.
				if (i != (int)ResourceType.Cash && !Singleton<AudioManager>.Instance.IsPlayingFX("g_resource_gain"))
					Singleton<AudioManager>.Instance.PlayFX("g_resource_gain", source == null ? Vector3.zero : source.transform.position);
			}
			else
			{
				if (i != (int)ResourceType.Cash && !Singleton<AudioManager>.Instance.IsPlayingFX("g_resource_spend"))
					Singleton<AudioManager>.Instance.PlayFX("g_resource_spend", source == null ? Vector3.zero : source.transform.position);
			}
		}
		// This runs after every spend or refund, but only awards the trophy once the 15-resource
		// flag has been set in AddResources.
		if (GetResource(ResourceType.Tool) == 0 && GetResource(ResourceType.Wood) == 0 &&
		    GetResource(ResourceType.Seed) == 0 && GetResource(ResourceType.Rock) == 0 && GameWorld.Instance.TrophyAllowZeroTrophy)
		{
			// unlock trophyZeroRes
			Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyRealChalZeroRes", 3);
			Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealChalZeroRes", 3);
		}

		return changedResource;
	}

	private bool SubtractSpecialResources(int[] amounts, bool reverse, GameObject source = null)
	{
		bool changedResource = false;

		int timeAmount = amounts[(int)SpecialResourceType.Time];
		if (timeAmount < 0)
		{
			// Spending passes the negative amount so time goes down; reverse negates it, so the
			// time is given back.
			GameWorld.Instance.ModifyTime(reverse ? -timeAmount : timeAmount);
			changedResource = true;

			if (reverse)
			{
				if (!Singleton<AudioManager>.Instance.IsPlayingFX("g_resource_time_gain"))
					Singleton<AudioManager>.Instance.PlayFX("g_resource_time_gain", source == null ? Vector3.zero : source.transform.position);
			}
			else 
			{
				if (!Singleton<AudioManager>.Instance.IsPlayingFX("g_resource_time_lose"))
					Singleton<AudioManager>.Instance.PlayFX("g_resource_time_lose", source == null ? Vector3.zero : source.transform.position);
			}

		}

		int tntAmount = amounts[(int)SpecialResourceType.TNT];
		if (tntAmount < 0)
		{
			// The negative amount and the reverse flag are passed through as they are, so the
			// Demostand decides which way the count moves.
			GameWorld.Instance.Demostand.CollectTNT(tntAmount, reverse);
			changedResource = true;
		}

		return changedResource;
	}

	public ResourceType ConvertToResource(string resourceName) {
		// Matching ignores case; any unknown name falls through to Tool.
		resourceName = resourceName.ToLower();
		switch (resourceName) {
			case "seed":
				return ResourceType.Seed;
			case "wood":
				return ResourceType.Wood;
			case "rock":
				return ResourceType.Rock;
			case "cash":
				return ResourceType.Cash;
			
			default:
				return ResourceType.Tool;
		}
	}

	public HumanResourceType ConvertToHumanResource(string humanResourceName) {
		// Unknown names map to None instead of failing.
		humanResourceName = humanResourceName.ToLower();
		switch (humanResourceName) {
			case "worker":
				return HumanResourceType.Worker;
			case "waterguy":
				return HumanResourceType.Waterguy;
			case "ghosthunter":
				return HumanResourceType.Ghosthunter;
			case "securityguard":
				return HumanResourceType.Securityguard;
			case "animalhunter":
				return HumanResourceType.Animalhunter;
			case "demoguy":
				return HumanResourceType.Demoguy;
			case "burglar":
				return HumanResourceType.Burglar;
			
			default:
				return HumanResourceType.None;
		}
	}
	
	public void findBestCreatures(HumanResourceType creatureType, int creatureCount, ObjectBase target, out List<CreatureBase> out_creatureList) {
		out_creatureList = new List<CreatureBase>();
		
		int creatureTypeAsInt = (int) creatureType;
		
		// Candidates must be free, not dazed, and reachable during coin frenzy. Each one either
		// shares the target's field or has a path to it.
		foreach (CreatureBase currCreature in m_HumanResourceBase[creatureTypeAsInt]) {
			if (currCreature.Busy || currCreature.Dazed) continue;
			if(GameWorld.Instance.CoinFrenzy && !(currCreature.ParentField.IsReachable)) continue;
			
			if (creatureType == HumanResourceType.Waterguy) {
				Waterguy waterguy = currCreature as Waterguy;
				
				// A waterguy is skipped if the target still needs water and it carries less than 1
				// unit.
				if (target.getRemainingWaterCost() > 0 && waterguy.GetWater() < 1) continue;
				if (waterguy.IsStuckHome()) continue;
			}
			
			// Clearing the path first means CachedDistanceToTarget and the cached path come from
			// this search, not from an earlier job.
			currCreature.clearCachedPath();
			
			if (currCreature.ParentField == target.ParentField) {
				// shortcut: if the target field and the creature's field are the same
				out_creatureList.Add(currCreature);
				// A distance of 0 makes same-field creatures sort first.
				currCreature.CachedDistanceToTarget = 0.0f;
			}
			else if (currCreature.findPath(target, true, true)) {
				out_creatureList.Add(currCreature);
			}
		}
		
		// Sorting uses the stored comparer; then the list is cut to the requested count. For
		// example, 5 candidates with a count of 2 leave the first 2.
		out_creatureList.Sort(m_HumanResourceComparer);
		
		if (out_creatureList.Count > creatureCount) {
			out_creatureList.RemoveRange(creatureCount, out_creatureList.Count - creatureCount);
		}
		
		bool firstCreature = false;
		CreatureBase currCreature2 = null;
		// Reservations are made in sorted order. Each creature after the first searches again
		// after earlier creatures reserved their paths, so it may lose its way and be dropped. The
		// result can hold fewer than creatureCount creatures.
		for (int creatureIndex = 0; creatureIndex < out_creatureList.Count; ++creatureIndex) {
			currCreature2 = out_creatureList[creatureIndex];
			
			if (firstCreature) {
				// skip the first creature, because it's the shortest
				// reserve the path of remaining creatures anyway (NOTE: this is intended to block the following creatures)
				currCreature2.clearCachedPath();
				if (!currCreature2.findPath(target, false, true)) {
					// this creature has no way for the specified target anymore
					// --> remove
					
					out_creatureList.Remove(currCreature2);
					// Remove shifted the next creature into this index, so stepping back keeps it
					// from being skipped.
					--creatureIndex; // correct the increment
					continue;
				}
			}
			else {
				firstCreature = true;
			}
			
			// reserve objects/fields on the path for all creature of this list
			currCreature2.performMultijobReserveOnCachedPath();
		}
	}
}
