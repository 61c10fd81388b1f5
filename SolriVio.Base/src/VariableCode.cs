/*
 * Translates attribute names to one-byte codes and back, so a name can travel as a single byte.
 * The static constructor runs once before first use, fills the name list in a fixed order and then
 * numbers it from 1 into two dictionaries; after that, Encode and Decode only read those
 * dictionaries. Both sides of any exchange must register the same names in the same order, because
 * a code means nothing but a position in this list. Unknown names encode to 0 and unknown codes
 * decode to an empty string.
 */
using System.Collections.Generic;

namespace SolriVio.Base
{
    public static class VariableCode
    {
        /// <summary>
        /// Names in registration order; an entry's index plus one is its code.
        /// </summary>
        private static List<string> vars;

        /// <summary>
        /// Name-to-code lookup; keys use the default ordinal, case-sensitive string comparer, so
        /// "hp" is not found while "Hp" is.
        /// </summary>
        private static Dictionary<string, byte> varToCode;

        /// <summary>
        /// Code-to-name lookup, the exact inverse of varToCode.
        /// </summary>
        private static Dictionary<byte, string> codeToVar;

        /// <summary>
        /// The runtime runs this once, before the first call to Encode or Decode; if registration
        /// throws, for example on a duplicate name, every later use of the class throws
        /// TypeInitializationException.
        /// </summary>
        static VariableCode()
        {
            // Fresh empty collections; the class offers no way to clear or re-register, so the
            // mapping stays fixed once built.
            vars = new List<string>();
            varToCode = new Dictionary<string, byte>();
            codeToVar = new Dictionary<byte, string>();

            // The collections must already exist here, because registration adds straight into
            // them.
            registerAttrs();
        }

        /// <summary>
        /// Returns 0 for any name not registered; numbering starts at 1, so 0 is never a real code
        /// and can serve as the not-found value. A null attr throws ArgumentNullException from the
        /// dictionary.
        /// </summary>
        public static byte Encode(string attr)
        {
            if (!varToCode.ContainsKey(attr))
                return 0;
            // Reached only after ContainsKey succeeded, so the indexer does not throw; the key is
            // looked up twice.
            return varToCode[attr];
        }

        /// <summary>
        /// Inverse of Encode for every registered name, e.g. Decode(Encode("Gem")) gives "Gem" by
        /// way of code 35.
        /// </summary>
        public static string Decode(byte code)
        {
            // Codes outside 1 to 140, including 0, give an empty string instead of throwing, e.g.
            // Decode(141) returns empty.
            if (!codeToVar.ContainsKey(code))
                return string.Empty;
            return codeToVar[code];
        }

