/*
 * Base for timed buffs and debuffs on a combat actor. The constructor reads the status name, its
 * duration in rounds and an optional source from the info dictionary, then takes the buff type
 * from the BuffStatus config entry of the same name, defaulting to Debuff. Subclasses call
 * AddValidTimes once per elapsed round; it either reports the remaining rounds to the client or,
 * once the duration is used up, asks the owner to clear the status by name.
 */
using System.Collections.Generic;
using System.Linq;
using SolriVio.Base;
using SolriVio.Message;
using SolriVio.RoundCombat.Config;


namespace SolriVio.RoundCombat
{
	/// <summary>
	/// 战斗buff抽象类，所有需要buff效果的角色都继承改抽象类进行实现：比如灼伤、中毒等
	/// </summary>
	public abstract class CombatStatus
	{
		private BuffType buffType;
		/// <summary>
		/// 该buff的类型（增益还是减益）
		/// </summary>
		public BuffType BuffType { get { return buffType;} private set { buffType = value; } }

		protected CombatActor owner;
		protected CombatActor source;
		protected Dictionary<string, object> statusInfo;
		protected string	 statusName;        //buff作用于角色身上效果的名字
        /// <summary>
        /// 获取buff状态名字
        /// </summary>
        /// <returns></returns>
        public abstract string GetStatusAlias();
        /// <summary>
        /// 第一次的效果（如果有的话）
        /// </summary>
        public abstract void ApplyImmediately();


		private int maxValidTimes = 0;     //最大有效时间（例如持续五个回合，maxValidTimes = 5）
		private int validTimes = 0;//已经过的有效回合数

		public CombatStatus(Dictionary<string, object> statusInfo, CombatActor owner)
		{
			this.statusInfo			= statusInfo;
			this.owner				= owner;
			
			this.validTimes			= 0;
			// StatusName and Duration are read with the dictionary indexer and cast, so both keys
			// must be present, holding a string and an int.
			this.statusName			= (string)statusInfo["StatusName"];     //buff的类型名字
			this.maxValidTimes		= (int)statusInfo["Duration"];         //持续几个回合

			//获得buff释放者
			if(statusInfo.ContainsKey("Source"))
			{
				this.source			= statusInfo["Source"] as CombatActor;
			}

			BuffStatus[] buffConfig = ConfigManager.Instance.GetConfig<BuffStatus[]>();
			var currentBuff = buffConfig.Where(c => c.Name == statusName).FirstOrDefault();
			this.BuffType = BuffType.Debuff;
			if(currentBuff != null)
			{
				//buff类型赋值
				this.BuffType = (BuffType)currentBuff.StatusType;
			}
		}



		public virtual void Dispose()
		{ 

		}
		/// <summary>
		/// buff是否有效
		/// </summary>
		/// <returns></returns>
		public bool IsValid()
		{
			return validTimes < maxValidTimes;
		}

		/// <summary>
		/// 记录buff有效的回合，失效时清除buff
		/// </summary>
		protected void AddValidTimes()
		{
			// Example with Duration 3: the first two calls report 2 and then 1 round left; the
			// third reaches 3, fails IsValid and clears the status.
			validTimes++;
			if (!this.IsValid())
			{
				owner.ClearStatus(statusName);
			}
			else
			{
				owner.CombatOb.SendCombatMessageToClient(CombatStatusInfoUpdated.Build(owner.UID, statusName, maxValidTimes - validTimes));
			}
		}

	}
}
