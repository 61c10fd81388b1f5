/*
 * Runs a round-based battle between an attacking and a defending side, each made of heroes and at
 * most one tracked goddess. The constructor orders both sides by FormationIndex, places every
 * actor at its initial position, registers it by UID and picks which side acts first from total
 * speed. StartCombat announces the battle, brings each actor onto the field and hands control to
 * the subclass's ExecuteRound, which can build turn orders with rebuildRoundActorList, raise round
 * events, check IsCombatFinish and end through didCombatFinished. AfterCombatFinished writes into
 * combatSummary, which this class never creates, so it must be set before the combat ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolriVio.Base;
using SolriVio.Message;
using SolriVio.RoundCombat.Config;


namespace SolriVio.RoundCombat
{
	public abstract class RoundCombat : IDisposable
	{
		/// <summary>
		/// FixDstMovePos snaps move destinations to multiples of this size on both axes.
		/// </summary>
		private const float gridSize = 0.25f;

		/// <summary>
		/// 战斗来源
		/// </summary>
		private CombatSource  combatSource;
		/// <summary>
		/// 战斗是否结束
		/// </summary>
		private  bool isFinished = false;
		/// <summary>
		/// Copied into the summary as LastRound; this class never increments it.
		/// </summary>
		protected int roundCounter = 0;//回合计数器
		/// <summary>
		/// Holds every actor of both sides, goddesses included, keyed by UID; the constructor uses
		/// Add, so a UID repeated anywhere in the two lists throws.
		/// </summary>
		protected Dictionary<string, CombatActor> combatActors; //参与战斗的所有人
		/// <summary>
		/// Last unique skill ID each actor cast, -1 until one is cast; GetNextUniqueSkill reads it
		/// to continue the rotation.
		/// </summary>
		protected Dictionary<string, int> actorUID2CastedUniqueSkillID; //记录女神是否施放过技能

		private float battlefieldWidth = 0.0f;          //战场宽度
		private float battlefieldHeight = 0.0f;         //战场高度
		/// <summary>
		/// Heroes only, in FormationIndex order; goddesses are kept apart in the fields below.
		/// </summary>
		private List<CombatActor> attackers;  			//进攻方
		private List<CombatActor> defenders; 			//防守方
		protected CombatActor attackerGoddess;          //进攻方女神
		protected CombatActor defenderGoddess;          //防守方女神
		private InitiativeType initiativetype = InitiativeType.AttackerFirst;   //先手类型
		//战斗统计
		protected CombatSummary combatSummary;                      //战斗记录


		public CombatSource CombatSource
		{ 
			get { return combatSource; }
 			private set { combatSource = value; }
		}
		/// <summary>
		/// 获取此战斗类型
		/// </summary>
		public abstract RoundCombatType CombatType { get; }

		/// <summary>
		/// 战斗是否结束
		/// </summary>
		public bool IsFinished
		{
			get { return isFinished; }
			protected set { isFinished = value; }
		}

		/// <summary>
		/// 战斗中的格子大小
		/// </summary>
		public float GridSize { get { return gridSize;} }
		/// <summary>
		/// 战场宽度
		/// </summary>
		public float BattlefieldWidth { get { return battlefieldWidth; } }
		/// <summary>
		/// 战场高度
		/// </summary>
		public float BattlefieldHeight { get { return battlefieldHeight; } }
		/// <summary>
		/// 战斗统计
		/// </summary>
		public CombatSummary CombatSummary { get { return combatSummary; } }
		/// <summary>
		/// 参与战斗的所有人
		/// </summary>
		public Dictionary<string, CombatActor> CombatActors { get { return combatActors; } }
		/// <summary>
		/// 进攻方
		/// </summary>
		public List<CombatActor> Attackers { get { return attackers; } }
		/// <summary>
		/// 防守方
		/// </summary>
		public List<CombatActor> Defenders { get { return defenders; } }
		

		public delegate void OnCombatFinishedHandler(CombatSummary combatSummary);
		public event OnCombatFinishedHandler OnCombatFinished;



		/// <summary>
		/// 战斗RoundCombatStart
		/// </summary>
		public RoundCombat(List<CombatActor> rawAttackers, List<CombatActor> rawDefenders, CombatSource combatSource, float battlefieldWidth, float battlefieldHeight)
		{
			this.battlefieldWidth = battlefieldWidth;
			this.battlefieldHeight = battlefieldHeight;
			this.CombatSource = combatSource;
			combatActors = new Dictionary<string, CombatActor>();
			actorUID2CastedUniqueSkillID = new Dictionary<string, int>();

			//按照顺序号排序   
			rawAttackers.Sort((a1, a2)=>a1.FormationIndex.CompareTo(a2.FormationIndex));
			// Like the attacker list, the defender list is sorted in place, so the caller's lists
			// also end up in FormationIndex order.
			rawDefenders.Sort((a1, a2) => a1.FormationIndex.CompareTo(a2.FormationIndex));

			attackers = new List<CombatActor>();
			defenders = new List<CombatActor>();

			//进攻方、防守方顺序摆放，战斗初始化时计算初始出场位置
			foreach (var actor in rawAttackers)
			{
				combatActors.Add(actor.UID, actor);

				//给定出战对象初始位置
				actor.MoveTo(actor.InitialPos);

				// If a side holds more than one goddess, only the last one is kept as its goddess,
				// and no goddess joins the hero list.
				if(actor.CombatantType == CombatantType.Goddess)
				{
					attackerGoddess = actor;
					continue;
				}
				attackers.Add(actor);
			}
			//放置防守方
			foreach (var defender in rawDefenders)
			{
				combatActors.Add(defender.UID, defender);

				//确定出战对象初始位置
				defender.MoveTo(defender.InitialPos);

				if(defender.CombatantType == CombatantType.Goddess)
				{
					defenderGoddess = defender;
					continue;
				}

				defenders.Add(defender);
			}
			//记录玩家释放的大招ID
			foreach (var kv in combatActors)
			{
				// Each actor's unique-skill casts are tracked from here until didCombatFinished
				// removes the handler.
				kv.Value.ActorCastUniqueSkill += handleActorCastUniqueSkill;
				actorUID2CastedUniqueSkillID.Add(kv.Key, -1);
			}

			int attackerInitiativeScore = rawAttackers.Select((a) => a.Speed).Sum();//进攻方先手值
			int defenderInitiativeScores = rawDefenders.Select((d) => d.Speed).Sum();//防守方先手值
			// The sums include goddesses because the raw lists are used; a tie goes to the
			// attackers, so speeds 10+20 against 15+15 give AttackerFirst.
			initiativetype = attackerInitiativeScore >= defenderInitiativeScores ? InitiativeType.AttackerFirst : InitiativeType.DefenderFirst;
		}

		/// <summary>
		/// 发送战斗开始消息
		/// </summary>
		public void StartCombat()
		{
			// Entry order is attacker goddess, attacker heroes, defender goddess, then defender
			// heroes, all after the start message; ExecuteRound then runs within this call.
			SendCombatMessageToClient(CombatStart.Build((int)CombatType, (int)CombatSource));
			if(attackerGoddess != null)
			{
				ActorEnterBattlefield(attackerGoddess);
			}
			foreach (CombatActor actor in attackers)
			{
				ActorEnterBattlefield(actor);
			}
			if(defenderGoddess != null)
			{
				ActorEnterBattlefield(defenderGoddess);
			}
			foreach (CombatActor actor in defenders)
			{
				ActorEnterBattlefield(actor);
			}
			//执行战斗规则
			this.ExecuteRound();
		}

		/// <summary>
		/// 根据一个actorID获得一个实际的战斗对象（包括英雄和女神），即根据ActorID获得一个CombatActor对象
		/// </summary>
		/// <param name="actorID"></param>
		/// <returns></returns>
		public CombatActor GetCombatActor(string actorID)
		{
			// The indexer throws KeyNotFoundException for an unknown ID instead of returning null.
			return combatActors[actorID];
		}

		/// <summary>
		/// 查询某一方活着的出战英雄
		/// </summary>
		/// <returns></returns>
		public List<CombatActor> GetAliveActors(CampType type)
		{
			List<CombatActor> result = new List<CombatActor>(6);
			// Any camp other than Attacker is treated as defenders. Goddesses are never returned.
			List<CombatActor> all = type == CampType.Attacker ? attackers : defenders;
			foreach (var actor in all)
			{
				if (actor.IsDead)
					continue;
				result.Add(actor);
			}

			return result;
		}

		/// <summary>
		/// 判断psoition是否在战斗场景范围内
		/// </summary>
		/// <param name="position"></param>
		/// <returns></returns>
		public bool InBattlefieldRange(PointF position)
		{
			// The field is centred on the origin with inclusive edges: width 10 and height 6
			// accept x from -5 to 5 and y from -3 to 3.
			float minX = -battlefieldWidth / 2;
			float maxX = battlefieldWidth / 2;
			float maxY = battlefieldHeight / 2;
			float minY = -battlefieldHeight / 2;
			if (position.X < minX || position.X > maxX ||
				position.Y < minY || position.Y > maxY)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// 根据期待值，和目标的起始位置计算合法的最终位置
		/// </summary>
		/// <param name="srcPos"></param>
		/// <param name="expectDstPos"></param>
		/// <returns></returns>
		public PointF FixDstMovePos(PointF srcPos, PointF expectDstPos)
		{
			/************************************************************************/
			/* 已知期望点，如果寻找最靠近期望点的合法格点                               */
			/************************************************************************/

			//计算移动方向上和矩形的交点
			List<PointF> outPoint = new List<PointF>();
			// Rect takes its centre, so this rectangle is centred on the origin, matching
			// InBattlefieldRange. The clipped point is still filtered by InBattlefieldRange below.
			Rect battlefieldRect = new Rect(0.0f, 0.0f, BattlefieldWidth, BattlefieldHeight);
			// When the path from srcPos to the requested point crosses the field border, the
			// requested point is replaced by the first reported crossing point.
			if (GeometryHelper.LineIntersectRectangle(srcPos, expectDstPos, battlefieldRect, outPoint))
				expectDstPos = outPoint[0];

			//先找x坐标
			List<float> xList = new List<float>();
			// Each axis yields one candidate if it is already on the grid (within 0.0001 of a
			// whole number of cells), otherwise the grid lines on both sides: x 1.3 is 5.2 cells,
			// giving 1.25 and 1.5.
			float nx = expectDstPos.X / GridSize;
			if (Math.Abs(nx - (int)nx) <= 0.0001f)
			{
				xList.Add(expectDstPos.X);
			}
			else
			{
				xList.Add((int)Math.Floor(nx) * GridSize);
				xList.Add((int)Math.Ceiling(nx) * GridSize);
			}

			//再找y坐标
			List<float> yList = new List<float>();
			float ny = expectDstPos.Y / GridSize;
			if (Math.Abs(ny - (int)ny) <= 0.0001f)
			{
				yList.Add(expectDstPos.Y);
			}
			else
			{
				yList.Add((int)Math.Floor(ny) * GridSize);
				yList.Add((int)Math.Ceiling(ny) * GridSize);
			}

			//找到最近的坐标点作为最终目标
			PointF finalPos = new PointF(expectDstPos.X, expectDstPos.Y);
			// Candidates outside the field are skipped, and if all are, the unsnapped point is
			// returned; strict < keeps the first of equally close candidates, x before y.
			float lastDist = 100000000.0f;
			foreach (float x in xList)
			{
				foreach (float y in yList)
				{
					PointF pos = new PointF(x, y);
					if (!InBattlefieldRange(pos))
						continue;
					float dist = PointF.SqrDistance(pos, expectDstPos);
					if (dist < lastDist)
					{
						lastDist = dist;
						finalPos = pos;
					}
				}
			}

			return finalPos;
		}

		/// <summary>
		/// 战斗结束
		/// </summary>
		public void Dispose()
		{
			// Removes every finish listener, disposes every actor including goddesses and clears
			// the skill record; combatActors keeps its entries.
			OnCombatFinished = null;
			foreach (var kv in combatActors)
			{
				kv.Value.Dispose();
			}
			actorUID2CastedUniqueSkillID.Clear();
		}

		/// <summary>
		/// Rotates through DefaultUniqueSkill after the last cast: with [101, 102, 103], a last
		/// cast of 102 gives 103, 103 wraps to 101, and -1 or an ID not in the list gives 101. An
		/// empty list makes the index 0 lookup throw, as does an unknown UID.
		/// </summary>
		public int GetNextUniqueSkill(string actorUID)
		{
			//获取玩家对象
			CombatActor combatActor = this.GetCombatActor(actorUID);
			int lastCastedUniqueSkillID = actorUID2CastedUniqueSkillID[actorUID];
			
			//记录最后一个释放的大招旗标
			int lastIndex = -1;										
			for (int i = 0; i < combatActor.DefaultUniqueSkill.Count; ++i)
			{
				if (lastCastedUniqueSkillID == combatActor.DefaultUniqueSkill[i])
				{
					lastIndex = i;
					break;
				}
			}
			//如果没找到释放过大招
			int nextSkillIndex = - 1;
			if (lastIndex == combatActor.DefaultUniqueSkill.Count-1)
				nextSkillIndex = 0;
			else
				nextSkillIndex = lastIndex + 1;
			return combatActor.DefaultUniqueSkill[nextSkillIndex];
		}

		/****************************** 战斗过程事件 ******************************/
		public abstract int GetInputUniqueSkillID(string actorUID);
		/// <summary>
		/// 发送信息至客户端
		/// </summary>
		/// <param name="message"></param>
		public abstract void SendCombatMessageToClient(byte[] message);
		/// <summary>
		/// 执行战斗回合
		/// </summary>
		protected abstract void ExecuteRound();
		protected abstract void adjustRoundActorList();
		public event Action<int> RoundStarted;
		/// <summary>
		/// Timed statuses such as damage over time count down their duration on RoundEnded.
		/// </summary>
		public event Action<int> RoundEnded;

		protected void didRoundStarted(int round)
		{
			if (this.RoundStarted != null)
				this.RoundStarted(round);
		}

		protected void didRoundEnded(int round)
		{
			if (this.RoundEnded != null)
				this.RoundEnded(round);
		}

		/// <summary>
		/// Registered on every actor in the constructor; UIDs not known to this combat are ignored.
		/// </summary>
		protected void handleActorCastUniqueSkill(string actorUID, int skillID)
		{
			if (actorUID2CastedUniqueSkillID.ContainsKey(actorUID))
				actorUID2CastedUniqueSkillID[actorUID] = skillID;
		}

		/// <summary>
		/// 战斗结束
		/// </summary>
		protected virtual void didCombatFinished()
		{
			this.IsFinished = true;
			foreach (var kv in combatActors)
			{
				kv.Value.ActorCastUniqueSkill -= handleActorCastUniqueSkill;
			}
			// If no heroes are alive on either side, or both sides have none, the result stays
			// DrawGame.
			CombatResult combatResult = CombatResult.DrawGame;
			foreach (var actor in attackers)
			{
				if (actor.IsDead)
					continue;
				combatResult = CombatResult.AttackerWin;
				break;
			}
			foreach (var actor in defenders)
			{
				if (actor.IsDead)
					continue;
				// A surviving defender turns an attacker win into a draw in Arena combats;
				// otherwise, including when no attacker lives, the defenders win. Goddesses never
				// affect the result.
				if(combatResult ==  CombatResult.AttackerWin && this.CombatSource == CombatSource.Arena)
				{
					combatResult = CombatResult.DrawGame;
				}
				else
				{
					combatResult = CombatResult.DefenserWin;
				}
				break;
			}
			AfterCombatFinished(combatResult);
		}

		/// <summary>
		/// 根据战斗规则创建下一回合战斗列表roundActorList
		/// </summary>
		/// <returns></returns>
		protected List<CombatActor> rebuildRoundActorList()
		{
			// Builds a fresh turn order: both goddesses first, the initiative side's goddess
			// ahead, then the initiative side's living heroes in formation order, then the
			// opponent's. With AttackerFirst, living A1 and A3 against D2 give [attacker goddess,
			// defender goddess, A1, A3, D2]. Goddesses are added whether or not they are dead.
			List<CombatActor> attackerActors = GetAliveActors(CampType.Attacker);
			List<CombatActor> defenderActors = GetAliveActors(CampType.Defender);
			List<CombatActor> initiative;           //先手
			List<CombatActor> opponent;             //对手
			List<CombatActor> result = new List<CombatActor>();

			if (initiativetype == InitiativeType.AttackerFirst)
			{
				//进攻方女神上场
				if(attackerGoddess != null)
				    result.Add(attackerGoddess);
				//防守方女神上场
				if(defenderGoddess != null)
				    result.Add(defenderGoddess);
				initiative = attackerActors;
				opponent = defenderActors;
			}
			else
			{
				//防守方女神上场
				if(defenderGoddess != null)
				    result.Add(defenderGoddess);
				//进攻方女神上场
				if(attackerGoddess != null)
				    result.Add(attackerGoddess);
				
				initiative = defenderActors;
				opponent = attackerActors;
			}

			// The loops drain the lists returned by GetAliveActors, which are new lists, so
			// attackers and defenders stay intact.
			while (true)
			{
				if (initiative.Count == 0) break;

				if (initiative.Count > 0)
				{
					result.Add(initiative[0]);
					initiative.RemoveAt(0);
				}
			}
		
			while (true)
			{
				if (opponent.Count == 0) break;

				if (opponent.Count > 0)
				{
					result.Add(opponent[0]);
					opponent.RemoveAt(0);
				}
			}

			return result;		
		}

		/// <summary>
		/// Moves actor to index 0, inserting it if absent and leaving the list unchanged if it is
		/// already first; Remove drops only its first occurrence.
		/// </summary>
		protected void adjustActorToFirst(List<CombatActor> actorList, CombatActor actor)
		{
			if (actorList.Count > 0)
			{
				CombatActor first = actorList[0];
				if (actor == first)
					return;
			}

			if(actorList.Contains(actor))
			    actorList.Remove(actor);
			actorList.Insert(0, actor);
		}

		/// <summary>
		/// 判断战斗是否结束：某一方所有活人阵亡为结束
		/// </summary>
		/// <returns></returns>
		protected bool IsCombatFinish()
		{
			// Only heroes count: the combat is over as soon as one side has no living hero,
			// including a side that started empty.
			bool  meNotEmpty = false;
			bool otherNotEmpty = false;
			foreach (var actor in attackers)
			{
				if (!actor.IsDead)
				{
					meNotEmpty = true;
					break;
				}
			}
			foreach (var defender in defenders)
			{
				if (!defender.IsDead)
				{
					otherNotEmpty = true;
					break;
				}
			}

			return !meNotEmpty || !otherNotEmpty;
		}

		/// <summary>
		/// 战斗结束后，显示战斗结果
		/// </summary>
		/// <param name="combatResult"></param>
		public void AfterCombatFinished(CombatResult combatResult)
		{
			//记录战斗统计
			combatSummary.Result = combatResult;
			// Death counts cover heroes only, since goddesses are not in these lists.
			combatSummary.AttackerDeathCount = attackers.Where(actor => actor.IsDead).Count();
			combatSummary.DefenderDeathCount = defenders.Where(actor => actor.IsDead).Count();
			combatSummary.LastRound = this.roundCounter;

			// 计算总伤害
			int totalDamage = 0;
			// Total damage is measured on defenders alone, dead ones included: a defender at 40 of
			// 100 Hp adds 60.
			foreach (var defender in this.defenders)
			{
				totalDamage += defender.MaxHp - defender.Hp;
			}
			combatSummary.TotalDamage = totalDamage;

			// Finish listeners see the completed summary before the CombatEnd message goes to the
			// client.
			if (OnCombatFinished != null)
				OnCombatFinished(combatSummary);

			//通知战报更新
			SendCombatMessageToClient(CombatEnd.Build((int)combatResult));
		}

		/// <summary>
		/// 角色出战时刷新属性并发送信息通知对象
		/// </summary>
		/// <param name="actor"></param>
		/// <returns></returns>
		private	void ActorEnterBattlefield(CombatActor actor)
		{
			// Properties are refreshed before the enter event fires, so handlers see the actor's
			// current values.
			actor.RefreshAllProperties();
			string s = actor.GetChineseCombatantType();
			actor.FireEnterBattlefieldEvent(this);
		}
	}

}