        /// <summary>
        /// Each name's code is its 1-based position: "Surface" is 1, "Name" 2, "Hp" 8 and the last
        /// entry 140. Appending keeps all existing codes; inserting, removing or reordering shifts
        /// every later code and breaks any peer built from the old list.
        /// </summary>
        private static void registerAttrs()
        {
            vars.Add("Surface");                         //脸谱
            vars.Add("Name");                            //名字
            vars.Add("Level");                           //等级
            vars.Add("VipLevel");                        //VIP等级
            vars.Add("StarLevel");                       //星级
            // "Atk" (code 6) and "Attack" (code 96) are separate names with separate codes.
            vars.Add("Atk");                             //攻击
            vars.Add("Def");                             //防御
            vars.Add("Hp");                              //生命
            vars.Add("Speed");                           //速度
            vars.Add("MagicDef");                        //魔防
            vars.Add("Exp");                             //经验
            vars.Add("MaxExp");                          //最大经验
            vars.Add("Money");                           //金币
            vars.Add("Vitality");                        //体力
            vars.Add("VitalityRecoveringDuration");      //体力恢复剩余时间
            vars.Add("Abilities");                       //英雄各项特殊属性
            vars.Add("CriticalHit");                     //暴击
            vars.Add("Dodge");                           //闪避
            vars.Add("HitBack");                         //反击
            vars.Add("Block");                           //格挡
            vars.Add("CriticalHitDamage");               //暴击伤害
            vars.Add("StrengthOfFaith");                 //信仰之力
            vars.Add("Potential");                       //潜能
            vars.Add("MaxCombatHeroNumber");             //最大上阵英雄数量
            vars.Add("Feat");                            //军功
            vars.Add("Exploit");                         //军魂
            vars.Add("Ranking");                         //竞技场排名
            vars.Add("ArenaChallengeTimes");             //竞技场挑战次数
            vars.Add("BuyArenaChallengeTimeNeedGem");    //购买竞技场挑战次数所需的宝石
            vars.Add("IsInArenaCooling");                //是否在竞技场冷却中
            vars.Add("ArenaCoolingDuration");            //竞技场冷却剩余时间
            vars.Add("IsArenaRankRewardRecieved");       //是否领取竞技场排名积分奖励
            vars.Add("RankingForReward");                //排名积分奖励
            vars.Add("ArenaWinningStreak");              //竞技场连胜场次数
            vars.Add("Gem");                             //钻石
            vars.Add("TotalSavedGem");                   //总储蓄宝石
            vars.Add("FirstCharges");                    //首充
            vars.Add("VipCardDuration");                 //vip卡剩余时间
            vars.Add("IsVipCardRewardGot");              //是否领取月卡奖励
            vars.Add("CommonConjureFreeTimes");          //定时刷新的金币召唤次数
            vars.Add("IsInCommonConjureCooling");        //是否在金币召唤冷却中
            vars.Add("IsInGemConjureCooling");           //是否在宝石召唤冷却中
            vars.Add("CommonConjureCoolingDuration");    //金币召唤冷却剩余时间
            vars.Add("GemConjureCoolingDuration");       //宝石召唤冷却剩余时间
            vars.Add("BlueDemonSoul");                   //蓝魔魂
            vars.Add("HasDemonSoulProgress");            //是否拜访恶魔之灵
            vars.Add("SelectBlueDemonSoulFreeTimes");    //拜访恶魔之灵免费次数
            vars.Add("GrowDemonSoulRandomlyFreeTimes");  //拜访强化恶魔之灵的免费次数
            vars.Add("DemonSoulTimes");                  //拜访恶魔之灵次数
            vars.Add("DemonSoulTimesRecoveringDuration");//拜访恶魔之灵时间倒计时
            vars.Add("CurrentGrowDemonSoulCost");        //强化恶魔之灵开销
            vars.Add("CurrentSelectDemonSoulCost");      //拜访恶魔之灵的开销
            vars.Add("Divinity");                        //神性
            vars.Add("MaxExpedition");                   //最大完成进度
            vars.Add("MaxRewardedExpedition");           //最大已领过奖励的进度
            vars.Add("CurrentExpedition");               //当前进度
            vars.Add("CurrentExpeditionMap");            //当前地图
            vars.Add("CurrentExpeditionStep");           //当前进度
            vars.Add("MaxRewardedExpeditionStep");       //最大已领过奖励的步数
            vars.Add("OccupiedExpeditionSteps");         //被占领远征点列表
            vars.Add("GalaxyLevel");                     //星系等级
            vars.Add("GalaxyAtk");                       //星系攻击值
            vars.Add("GalaxyDef");                       //星系防御值
            vars.Add("GalaxyHp");                        //星系HP
            vars.Add("GalaxySpeed");                     //星系速度
            vars.Add("GalaxyMagicDef");                  //星系魔防
            vars.Add("TearOfGoddess");                   //神灵的眼泪
            vars.Add("HonorLv");                         //荣耀等级
            vars.Add("Honor");                           //荣耀
            vars.Add("CanTakeHonorReward");              //是否可以领取荣耀奖励
            vars.Add("GoalsCompleteInfo");               //普通关卡目标完成信息
            vars.Add("MaxMission");                      //最大关卡
            vars.Add("CurrentMission");                  //当前关卡
            // "CurrentStep" (code 74) is separate from "CurrentExpeditionStep" (code 58) and
            // "CurrentTitanStep" (code 117); each has its own code.
            vars.Add("CurrentStep");                     //当前进度
            vars.Add("OccupiedSteps");                   //占领的据点列表
            vars.Add("ActiveTeleporter");                //当前小地图的传送口的集合
            vars.Add("IsStepRewardTaken");               //是否获得步数奖励
            vars.Add("MissionDropRewards");              //关卡掉落的奖励列表
            vars.Add("FiredMissionEvents");              //关卡中触发的奇遇列表（无论是否被翻牌）
            vars.Add("CurrentMissionForTask");           //任务面板中当前主线关卡
            vars.Add("IsStepRewardTakenForTask");        //任务中步数奖励是否已领取
            vars.Add("CurrentStoryTask");                //任务面板中当前剧情任务
            vars.Add("CompletedNewbieGuides");           //已完成的新手引导任务列表
            vars.Add("CanTakeDailyReward");              //是否完成签到奖励
            vars.Add("ChallengeTimes");                  //挑战次数
            vars.Add("TrialSiteChallengeRecoverDuration"); //试炼场挑战次数恢复持续时间
            vars.Add("IsInChallengeCooling");            //是否在试炼挑战冷却中
            vars.Add("ChallengeCoolingDuration");        //试炼挑战冷却剩余时间
            vars.Add("MaxEliteMission");                 //最大困难关卡
            vars.Add("EliteMissionGoalsCompleteInfo");   //困难关卡目标完成信息
            vars.Add("MissionRage");                     //关卡怒气
            vars.Add("HarvestedMoneyFromSlaves");        //从奴隶中获得的金币
            vars.Add("ElapsedSecondsSinceCapture");      //抓获奴隶后的持续时间
            vars.Add("UnlockedSlaveSlots");              //已开启的奴隶位
            vars.Add("IsActive");                        //是否激活
            vars.Add("Attack");                          //物理攻击
            vars.Add("UID");                             //UID
            vars.Add("TotalHp");                         //总生命值
            vars.Add("TotalAtk");                        //总攻击力
            vars.Add("TotalDef");                        //总防御力
            vars.Add("TotalSpeed");                      //总速度
            vars.Add("TotalMagicDef");                   //总魔防
            vars.Add("TotalCriticalHit");                //总暴击
            vars.Add("TotalBlock");                      //总格挡
            vars.Add("TotalHitBack");                    //总反击
            vars.Add("TotalDodge");                      //总闪避
            vars.Add("HallowPowerLv");                   //圣灵等级
            vars.Add("EquipmentForce");                  //装备的战力
            vars.Add("SkillForce");                      //技能的战力
            vars.Add("HallowPowerForce");                //圣灵系统的战力
            vars.Add("DivinityForce");                   //神性的战力
            vars.Add("HonorForce");                      //荣耀的战力
            vars.Add("StarLevelForce");                  //英雄图鉴给的战力
            vars.Add("GoddessForce");                    //神灵系统的战力
            vars.Add("Force");                           //战力
            // "ID" becomes code 116, while "UID" above is code 97.
            vars.Add("ID");                              //ID值
            vars.Add("CurrentTitanStep");                //当前的Step
            vars.Add("OccupiedTitanSteps");              //已占领的坐标集合
            vars.Add("MaxTitanResetTimes");              //泰坦重置可以买的最大次数
            vars.Add("TitanResetTimes");                 //泰坦重置次数
            vars.Add("TitanRewardTakenSteps");           //已经领取过步数奖励的坐标步数集合
            vars.Add("IsFirstTitanCombat");              //是否第一次战斗
            vars.Add("TitanProgress");                   //泰坦进度百分比
            vars.Add("HasShopOpened");                   //是否打开机械僧侣商店
            vars.Add("CommonConjureTimes");              //金币召唤次数
            vars.Add("GemConjureTimes");                 //宝石召唤次数
            vars.Add("Energy");                          //活力
            vars.Add("EnergyRecoveringDuration");        //活力恢复计时
            vars.Add("WorldChatMsgSendTimes");           //世界聊天发送次数
            vars.Add("QualityLv");                        //品质
            vars.Add("SanctuaryRanking");                //圣域排名
            vars.Add("SanctuaryChallengeTimes");         //圣域挑战次数
            vars.Add("BuySanctuaryChallengeTimeNeedGem");//购买圣域挑战次数需要的宝石
            vars.Add("IsInSanctuaryCooling");            //是否在圣域挑战冷却中
            vars.Add("SanctuaryCoolingDuration");        //圣域挑战时间
            vars.Add("SanctuaryPoint");                  //圣域点数
            vars.Add("ExploreTimes");                     //探险次数
            vars.Add("ExploreExp");                       //探险经验值
            vars.Add("ExploreEventID");                   //探险事件ID
            // Last entry, code 140; a byte allows codes up to 255, so at most 115 more names fit
            // before the counter wraps.
            vars.Add("ExploreTimesRecoveringDuration");   //探险次数恢复计数

            // Numbering begins at 1, and the first name in vars gets this value.
            byte code = 1;

            // Add, unlike the indexer, throws ArgumentException on a repeated key, so a name
            // listed twice stops the static constructor rather than quietly taking a second code.
            foreach (var v in vars)
            {
                varToCode.Add(v, code);
                codeToVar.Add(code, v);
                // In the default unchecked context a byte at 255 wraps to 0 on increment: a 256th
                // name would get code 0, clashing with Encode's not-found value, and a 257th would
                // reuse code 1 and throw on the duplicate key.
                code++;
            }
        }
    }
}
