/*
 * Models a player's pet on the client. It adds divinity, honor and hallow power bonuses on top of
 * the Monster base stats, and derives a force score from the combined totals and the skill levels.
 * The public Refresh, Install, Upgrade and Titan methods change state, recompute the affected
 * bonus fields and raise private events. registerEventHandlers ties those private events, and
 * several of the owner's events, to the code that recomputes cached flags such as CanInstallItem
 * and CanUpgradeSkill and that refreshes force. Force changes are reported only after
 * SetLoadCompleted has stored a baseline, and Dispose detaches the handlers attached to Owner.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
	public class Pet : Monster, IUniqueID
	{
		/// <summary>
		/// Raised by refreshEquipmentUpgradeType on every recomputation, even when the upgrade type
		/// did not change.
		/// </summary>
		public event System.Action<Pet> OnEquipmentUpgradeTypeChanged;
		public event System.Action OnHallowPowerChanged;
		/// <summary>
		/// Carries the new force minus the previously recorded force, and is raised only from
		/// RefreshForce with needNotify set.
		/// </summary>
		public event System.Action<int> OnForceChanged;

		/// <summary>
		/// These private events are raised by this class's own mutators and are consumed only by
		/// the handlers attached in registerEventHandlers.
		/// </summary>
		private event System.Action onEquipmentIDChanged;
		private event System.Action onEquipmentLevelChanged;
		private event System.Action onEquipmentInited;
		private event System.Action onDivinityChanged;
		private event System.Action onSkillLevelChanged;
		private event System.Action onStarLevelChanged;
		private event System.Action onHallowPowerItemInstalled;
		private event System.Action onHallowPowerLvUpgraded;
		private event System.Action onHallowPowerRefreshed;
		private event System.Action onPetIncreased;
		private event System.Action onPetInfoLoadCompleted;

		private string m_uid;
		public string UID {
			get{ return m_uid; }
			private set{ m_uid = value; }
		}
		/// <summary>
		/// Keyed by install position; GetUpgradeItems' list index i corresponds to position i, as
		/// CanUpgradeHallowPowerLv and canInstallItem compare them.
		/// </summary>
		private Dictionary<int, HallowPowerInfo> m_hallowPowerItemDic;
		public Dictionary<int, HallowPowerInfo> HallowPowerItems {
			get{ return m_hallowPowerItemDic; }
			private set{ m_hallowPowerItemDic = value; }
		}

		/// <summary>
		/// Each total is the base value plus the cached divinity, honor and hallow power parts.
		/// Honor parts are computed on each read from Owner.HonorLv, so they need Owner to be set.
		/// </summary>
		public override int TotalHp{ get { return base.TotalHp + DivinityHp + HonorHp + HallowPowerHp; } }
		public override int TotalAtk{ get { return base.TotalAtk + DivinityAtk + HonorAtk + HallowPowerAttack + HallowPowerMagicAttack; } }
		public override int TotalDef{ get { return base.TotalDef + DivinityDef + HonorDef + HallowPowerDefence; } }
		public override int TotalSpeed{ get { return base.TotalSpeed + DivinitySpeed + HonorSpeed; } }
		public override int TotalMagicDef{ get { return base.TotalMagicDef + DivinityMagicDef + HonorMagicDef + HallowPowerMagicDefence; } }
		/// <summary>
		/// These four sums add the ability value set in refreshAbilityAttributes, the hallow power
		/// field and the divinity field.
		/// </summary>
		public int TotalCriticalHit{ get { return CriticalHit + HallowPowerCriticalHit + DivinityCriticalHit; } }
		public int TotalHitBack{ get { return HitBack + HallowPowerHitBack + DivinityHitBack;} }
		public int TotalDodge{ get{ return Dodge + HallowPowerDodge + DivinityDodge;} }
		public int TotalBlock{ get{ return Block + HallowPowerBlock + DivinityBlock;} }

		private bool m_canInstallItem;
		public bool CanInstallItem{
			get{ return m_canInstallItem; }
			private set{ m_canInstallItem = value; }
		}
		private bool m_canUpgradeSkill;
		public bool CanUpgradeSkill {
			get{ return m_canUpgradeSkill; }
			private set{ m_canUpgradeSkill = value; }
		}
		private bool m_canUpgradeStarLevelForCurrent;
		public bool CanUpgradeStarLevelForCurrent {
			get{ return m_canUpgradeStarLevelForCurrent; }
			private set{ m_canUpgradeStarLevelForCurrent = value; }
		}
		private bool m_canUpgradeHallowPowerForCurrent;
		public bool CanUpgradeHallowPowerForCurrent {
			get{ return m_canUpgradeHallowPowerForCurrent; }
			private set{ m_canUpgradeHallowPowerForCurrent = value; }
		}

		/// <summary>
		/// Stays false until SetLoadCompleted; until then RefreshForce ignores every call, so no
		/// force deltas are produced while the pet is loading.
		/// </summary>
		public bool LoadCompleted;
		#region Force
		public int DivinityForce{ get { return Formulas.CalcDivinityForce (divinity); } }
		public override int HallowPowerForce{
			get { 
				// A null item list counts as zero items, so the formula still gets a value when
				// the template has no list for this level.
				List<int> items = HallowPowerCore.Instance.GetUpgradeItems (this.HallowPowerTemplate, HallowPowerLv);
				int itemsCount = items != null ? items.Count : 0;
				return Formulas.CalcHallowPowerForce (HallowPowerLv, HallowPowerItems.Count, itemsCount );
			}
		}
		public override int Force{
			get {
				// Base force uses every Total* stat plus Level. Each skill in SkillsInfo then adds
				// a term from its level and the quality level its skill requires.
				int baseFrce = Formulas.CalcForce(TotalAtk, TotalDef, TotalMagicDef, TotalHp, TotalCriticalHit, TotalHitBack, TotalDodge ,TotalBlock ,Level);
				// 技能评分
				int skillForce = 0;
				if (SkillsInfo != null) {
					// With no skills, or SkillsInfo still null, skillForce stays 0 and Force
					// equals the base force.
					foreach (int skillID in SkillsInfo.Keys) {
						int level = SkillsInfo [skillID];
						int requiredQualityLevel = SkillCore.Instance.GetRequiredQualityLevel(skillID);
						skillForce += Formulas.CalcSkillForce(requiredQualityLevel, level);
					}
				}

				return baseFrce + skillForce;
			}
		}
		#endregion
		#region Equipment
		private EquipmentUpgradeType eqUpgradeType;
		public EquipmentUpgradeType EquipmentUpgradeType{
			get{ return eqUpgradeType; }
			private set{ eqUpgradeType = value; }
		}
		#endregion
		#region Character And Divinity
		private Character m_owner;
		public Character Owner {
			get{ return m_owner; }
			private set{ m_owner = value; }
		}

		private int m_divinityRank;
		public int DivinityRank { get{ return m_divinityRank; } private set{ m_divinityRank = value; } }
		private int m_divinityHp;
		public int DivinityHp { get{ return m_divinityHp; } private set{ m_divinityHp = value; } }
		private int m_divinityAtk;
		public int DivinityAtk { get{ return m_divinityAtk; } private set{ m_divinityAtk = value; } }
		private int m_divinityDef;
		public int DivinityDef { get{ return m_divinityDef; } private set{ m_divinityDef = value; } }
		private int m_divinitySpeed;
		public int DivinitySpeed { get{ return m_divinitySpeed; } private set{ m_divinitySpeed = value; } }
		private int m_divinityMagicDef;
		public int DivinityMagicDef { get{ return m_divinityMagicDef; } private set{ m_divinityMagicDef = value; } }
		private int m_divinityCriticalHit;
		public int DivinityCriticalHit { get{ return m_divinityCriticalHit; } private set{ m_divinityCriticalHit = value; } }
		private int m_divinityDodge;
		public int DivinityDodge { get{ return m_divinityDodge; } private set{ m_divinityDodge = value; } }
		private int m_divinityBlock;
		public int DivinityBlock { get{ return m_divinityBlock; } private set{ m_divinityBlock = value; } }
		private int m_divinityHitBack;
		public int DivinityHitBack { get{ return m_divinityHitBack; } private set{ m_divinityHitBack = value; } }

		public override int StarLevel {
			get {
				return starLevel;
			}
			protected set {
				// Values outside 1..MaxPetStarLevel are silently dropped, keeping the old star
				// level and StarLevelFactor.
				if (value <= 0 || value > PetCore.Instance.MaxPetStarLevel)
					return;
				
				starLevel = value;
				refreshStarLevelFactor ();
			}
		}

		public int Divinity {
			get { return divinity; }
			private set { 
				// DivinityRank is always recomputed from the new divinity, so the two cannot drift
				// apart through this setter.
				divinity = value;
				DivinityRank = Formulas.CalcDivinityRank(divinity);
			}
		}
		#endregion
		#region Honor
		/// <summary>
		/// HonorMagicDef below uses the same defense formula as HonorDef, so the two values are
		/// always equal.
		/// </summary>
		public int HonorHp{ get { return Formulas.CalcHonorLvUpgradeHp (Owner.HonorLv); } }
		public int HonorAtk{ get { return Formulas.CalcHonorLvUpgradeAttack (Owner.HonorLv); } }
		public int HonorDef{ get { return Formulas.CalcHonorLvUpgradeDefense (Owner.HonorLv); } }
		public int HonorMagicDef{ get { return Formulas.CalcHonorLvUpgradeDefense (Owner.HonorLv); } }
		private int m_honorSpeed;
		public int HonorSpeed {
			get { return m_honorSpeed; }
			private set { m_honorSpeed = value; }
		}
		#endregion
		#region Titan
		private int m_divinityRage;
		public int DivinityRage{
			get{ return m_divinityRage; }
			private set{ m_divinityRage = value; }
		}
		private int m_missionRage;
		public int MissionRage{
			get{ return m_missionRage; }
			private set{ m_missionRage = value; }
		}
		private TitanConsumeInfo m_titanConsume;
		public TitanConsumeInfo TitanConsume{
			get{ return m_titanConsume; }
			private set{ m_titanConsume = value; }
		}
		#endregion
		#region HallowPower
		private int m_hallowPowerAttack;
		public int HallowPowerAttack{
			get { return m_hallowPowerAttack; }
			private set { m_hallowPowerAttack = value; }
		}
		private int m_hallowPowerDefence;
		public int HallowPowerDefence{
			get { return m_hallowPowerDefence; }
			private set { m_hallowPowerDefence = value; }
		}
		private int m_hallowPowerHp;
		public int HallowPowerHp{
			get { return m_hallowPowerHp; }
			private set { m_hallowPowerHp = value; }
		}
		private int m_hallowPowerMagicDefence;
		public int HallowPowerMagicDefence{
			get { return m_hallowPowerMagicDefence; }
			private set { m_hallowPowerMagicDefence = value; }
		}
		private int m_hallowPowerMagicAttack;
		public int HallowPowerMagicAttack{
			get { return m_hallowPowerMagicAttack; }
			private set { m_hallowPowerMagicAttack = value; }
		}
		private int m_hallowPowerHitBack;
		public int HallowPowerHitBack{
			get{return m_hallowPowerHitBack;}
			private set{m_hallowPowerHitBack = value;}
		}
		private int m_hallowPowerCriticalHit;
		public int HallowPowerCriticalHit{
			get{return m_hallowPowerCriticalHit;}
			private set{m_hallowPowerCriticalHit = value;}
		}
		private int m_hallowPowerDodge;
		public int HallowPowerDodge{
			get{return m_hallowPowerDodge;}
			private set{m_hallowPowerDodge = value;}
		}
		private int m_hallowPowerBlock;
		public int HallowPowerBlock{
			get{return m_hallowPowerBlock;}
			private set{m_hallowPowerBlock = value;}
		}
		#endregion

		/// <summary>
		/// The force recorded at the last change; it is the baseline that RefreshForce subtracts
		/// from the current Force.
		/// </summary>
		private int oldForce;
		private int divinity;
		/// <summary>
		/// Growth template starting attributes, loaded once in the constructor and read by
		/// GetAttributesForLevel.
		/// </summary>
		private AttributesInfo initAttrs;


		/// <summary>
		/// The order matters. Divinity is set before its attributes are refreshed. HallowPowerItems
		/// is created before refreshHallowPowerAllAttribute enumerates it. Owner is assigned before
		/// registerEventHandlers subscribes to Owner's events.
		/// </summary>
		public Pet(string uid, int monsterID, int lv, int divinity, int starLevel, Character owner)
			: base(monsterID, lv, starLevel, false)
		{
			this.UID = uid;
			this.ID = monsterID;

			// Goes through the setter so DivinityRank is computed before refreshDivinityAttributes
			// reads Divinity.
			this.Divinity = divinity;
			refreshDivinityAttributes ();
			refreshAbilityAttributes ();

			initAttrs = MonsterCore.Instance.GetInitAttrs (GrowthFactorTemplate);
			this.Level = lv;
			// Assigning through the setter also recomputes StarLevelFactor from the pet star
			// table.
			this.StarLevel = starLevel;
			refreshBaseAttributes ();
			this.HallowPowerLv = 1;
			// A new pet starts at hallow power level 1 with no installed items, so every item
			// addition is 0 and only the level bonus applies.
			this.HallowPowerItems = new Dictionary<int, HallowPowerInfo> ();
			refreshHallowPowerAllAttribute ();
			// Ensures TitanConsume is a fresh instance, not null, before GetInitRage, GetInitHp or
			// IsInTitanFormation read it.
			this.initTitan ();

			this.Owner = owner;

			#region UIDUTIL
			UIDUTIL.Instance.AddUIDObject(this);
			#endregion

			// Must run before onPetIncreased is raised just below; otherwise that event would have
			// no subscribers and CanInstallItem and CanUpgradeStarLevelForCurrent would stay
			// false.
			registerEventHandlers();

			// At this point the subscribers compute the install and star upgrade flags for the
			// first time.
			if (onPetIncreased != null)
				onPetIncreased ();
		}

		public bool IsInTitanFormation{
			get{ 
				// All three conditions are needed: a slot in the owner's titan formation, a
				// progress record, and that record still being alive.
				return Owner.GetFormationIndex (FormationType.Titan, this.UID) != -1 && this.TitanConsume != null && this.TitanConsume.Alive;
			}
		}

		/// <summary>
		/// Left empty, so the equipment slots are filled only through RefreshEquipment.
		/// </summary>
		protected override void initEquipments(){}

		/// <summary>
		/// Reverses the constructor's UIDUTIL registration and Owner subscriptions. Handlers on
		/// this pet's own private events are not removed.
		/// </summary>
		public override void Dispose ()
		{
			base.Dispose ();

			#region UIDUTIL
			UIDUTIL.Instance.RemoveUIDObject(this);
			#endregion

			unregisterOwnerEventHandlers ();
		}

		/// <summary>
		/// Raising onPetInfoLoadCompleted stores the current Force as oldForce, which is the
		/// baseline for later deltas.
		/// </summary>
		public void SetLoadCompleted(){
			this.LoadCompleted = true;
			if (onPetInfoLoadCompleted != null)
				onPetInfoLoadCompleted ();
		}

		public void RefreshForceWithoutNotify()
		{
			RefreshForce (false);
		}

		public void RefreshForceWithNotify()
		{
			RefreshForce (true);
		}

		/// <summary>
		/// oldForce is updated even when needNotify is false, so a silent refresh absorbs its
		/// change. Example: oldForce 1200 and Force 1250 give a delta of 50 and OnForceChanged(50)
		/// if notifying; either way oldForce becomes 1250.
		/// </summary>
		public void RefreshForce(bool needNotify)
		{
			if (LoadCompleted) {
				int oldForceValue = oldForce;
				int newForceValue = Force;
				int deltaValue = newForceValue - oldForceValue;
				if (deltaValue != 0) {
					oldForce = newForceValue;

					if (needNotify && OnForceChanged != null)
						OnForceChanged (deltaValue);
				}
			}
		}

		public void RefreshStarLevel(int starLevel)
		{
			// If the setter rejects an out-of-range value, base attributes are still refreshed and
			// the event still fires, using the unchanged star level.
			StarLevel = starLevel;
			refreshBaseAttributes ();
			refreshEquipmentsUnlockStatus ();

			if (onStarLevelChanged != null)
				onStarLevelChanged ();
		}

		/// <summary>
		/// Raising onDivinityChanged triggers a notified force refresh through
		/// registerEventHandlers.
		/// </summary>
		public void RefreshDivinity(int divinity)
		{
			Divinity = divinity;
			refreshDivinityAttributes ();
			if (onDivinityChanged != null)
				onDivinityChanged ();
		}

		/// <summary>
		/// Raises no event, so force is not refreshed here. Force is refreshed only when one of the
		/// subscribed owner or pet events fires.
		/// </summary>
		public void RefreshLevel(int lv)
		{
			Level = lv;
			refreshBaseAttributes ();
			refreshAbilityAttributes ();
			refreshCanUpgradeSkill ();
		}

		/// <summary>
		/// SkillsInfo is created on first use. A level of 0 removes the skill; any other level adds
		/// or overwrites it.
		/// </summary>
		public void RefreshSkill(int skillID,int level){
			if (SkillsInfo == null) {
				SkillsInfo = new Dictionary<int, int> ();
			}
			if (level == 0) {
				if (SkillsInfo.ContainsKey (skillID)) {
					SkillsInfo.Remove (skillID);
				}
			} else {
				if (!SkillsInfo.ContainsKey (skillID)) {
					SkillsInfo.Add (skillID, level);
				} else {
					SkillsInfo [skillID] = level;
				}
			}
			refreshCanUpgradeSkill ();
			if (onSkillLevelChanged != null)
				onSkillLevelChanged ();
		}

		public void Refresh(int divinity,int starLevel){
			this.RefreshDivinity (divinity);
			this.RefreshStarLevel (starLevel);
		}

		/// <summary>
		/// Rebuilds the installed items from scratch and replaces the whole dictionary. Item ids
		/// are looked up with the incoming level, not the current HallowPowerLv. A position listed
		/// twice makes Dictionary.Add throw an ArgumentException.
		/// </summary>
		public void RefreshHallowPower(int halloPowerLv,int[] installedPositions)
		{
			Dictionary<int, HallowPowerInfo> dic = new Dictionary<int, HallowPowerInfo> ();
			if (installedPositions.Length >= 0) {
				for (int i = 0; i < installedPositions.Length; i++) {
					int itemId = HallowPowerCore.Instance.GetHallowPowerItemId (HallowPowerTemplate, halloPowerLv, installedPositions [i]);
					HallowPowerInfo itemInfo = HallowPowerCore.Instance.GetItemAdditionInfo (itemId);
					dic.Add (installedPositions [i], itemInfo);
				}
			}
			// The level and items are assigned before the attributes are recomputed, because every
			// refreshHallowPower* method reads both.
			HallowPowerLv = halloPowerLv;
			HallowPowerItems = dic;
			refreshHallowPowerAllAttribute();
			if (onHallowPowerRefreshed != null)
				onHallowPowerRefreshed ();
		}

		/// <summary>
		/// Owner's item count is reduced before the insert, and a position that is already filled
		/// makes Add throw. Only the attribute type of the new item is recomputed, because the
		/// other sums do not change.
		/// </summary>
		public void InstallHallowPowerItem(int pos)
		{
 			int itemId = HallowPowerCore.Instance.GetHallowPowerItemId(HallowPowerTemplate,HallowPowerLv,pos);
			HallowPowerInfo itemInfo = HallowPowerCore.Instance.GetItemAdditionInfo (itemId);
			Owner.SubItem (itemId, 1);
			this.HallowPowerItems.Add (pos, itemInfo);
			refreshHallowPowerAttribute((AttributeType)itemInfo.Type);
 		
			if (onHallowPowerItemInstalled != null)
				onHallowPowerItemInstalled ();
 		}

		/// <summary>
		/// Clearing the items drops every item addition to 0, so after recomputation only the new
		/// level's base bonuses remain. No limit is checked here; CanUpgradeHallowPowerLv does that
		/// check.
		/// </summary>
		public void UpgradeHallowPowerLv()
		{
			this.HallowPowerLv++;
			this.HallowPowerItems.Clear ();
			refreshHallowPowerAllAttribute ();
			if (onHallowPowerLvUpgraded != null)
				onHallowPowerLvUpgraded ();
		}

		public float GetAttributeValue(AttributeType type)
		{
			return getAttributeValue (type);
		}

		/// <summary>
		/// Mission combat uses the larger rage: for example, DivinityRage 20 and MissionRage 35
		/// give 35. In titan combat only the first fight may use divinity rage; later fights use
		/// the consumed rage alone.
		/// </summary>
		public int GetInitRage(CombatSource combatSource)
		{
			switch (combatSource) {
			case CombatSource.Mission:{
					return System.Math.Max (this.DivinityRage, this.MissionRage);
				}
			case CombatSource.Titan:{
					return Owner.IsFirstTitanCombat ? System.Math.Max(this.DivinityRage,this.TitanConsume.Rage) : this.TitanConsume.Rage;
				}
			default:
				return this.DivinityRage;
			}
		}

		/// <summary>
		/// In titan combat, HP carried over from earlier fights is subtracted: for example, TotalHp
		/// 5000 with LostHp 1200 gives 3800.
		/// </summary>
		public int GetInitHp(CombatSource combatSource)
		{
			switch (combatSource) {
			case CombatSource.Titan:{
					return this.TotalHp - this.TitanConsume.LostHp;
				}
			default:
				return this.TotalHp;
			}
		}

		public void RefreshEquipment(EquipmentType type, string UID, int id , int level)
		{
			// An empty slot gets a new Equipment. An existing one is updated in place, and only
			// the fields that differ are changed, each raising its own event.
			Equipment equipment = GetEquipment(type);
			if (equipment == null) {
				equipment = new Equipment (UID, id, level);
				// An EquipmentType value outside these six cases leaves the new equipment
				// unassigned. The unlock refresh and the onEquipmentInited event still run
				// afterwards.
				switch (type) {
				case EquipmentType.Weapon:{
						this.Weapon = equipment;
						break;
					}
				case EquipmentType.Gloves:{
						this.Gloves = equipment;
						break;
					}
				case EquipmentType.Armour:{
						this.Armour = equipment;
						break;
					}
				case EquipmentType.Helmet:{
						this.Helmet = equipment;
						break;
					}
				case EquipmentType.Boots:{
						this.Boots = equipment;
						break;
					}
				case EquipmentType.Ring:{
						this.Ring = equipment; 
						break;
					}
				}
				refreshEquipmentUnlockStatus (equipment);
				if (onEquipmentInited != null)
					onEquipmentInited ();
			}
			else {
				if (equipment.ID != id) {
					RefreshEquipmentID (equipment, id);
				}
				if (equipment.Level != level) {
					RefreshEquipmentLevel (equipment, level);
				}
			}
		}

		/// <summary>
		/// A null equipment returns early, so no event fires.
		/// </summary>
		public void RefreshEquipmentID(Equipment equipment,int newID)
		{
			if (equipment == null)
				return;

			equipment.RefreshID (newID);

			if (onEquipmentIDChanged != null)
				onEquipmentIDChanged ();
		}

		public void RefreshEquipmentLevel(Equipment equipment, int newLevel)
		{
			if (equipment == null)
				return;

			equipment.RefreshLevel(newLevel);

			if (onEquipmentLevelChanged != null)
				onEquipmentLevelChanged ();
		}

		/// <summary>
		/// Calculates stats for any level from initAttrs and the current StarLevelFactor, without
		/// changing the pet. It returns zeros for levels of 0 or below, or when no growth factor
		/// exists.
		/// </summary>
		public AttributesInfo GetAttributesForLevel(int specifiedLevel)
		{
			if (specifiedLevel <= 0)
				return new AttributesInfo (0, 0, 0, 0, 0);

			GrowthFactor gf = MonsterCore.Instance.GetGrowthFactor (GrowthFactorTemplate, specifiedLevel);
			// A level past the growth table falls back to the max-level factor rather than
			// returning zeros.
			gf = gf == null ? MonsterCore.Instance.GetGrowthFactorForMaxLevel (GrowthFactorTemplate) : gf;
			if (gf == null)
				return new AttributesInfo (0, 0, 0, 0, 0);

			int hp = Formulas.CalcBaseAttributes (initAttrs.Hp, specifiedLevel, gf.HPFactor, StarLevelFactor);
			int atk = Formulas.CalcBaseAttributes (initAttrs.Atk, specifiedLevel, gf.AttackFactor, StarLevelFactor);
			int def = Formulas.CalcBaseAttributes (initAttrs.Def, specifiedLevel, gf.DefenseFactor, StarLevelFactor);
			int speed = Formulas.CalcBaseAttributes (initAttrs.Speed, specifiedLevel, gf.SpeedFactor, StarLevelFactor);
			int magedef = Formulas.CalcBaseAttributes (initAttrs.MagicDef, specifiedLevel, gf.MagicDefFactor, StarLevelFactor);

			// The AttributesInfo constructor takes attack, defense, hp, speed, magic defense in
			// that order, which differs from the order in which they are calculated above.
			return new AttributesInfo (atk, def, hp, speed, magedef);
		}

		/// <summary>
		/// Checks every value of EquipmentType, so empty slots pass a null equipment to Owner. The
		/// first slot that qualifies returns true.
		/// </summary>
		public bool CanStrengthenEquipment()
		{
			foreach(var type in System.Enum.GetValues(typeof(EquipmentType)))
			{
				var equipment = GetEquipment((EquipmentType)type);
				if(Owner.CanStrengthenEquipment(equipment))
					return true;
			}
			return false;
		}

		public bool CanUpgradeEquipmentQuality()
		{
			foreach(var type in System.Enum.GetValues(typeof(EquipmentType)))
			{
				var equipment = GetEquipment((EquipmentType)type);
				if(Owner.CanUpgradeEquipmentQualityForPet(equipment,this))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Requires the module to be unlocked and the level to be below the maximum. Positions
		/// 0..n-1 must hold exactly the item ids listed for the current level. Example: list [101,
		/// 102, 103] needs positions 0, 1 and 2 holding ids 101, 102 and 103.
		/// </summary>
		public bool CanUpgradeHallowPowerLv()
		{
			if(!ModuleUnlockCore.Instance.IsModuleUnlocked("HallowPower"))
				return false;
			int maxLvLimit = HallowPowerCore.Instance.MaxHallowLv;
			if(HallowPowerLv >= maxLvLimit)
				return false;
			List<int> itemArr = HallowPowerCore.Instance.GetUpgradeItems(HallowPowerTemplate, HallowPowerLv);
			if(itemArr == null)
				return false;
			// An empty item list skips the loop and returns true once the earlier checks pass.
			for (int i = 0; i < itemArr.Count; i++) {
				if(!HallowPowerItems.ContainsKey(i))
					return false;
				if(HallowPowerItems[i].Id != itemArr[i])
					return false;
			}
			return true;
		}

		/// <summary>
		/// Needs the owner to hold this pet's soul item, at least as many as the cost of the next
		/// star. Example: at star 3 the cost for star 4 is compared with Owner.Items[soulId].
		/// </summary>
		public bool CanUpgradeStarLevel()
		{
			int maxLvLimit = LevelCore.Instance.MaxCharacterStarLevel;
			int soulId = ItemCore.Instance.GetSoulOfHeroItemID(this.ID);
			if(StarLevel >= maxLvLimit)
				return false;
			if (!Owner.Items.ContainsKey (soulId))
				return false;
			int soulOfHeroNeed = Formulas.CalcSoulOfHeroCostForPetStarLevelUpgrade (this.StarLevel + 1);
			if (Owner.Items [soulId] >= soulOfHeroNeed)
				return true;
			return false;
		}

		public void UpdateMissionRage(int missionRage)
		{
			this.MissionRage = missionRage;
		}

		public void ResetMissionRage()
		{
			this.MissionRage = 0;
		}

		public void SetTitanConsume(TitanConsumeInfo consumeInfo)
		{
			TitanConsume = consumeInfo;
		}

		/// <summary>
		/// Ignored unless the pet is currently in the titan formation with a living record. If the
		/// new record is dead, the pet is also removed from the owner's titan formation.
		/// </summary>
		public void UpdateTitanConsume(TitanConsumeInfo consumeInfo)
		{
			if (!IsInTitanFormation)
				return;
			TitanConsume = consumeInfo;
			if (!TitanConsume.Alive) {
				Owner.RemoveFromFormationForTitan (UID);
			}
		}

		public void ResetTitanProgress()
		{
			this.TitanConsume = new TitanConsumeInfo ();
		}

		/// <summary>
		/// Applies each key through refreshField; keys it does not handle are ignored.
		/// </summary>
		public void RefreshFields(Dictionary<string,object> fields)
		{
			foreach (var kvp in fields) {
				refreshField (kvp.Key, kvp.Value);
			}
		}

		/// <summary>
		/// Unlike the private refreshCanInstallItemForCurrent, this version does not raise
		/// OnHallowPowerChanged.
		/// </summary>
		public void RefreshCanInstallItemForCurrent()
		{
			this.CanInstallItem = canInstallItem ();
		}

		#region Get Equipments
		/// <summary>
		/// Linear search over the six slots that skips empty ones; returns null when none match.
		/// </summary>
		public Equipment GetEquipmentByUID(string uid)
		{
			var equipments = GetAllEquipments ();
			if (equipments == null)
				return null;

			for (int i = 0; i < equipments.Length; i++) {
				if (equipments [i] != null && equipments [i].UID.Equals (uid)) {
					return equipments [i];
				}
			}
			return null;
		}

		/// <summary>
		/// Builds a new array on each call, in a fixed slot order, and slots may be null.
		/// </summary>
		public Equipment[] GetAllEquipments()
		{
			return new Equipment[]
			{
				Weapon, Gloves, Armour, Helmet, Boots, Ring
			};
		}
		#endregion 

		#region Refresh

		private void refreshField(string key, object value)
		{
			switch (key) {
			case "MissionRage":{
					// Unboxing requires a boxed int; any other boxed type throws
					// InvalidCastException.
					this.MissionRage = (int)value;
					break;
				}
			}
		}

		private void initTitan()
		{
			this.ResetTitanProgress ();
		}

		/// <summary>
		/// Reads the backing field starLevel, so it must run after the setter stores the new value.
		/// </summary>
		private void refreshStarLevelFactor()
		{
			StarLevelFactor = PetCore.Instance.GetStarLevelFactor (starLevel);
		}

		private void refreshDivinityAttributes()
		{
			// All divinity fields come from the current Divinity, so it must be assigned before
			// this runs.
			DivinityRage = Formulas.CalcDivinityRage (Divinity, ConfigCore.Instance.CommonConfig.DivinityUpgradeRage);
			var total = DivinityCore.Instance.GetTotalDivinityAttributes (DivinityTemplate, Divinity);
			this.DivinityHp = total.Hp;
			this.DivinityAtk = total.Attack;
			this.DivinityDef = total.Defense;
			this.DivinitySpeed = total.Speed;
			this.DivinityMagicDef = total.MagicDef;
			this.DivinityCriticalHit = total.CriticalHit;
			this.DivinityHitBack = total.HitBack;
			this.DivinityBlock = total.Block;
			this.DivinityDodge = total.Dodge;
		}

		/// <summary>
		/// Ability values depend on Level, so RefreshLevel calls this again after changing it.
		/// </summary>
		protected override void refreshAbilityAttributes()
		{
			this.CriticalHit = AbilityCore.Instance.GetAbilityValue (AbilityTemplate, "CriticalHit", this.Level);
			this.HitBack = AbilityCore.Instance.GetAbilityValue (AbilityTemplate, "HitBack", this.Level);
			this.Block = AbilityCore.Instance.GetAbilityValue (AbilityTemplate, "Block", this.Level);
			this.Dodge = AbilityCore.Instance.GetAbilityValue (AbilityTemplate, "Dodge", this.Level);

			// Without the CriticalHit ability the multiplier is fixed at 1.0f.
			CriticalHitDamage = HasAbility ("CriticalHit") ? Formulas.CalcPetCriticalHitDamage() : 1.0f;
		}

		/// <summary>
		/// Empty, so pet skills change only through RefreshSkill.
		/// </summary>
		protected override void refreshUnlockedSkills()
		{
		}

		private void refreshEquipmentUpgradeType()
		{
			// Quality upgrade takes precedence: if both quality upgrade and strengthening are
			// possible, UpgradeQuality is chosen.
			if (CanUpgradeEquipmentQuality ()) {
				EquipmentUpgradeType = Client.EquipmentUpgradeType.UpgradeQuality;
			} else if (CanStrengthenEquipment ()) {
				EquipmentUpgradeType = Client.EquipmentUpgradeType.Strengthen;
			} else {
				EquipmentUpgradeType = Client.EquipmentUpgradeType.None;
			}

			if (OnEquipmentUpgradeTypeChanged != null)
 				OnEquipmentUpgradeTypeChanged (this);
		}

		/// <summary>
		/// Recomputes all nine hallow power stats; used whenever the level or the whole item set
		/// changes.
		/// </summary>
		private void refreshHallowPowerAllAttribute()
		{
			this.refreshHallowPowerAttack ();
			this.refreshHallowPowerDefence ();
			this.refreshHallowPowerHp ();
			this.refreshHallowPowerMagicDefence ();
			this.refreshHallowPowerHitBack ();
			this.refreshHallowPowerCriticalHit ();
			this.refreshHallowPowerDodge ();
			this.refreshHallowPowerBlock ();
			this.refreshHallowPowerMagicAttack ();
		}

		/// <summary>
		/// Only the stat matching an installed item's type is recomputed. Other types, such as
		/// Speed, fall to the default case and change nothing.
		/// </summary>
		private void refreshHallowPowerAttribute(AttributeType type)
		{
			switch (type) {
			case AttributeType.Attack:{
					this.refreshHallowPowerAttack ();
					break;
				}
			case AttributeType.Block:{
					this.refreshHallowPowerBlock ();
					break;
				}
			case AttributeType.CriticalHit:{
					this.refreshHallowPowerCriticalHit ();
					break;
				}
			case AttributeType.Defence:{
					this.refreshHallowPowerDefence ();
					break;
				}
			case AttributeType.Dodge:{
					this.refreshHallowPowerDodge ();
					break;
				}
			case AttributeType.HitBack:{
					this.refreshHallowPowerHitBack ();
					break;
				}
			case AttributeType.Hp:{
					this.refreshHallowPowerHp ();
					break;
				}
			case AttributeType.MagicAttack:{
					this.refreshHallowPowerMagicAttack ();
					break;
				}
			case AttributeType.MagicDefence:{
					this.refreshHallowPowerMagicDefence ();
					break;
				}
			default:
				break;
			}
		}

		/// <summary>
		/// Each hallow power stat is the sum of matching item additions plus the level's base
		/// bonus. For example, two Attack items adding 30 and 45 at a level base of 100 give 175.
		/// </summary>
		private void refreshHallowPowerAttack()
		{
			HallowPowerAttack = getAttributeValue(AttributeType.Attack) + HallowPowerCore.Instance.GetHallowPowerAttack (HallowPowerTemplate,HallowPowerLv);
		}

		private void refreshHallowPowerDefence()
		{
			HallowPowerDefence = getAttributeValue (AttributeType.Defence) + HallowPowerCore.Instance.GetHallowPowerDefence (HallowPowerTemplate,HallowPowerLv);
		}

		private void refreshHallowPowerHp()
		{
			HallowPowerHp = getAttributeValue (AttributeType.Hp) + HallowPowerCore.Instance.GetHallowPowerHp (HallowPowerTemplate,HallowPowerLv);
		}

		private void refreshHallowPowerMagicDefence()
		{
			HallowPowerMagicDefence = getAttributeValue (AttributeType.MagicDefence) + HallowPowerCore.Instance.GetHallowPowerMagicDefence (HallowPowerTemplate,HallowPowerLv);
		}

		private void refreshHallowPowerHitBack()
		{
			HallowPowerHitBack = getAttributeValue (AttributeType.HitBack) + HallowPowerCore.Instance.GetHallowPowerHitBack (HallowPowerTemplate,HallowPowerLv);
		}

		private void refreshHallowPowerCriticalHit()
		{
			HallowPowerCriticalHit = getAttributeValue (AttributeType.CriticalHit) + HallowPowerCore.Instance.GetHallowPowerCriticalHit (HallowPowerTemplate,HallowPowerLv);
		}

		private void refreshHallowPowerDodge()
		{
			HallowPowerDodge = getAttributeValue (AttributeType.Dodge)+ HallowPowerCore.Instance.GetHallowPowerDodge (HallowPowerTemplate,HallowPowerLv);
		}

		private void refreshHallowPowerBlock()
		{
			HallowPowerBlock = getAttributeValue (AttributeType.Block)+HallowPowerCore.Instance.GetHallowPowerBlock (HallowPowerTemplate,HallowPowerLv);
		}

		private void refreshHallowPowerMagicAttack()
		{
			HallowPowerMagicAttack = getAttributeValue (AttributeType.MagicAttack)+ HallowPowerCore.Instance.GetHallowPowerMagicAttack (HallowPowerTemplate,HallowPowerLv);
		}

		/// <summary>
		/// Sums Addition over all installed items whose Type matches; with no items it returns 0.
		/// </summary>
		private int getAttributeValue(AttributeType type)
		{
			int num = 0;
			foreach (var kvp in HallowPowerItems) {
				if(kvp.Value.Type == (int)type)
					num = num + kvp.Value.Addition;
			}
			return num;
		}

		/// <summary>
		/// True when some required position is still empty and its item exists, its LvLimit is at
		/// most the pet's Level, and the owner has at least one of that item.
		/// </summary>
		private bool canInstallItem()
		{
			if (!ModuleUnlockCore.Instance.IsModuleUnlocked ("HallowPower"))
				return false;
			List<int> itemArr = HallowPowerCore.Instance.GetUpgradeItems (HallowPowerTemplate, HallowPowerLv);
			if (itemArr == null)
				return false;
			for (int i = 0; i < itemArr.Count; i++) {
				if (HallowPowerItems.ContainsKey(i))
					continue;
 				HallowPowerInfo itemInfo = HallowPowerCore.Instance.GetItemAdditionInfo (itemArr [i]);
				if (itemInfo != null && itemInfo.LvLimit <= this.Level && Owner.HasEnoughItem (itemArr [i], 1))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Also raises OnHallowPowerChanged so listeners react to every recomputation of the
		/// install flag.
		/// </summary>
		private void refreshCanInstallItemForCurrent()
		{
			this.CanInstallItem = canInstallItem ();
			if (this.OnHallowPowerChanged != null)
				this.OnHallowPowerChanged ();
		}

		/// <summary>
		/// True as soon as any skill is below its maximum level for the pet's Level and the owner's
		/// BlueDemonSoul covers that skill's upgrade cost. It is false when the module is locked or
		/// there are no skills.
		/// </summary>
		private void refreshCanUpgradeSkill()
		{
			if(!ModuleUnlockCore.Instance.IsModuleUnlocked("PetSkill"))
			{
				CanUpgradeSkill = false;
				return;
			}
			if (SkillsInfo == null) {
				CanUpgradeSkill = false;
				return;
			}
			foreach(var kvp in SkillsInfo)
			{
				int skillId = kvp.Key;
				int skillLevel = kvp.Value;
				int require = SkillCore.Instance.GetRequiredQualityLevel (skillId);
				int max = Formulas.CalcMaxSkillLevel (require, this.Level);
				int cost = Formulas.CalcSkillUpgradeCostSoul(skillLevel,require);
				if (skillLevel < max && Owner.BlueDemonSoul >= cost) {
					CanUpgradeSkill = true;
					return;
				}
			}
			CanUpgradeSkill = false;
		}

		private void refreshCanUpgradeStarLevelForCurrent()
		{
			this.CanUpgradeStarLevelForCurrent = CanUpgradeStarLevel();
		}

		private void refreshCanUpgradeHallowPowerForCurrent()
		{
			CanUpgradeHallowPowerForCurrent = CanUpgradeHallowPowerLv ();
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Handlers on Owner's events are removed again in Dispose by
		/// unregisterOwnerEventHandlers.
		/// </summary>
		private void registerEventHandlers()
		{
			#region refreshEquipmentUpgradeType
			// Handlers on this pet's private events may be lambdas because they are never removed.
			this.onEquipmentIDChanged += () => refreshEquipmentUpgradeType();
			this.onEquipmentLevelChanged += () => refreshEquipmentUpgradeType();
			this.onEquipmentInited += ()=> refreshEquipmentUpgradeType();
			this.onStarLevelChanged += ()=> refreshEquipmentUpgradeType();
			// Handlers on Owner's events use method groups so unregisterOwnerEventHandlers can
			// remove the same delegates. Any new Owner subscription needs a matching removal
			// there.
			Owner.OnMoneyChanged += refreshEquipmentUpgradeType;
			Owner.OnEquipMatsChanged += refreshEquipmentUpgradeType;
			// Owner events that pass an argument are bound through the generic *For wrappers,
			// which discard the argument and call the parameterless refresh.
			Owner.OnItemComposed += refreshEquipmentUpgradeTypeFor;
			Owner.OnTaskDataChanged += refreshEquipmentUpgradeType;
			Owner.OnItemChanged += refreshEquipmentUpgradeType;
			Owner.OnLevelChanged += refreshEquipmentUpgradeTypeFor;
			#endregion

			#region refreshSkillMats
			Owner.OnDemonSoulChanged += refreshCanUpgradeSkill;
			#endregion

			#region refreshCanInstallItemForCurrent
			// OnItemChanged has four subscribers here and above, so one item change refreshes the
			// upgrade type, install, star and hallow upgrade flags.
			Owner.OnItemChanged += refreshCanInstallItemForCurrent;
			Owner.OnLevelChanged += refreshCanInstallItemForCurrentFor;
			onHallowPowerItemInstalled += () => refreshCanInstallItemForCurrent ();
			onHallowPowerLvUpgraded += () => refreshCanInstallItemForCurrent ();
			onHallowPowerRefreshed += () => refreshCanInstallItemForCurrent ();
			// onPetIncreased fires once, at the end of the constructor, to compute these flags for
			// the first time.
			onPetIncreased += () => refreshCanInstallItemForCurrent();
			#endregion

			#region refreshCanUpgradeStarLevelForCurrent
			Owner.OnItemChanged += refreshCanUpgradeStarLevelForCurrent;
			onPetIncreased += () => refreshCanUpgradeStarLevelForCurrent();
			Owner.OnPetStarLevelChanged += refreshCanUpgradeStarLevelForCurrentFor;
			#endregion

			#region refreshCanUpgradeHallowPowerForCurrent
			onHallowPowerRefreshed += () => refreshCanUpgradeHallowPowerForCurrent ();
			Owner.OnItemChanged += refreshCanUpgradeHallowPowerForCurrent;
			onHallowPowerLvUpgraded += () => refreshCanUpgradeHallowPowerForCurrent ();
			onHallowPowerItemInstalled += () => refreshCanUpgradeHallowPowerForCurrent ();

			#endregion

			#region RefreshForce
			// Stores the baseline force that RefreshForce compares against after loading.
			this.onPetInfoLoadCompleted += () =>{
				oldForce = this.Force;
			};

			// Owner honor, level and pet star changes refresh force silently, so they update
			// oldForce without raising OnForceChanged.
			Owner.OnHonorLevelChanged += RefreshForceWithoutNotify;
			Owner.OnLevelChanged += refreshForceWithoutNotifyFor;
			Owner.OnPetStarLevelChanged += refreshForceWithoutNotifyFor;

			// Installing items and changing equipment levels, divinity or skills report their
			// force delta. Level upgrades and equipment id changes update the baseline silently.
			onHallowPowerItemInstalled += () => RefreshForceWithNotify();
			onHallowPowerLvUpgraded += () => RefreshForceWithoutNotify ();
			onEquipmentLevelChanged += () => RefreshForceWithNotify();
			onEquipmentIDChanged += () => RefreshForceWithoutNotify();
			onDivinityChanged += () => RefreshForceWithNotify ();
			onSkillLevelChanged += () => RefreshForceWithNotify ();
			#endregion
		}

		/// <summary>
		/// Mirrors every Owner subscription made in registerEventHandlers, one for one; Owner must
		/// still be set when this runs.
		/// </summary>
		private void unregisterOwnerEventHandlers()
		{
			Owner.OnMoneyChanged -= refreshEquipmentUpgradeType;
			Owner.OnEquipMatsChanged -= refreshEquipmentUpgradeType;
			Owner.OnItemComposed -= refreshEquipmentUpgradeTypeFor;
			Owner.OnTaskDataChanged -= refreshEquipmentUpgradeType;
			Owner.OnItemChanged -= refreshEquipmentUpgradeType;
			Owner.OnLevelChanged -= refreshEquipmentUpgradeTypeFor;
			Owner.OnDemonSoulChanged -= refreshCanUpgradeSkill;
			Owner.OnItemChanged -= refreshCanInstallItemForCurrent;
			Owner.OnLevelChanged -= refreshCanInstallItemForCurrentFor;
			Owner.OnItemChanged -= refreshCanUpgradeStarLevelForCurrent;
			Owner.OnPetStarLevelChanged -= refreshCanUpgradeStarLevelForCurrentFor;
			Owner.OnItemChanged -= refreshCanUpgradeHallowPowerForCurrent;
			Owner.OnHonorLevelChanged -= RefreshForceWithoutNotify;
			Owner.OnLevelChanged -= refreshForceWithoutNotifyFor;
			Owner.OnPetStarLevelChanged -= refreshForceWithoutNotifyFor;
		}

		/// <summary>
		/// Generic so one method can be bound to Owner events with different argument types; the
		/// argument is ignored.
		/// </summary>
		private void refreshEquipmentUpgradeTypeFor<T>(T arg)
		{
			refreshEquipmentUpgradeType ();
		}

		private void refreshCanInstallItemForCurrentFor<T>(T arg)
		{
			refreshCanInstallItemForCurrent ();
		}

		private void refreshCanUpgradeStarLevelForCurrentFor<T>(T arg)
		{
			refreshCanUpgradeStarLevelForCurrent ();
		}

		private void refreshForceWithoutNotifyFor<T>(T arg)
		{
			RefreshForceWithoutNotify ();
		}
		#endregion
	}
}
