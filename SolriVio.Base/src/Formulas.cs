/*
 * Computes the game's numeric rules as static methods: costs, rewards, stat bonuses, damage,
 * experience curves and random rolls. The class keeps no fields. Each method turns its inputs
 * straight into a result through a formula, a tiered if-else chain or a switch, and the random
 * ones draw their numbers from Utils.GetRandom(). Several methods build on others: strengthening
 * cost scales the total-cost curve, elite experience reuses the stage experience reward, force
 * goes through attribute conversion rates, skill damage uses a level-based weakening factor, and
 * explore level and leftover experience walk the same per-level requirement. Rounding goes through
 * CalcRoundedInteger, which uses Math.Round's default ties-to-even rule, while many other results
 * truncate through casts or integer division.
 */
using System;
using System.Collections.Generic;

namespace SolriVio.Base
{
    /// <summary>
    /// Contain some static methods for calculation.
    /// </summary>
    public static class Formulas
    {
        ///<summary>金币强化费用</summary>
        ///<param name="curEquipLevel">当前装备强化等级</param>
        ///<param name="equipType">装备类型</param>
        public static int CalcEquipmentStrengthenCost(int curEquipLevel, EquipmentType equipType)
        {
            // The per-level cost is a share of the total-cost curve for the same level: 0.22 of it
            // for weapons, 0.18 for armour, and 0.14 for gloves, helmets, boots and rings. Any
            // other type keeps the multiplier of 1.0, so it pays the full total. The result is
            // always rounded up to the next multiple of 100.
            int totalCost = CalcEquipmentStrengthenTotalCost(curEquipLevel);
            float x = 1.00f;
            switch (equipType)
            {
                case EquipmentType.Weapon:
                    x = 0.22f;
                    break;
                case EquipmentType.Armour:
                    x = 0.18f;
                    break;
                case EquipmentType.Gloves:
                case EquipmentType.Helmet:
                case EquipmentType.Boots:
                case EquipmentType.Ring:
                    x = 0.14f;
                    break;
            }

            // totalCost * x is a float, so Math.Ceiling acts on the fraction before the int cast.
            // Example: level 0 has a total of 720, and a weapon takes 720 * 0.22 = 158.4, which
            // becomes 1.584, rounds up to 2 and returns 200.
            return (int)Math.Ceiling(totalCost * x / 100) * 100;
        }

        ///<summary>总金币强化费用</summary>
        ///<param name="curEquipLv">当前装备强化等级</param>
        public static int CalcEquipmentStrengthenTotalCost(int curEquipLv)
        {
            // n is the level being reached, one above curEquipLv, and it picks the segment: below
            // 23, 23 to 39, or 40 and above. Level 0 gives n = 1 and 109*49 - 1451*7 + 5536 = 720.
            int n = curEquipLv + 1;

            if (n < 23)
            {
                return (int)(109 * Math.Pow(n + 6, 2) - 1451 * (n + 6) + 5536);
            }
            else if (n < 40)
            {
                // For n from 23 through 39, n = 23 gives 160*529 - 29900 + 2000 = 56740. The first
                // branch at n = 22 gives 109*784 - 1451*28 + 5536 = 50364, so the curve jumps up
                // at the boundary.
                return (int)(160 * Math.Pow(n, 2) - 1300 * n + 2000);
            }
            else
            {
                // From n = 40 the curve is 500n^2 - 15000n. So n = 40 gives 200000, while the
                // middle formula gives 194660 at n = 39, and this segment also starts higher.
                // Math.Pow returns a double, which the int cast truncates.
                return (int)(500 * Math.Pow(n, 2) - 15000 * n);
            }
        }

        ///<summary>怪物的技能等级</summary>
        ///<param name="maxSkillLv">技能最高等级</param>
        ///<param name="monsterLv">怪物等级</param>
        public static int CalcMonsterSkillLevel(int maxSkillLv, int monsterLv)
        {
            // Monsters below level 21 always use skill level 1. From level 21 on, the monster
            // level no longer matters: the result is 60% of maxSkillLv rounded to nearest, so
            // maxSkillLv 10 gives 6, and 7 gives 4.2, which becomes 4.
            if (monsterLv < 21)
            { return 1; }

            return CalcRoundedInteger(maxSkillLv * 0.6);
        }

        ///<summary>女神技能基础伤害</summary>
        ///<param name="attack">攻击力</param>
        ///<param name="skillLevel">技能等级</param>
        public static int CalcBaseSkillAttackForGoddess(int attack, int skillLevel)
        {
            // skillLevel * 0.5f / 8 adds 0.0625 per skill level to a base multiplier of 1.5. Level
            // 8 gives 2.0, so an attack of 1000 yields 2000, and level 0 still gives 1.5 times the
            // attack.
            float factor = 1.5f + skillLevel * 0.5f / 8;
            return CalcRoundedInteger(attack * factor);
        }

        ///<summary>女神光环技能品质等级</summary>
        public static int CalcAuraSkillQualityLvOfGoddess(int goddessQualityLv)
        {
            // Returns goddessQualityLv unchanged when it is 1 or more. A quality of 0 or below
            // becomes 1, because Math.Max clamps the subtracted value at zero first.
            return Math.Max(0, goddessQualityLv - 1) + 1;
        }

        ///<summary>当前品质等级升级为下一品质等级需要的角色等级</summary>
        ///<param name="qualityLv">女神现在的品质等级</param>
        public static int CalcGoddessUpgradeQualityLvNeedLevel(int qualityLv)
        {
            // This level requirement and the tear cost in the next method follow the same rule of
            // ten per current quality level, so quality 3 needs level 30 and 30 tears.
            return qualityLv * 10;
        }

        ///<summary>当前品质等级升级为下一品质等级需要的努美之泪</summary>
        ///<param name="qualityLv">女神现在的品质等级 </param>
        public static int CalcGoddessUpgradeQualityCostTearOfGoddess(int qualityLv)
        {
            return qualityLv * 10;
        }

        ///<summary>光环攻击增量</summary>
        ///<param name="skillLevel">光环技能等级</param>
        public static int CalcAuraAttackIncrement(int skillLevel)
        {
            // A fixed table for skill levels 1 to 10, where each step after level 1 adds 478 or
            // 479. Any level outside 1 to 10, including 0, gives no bonus.
            switch(skillLevel)
            {
                case 1:  return 274;
                case 2:  return 753;
                case 3:  return 1231;
                case 4:  return 1710;
                case 5:  return 2188;
                case 6:  return 2667;
                case 7:  return 3145;
                case 8:  return 3624;
                case 9:  return 4102;
                case 10: return 4581;
                default: return 0;
            }
        }

        ///<summary>光环防御增量</summary>
        ///<param name="skillLevel">光环技能等级</param>
        public static int CalcAuraDefenseIncrement(int skillLevel)
        {
            // Same shape as the attack table, with steps of 648 or 649 after level 1. The magic
            // defence table below holds identical values, so editing one without the other makes
            // the two increments differ.
            switch(skillLevel)
            {
                case 1:  return 372;
                case 2:  return 1021;
                case 3:  return 1669;
                case 4:  return 2317;
                case 5:  return 2966;
                case 6:  return 3614;
                case 7:  return 4263;
                case 8:  return 4912;
                case 9:  return 5560;
                case 10: return 6209;
                default: return 0;
            }
        }

        ///<summary>光环魔防增量</summary>
        ///<param name="skillLevel">光环技能等级</param>
        public static int CalcAuraMagicDefIncrement(int skillLevel)
        {
            switch(skillLevel)
            {
                case 1:  return 372;
                case 2:  return 1021;
                case 3:  return 1669;
                case 4:  return 2317;
                case 5:  return 2966;
                case 6:  return 3614;
                case 7:  return 4263;
                case 8:  return 4912;
                case 9:  return 5560;
                case 10: return 6209;
                default: return 0;
            }
        }

        ///<summary>光环血量增量</summary>
        ///<param name="skillLevel">光环技能等级</param>
        public static int CalcAuraHealthIncrement(int skillLevel)
        {
            // Health grows by exactly 2549 per level, from 1434 at level 1 to 24375 at level 10.
            // Every other level gives 0.
            switch(skillLevel)
            {
                case 1:  return 1434;
                case 2:  return 3983;
                case 3:  return 6532;
                case 4:  return 9081;
                case 5:  return 11630;
                case 6:  return 14179;
                case 7:  return 16728;
                case 8:  return 19277;
                case 9:  return 21826;
                case 10: return 24375;
                default: return 0;
            }
        }

        ///<summary>光环闪避率增量</summary>
        ///<param name="skillLevel">光环技能等级</param>
        public static int CalcAuraDodgeIncrement(int skillLevel)
        {
            // Dodge and hit back gain 80 per level, and block and critical hit gain 120. None of
            // these four has an upper limit, and a negative level gives a negative increment.
            return 80 * skillLevel;
        }

        ///<summary>光环格挡率增量</summary>
        ///<param name="skillLevel">光环技能等级</param>
        public static int CalcAuraBlockIncrement(int skillLevel)
        {
            return 120 * skillLevel;
        }

        ///<summary>光环暴击率增量</summary>
        ///<param name="skillLevel">光环技能等级</param>
        public static int CalcAuraCriticalHitIncrement(int skillLevel)
        {
            return 120 * skillLevel;
        }

        ///<summary>光环反击率增量</summary>
        ///<param name="skillLevel">光环技能等级</param>
        public static int CalcAuraHitBackIncrement(int skillLevel)
        {
            return 80 * skillLevel;
        }

        ///<summary>试炼场战斗金币奖励</summary>
        ///<param name="opponentLv">对手的等级</param>
        ///<param name="win">是否赢了</param>
        public static int CalcTrialSiteReward(int opponentLv, bool win)
        {
            // A win pays opponentLv + 20, and a loss pays 60% of that rounded to nearest. Example:
            // an opponent at level 21 pays 41 on a win, and on a loss 41 * 0.6 = 24.6, which
            // becomes 25.
            int result = opponentLv + 20;
            if (!win)
            {
                result = CalcRoundedInteger(result * 0.6);
            }

            return result;
        }

        ///<summary>军衔晋升金币奖励</summary>
        ///<param name="honorLv">当前军衔等级</param>
        public static int CalcHonorMoneyReward(int honorLv)
        {
            // Honour levels 1 and below all pay the base of 10000. Each level above 1 adds 500, so
            // level 3 pays 11000.
            return 10000 + 500 * Math.Max(honorLv - 1, 0);
        }

        ///<summary>竞技场宝石奖励</summary>
        ///<param name="rank">玩家的ranking</param>
        public static int CalcArenaGemReward(int rank)
        {
            // Ranks 1 to 5 fall 50 per place, from 550 to 350. Ranks 6 to 10 fall 10 per place,
            // from 340 to 300, which stays above the flat 250 for ranks 11 to 20. A rank of 0 or
            // below reaches the final else and gets 0.
            if (rank >= 1 && rank <= 5)
            {
                return 600 - rank * 50;
            }
            else if (rank >= 6 && rank <= 10)
            {
                return 400 - rank * 10;
            }
            else if (rank >= 11 && rank <= 20)
            {
                return 250;
            }
            else if (rank >= 21 && rank <= 30)
            {
                return 200;
            }
            else if (rank >= 31 && rank <= 40)
            {
                return 150;
            }
            else if (rank >= 41 && rank <= 50)
            {
                return 130;
            }
            else if (rank >= 51 && rank <= 70)
            {
                return 110;
            }
            else if (rank >= 71 && rank <= 100)
            {
                return 100;
            }
            else if (rank >= 101 && rank <= 200)
            {
                return 90;
            }
            else if (rank >= 201 && rank <= 300)
            {
                return 80;
            }
            else if (rank >= 301 && rank <= 400)
            {
                return 70;
            }
            else if (rank >= 401 && rank <= 500)
            {
                return 60;
            }
            else if (rank >= 501 && rank <= 2000)
            {
                return 55;
            }
            else if (rank >= 2001)
            {
                return 50;
            }
            else
            {
                return 0;
            }
        }


        ///<summary>竞技场金币奖励</summary>
        ///<param name="rank">玩家的ranking</param>
        public static int CalcArenaMoneyReward(int rank)
        {
            // The top ten lose 5000 per place, from 100000 at rank 1 to 55000 at rank 10, just
            // above the 50000 for ranks 11 to 20. Every rank of 4001 or more gets 8000, and ranks
            // of 0 or below get 0.
            if (rank >= 1 && rank <= 10)
            {
                return 105000 - (rank * 5000);
            }
            else if (rank >= 11 && rank <= 20)
            {
                return 50000;
            }
            else if (rank >= 21 && rank <= 30)
            {
                return 45000;
            }
            else if (rank >= 31 && rank <= 40)
            {
                return 40000;
            }
            else if (rank >= 41 && rank <= 50)
            {
                return 35000;
            }
            else if (rank >= 51 && rank <= 70)
            {
                return 30000;
            }
            else if (rank >= 71 && rank <= 100)
            {
                return 27500;
            }
            else if (rank >= 101 && rank <= 200)
            {
                return 25000;
            }
            else if (rank >= 201 && rank <= 300)
            {
                return 22500;
            }
            else if (rank >= 301 && rank <= 400)
            {
                return 20000;
            }
            else if (rank >= 401 && rank <= 500)
            {
                return 18000;
            }
            else if (rank >= 501 && rank <= 700)
            {
                return 16000;
            }
            else if (rank >= 701 && rank <= 1000)
            {
                return 14000;
            }
            else if (rank >= 1001 && rank <= 2000)
            {
                return 12000;
            }
            else if (rank >= 2001 && rank <= 3000)
            {
                return 10000;
            }
            else if (rank >= 3001 && rank <= 4000)
            {
                return 9000;
            }
            else if (rank >= 4001)
            {
                return 8000;
            }
            else
            {
                return 0;
            }
        }

        ///<summary>竞技场军功奖励</summary>
        ///<param name="rank">玩家的ranking</param>
        public static int CalcArenaExploitReward(int rank)
        {
            // The top ten lose 40 per place, from 1000 at rank 1 to 640 at rank 10, above the flat
            // 600 for ranks 11 to 20. Every rank of 4001 or more gets 330.
            if (rank >= 1 && rank <= 10)
            {
                return 1040 - (rank * 40);
            }
            else if (rank >= 11 && rank <= 20)
            {
                return 600;
            }
            else if (rank >= 21 && rank <= 30)
            {
                return 560;
            }
            else if (rank >= 31 && rank <= 40)
            {
                return 530;
            }
            else if (rank >= 41 && rank <= 50)
            {
                return 500;
            }
            else if (rank >= 51 && rank <= 70)
            {
                return 480;
            }
            else if (rank >= 71 && rank <= 100)
            {
                return 460;
            }
            else if (rank >= 101 && rank <= 200)
            {
                return 440;
            }
            else if (rank >= 201 && rank <= 300)
            {
                return 420;
            }
            else if (rank >= 301 && rank <= 400)
            {
                return 400;
            }
            else if (rank >= 401 && rank <= 500)
            {
                return 390;
            }
            else if (rank >= 501 && rank <= 700)
            {
                return 380;
            }
            else if (rank >= 701 && rank <= 1000)
            {
                return 370;
            }
            else if (rank >= 1001 && rank <= 2000)
            {
                return 360;
            }
            else if (rank >= 2001 && rank <= 3000)
            {
                return 350;
            }
            else if (rank >= 3001 && rank <= 4000)
            {
                return 340;
            }
            else if (rank >= 4001)
            {
                return 330;
            }
            else
            {
                return 320;
            }
        }

        /// <summary>
        /// Honour reward by arena rank. Ranks 1 to 5 pay 600 down to 560 in steps of 10. The two
        /// formula bands step every ten or every hundred places through integer division, and each
        /// band ends at the value of the flat band that follows it.
        /// </summary>
        public static int CalcArenaHonorReward(int rank)
        {
            if (rank > 0)
            {
                if (rank >= 1 && rank <= 5)
                {
                    return 610 - rank * 10;
                }
                else if (rank >= 6 && rank <= 50)
                {
                    // rank / 10 truncates, so ranks 6 to 9 give 550 and ranks 10 to 19 give 540.
                    // The value keeps falling to 500 at rank 50, which matches the flat 500 for
                    // ranks 51 to 70.
                    return 560 - ((rank / 10 + 1) * 10);
                }
                else if (rank >= 51 && rank <= 70)
                {
                    return 500;
                }
                else if (rank >= 71 && rank <= 500)
                {
                    // Steps of 20 per hundred places: ranks 71 to 99 give 480, ranks 100 to 199
                    // give 460, and rank 500 alone gives 380, the same as the band after it.
                    return 500 - ((rank / 100 + 1) * 20);
                }
                else if (rank >= 501 && rank <= 2000)
                {
                    return 380;
                }
                else if (rank >= 2001)
                {
                    return 360;
                }
            }

            {
                // Reached only when rank is 0 or negative, since every positive rank matches one
                // of the inner branches.
                return 0;
            }
        }

        ///<summary>提升军衔等级花费</summary>
        ///<param name="currentHonorLv">当前玩家军衔等级</param>
        public static int CalcHonorLvUpgradeCost(int currentHonorLv)
        {
            // The cost is 50 * n * (n + 1), which is 100 times the n-th triangular number: level 1
            // costs 100, level 3 costs 600 and level 10 costs 5500.
            return currentHonorLv * (1 + currentHonorLv) * 50;
        }

        /// <summary>
        /// 军衔等级升级后攻击力增量
        /// </summary>
        public static int CalcHonorLvUpgradeAttack(int honorLv)
        {
            // Each honour level adds a fixed slope to a base. Level 1 gives 108 attack here, and
            // the defence and HP methods below give 42 and 351 at the same level.
            return 55 + honorLv * 53;
        }

        /// <summary>
        /// 军衔等级升级后防御力增量
        /// </summary>
        public static int CalcHonorLvUpgradeDefense(int honorLv)
        {
            return 22 + honorLv * 20;
        }

        /// <summary>
        /// 军衔等级升级后生命值增量
        /// </summary>
        public static int CalcHonorLvUpgradeHp(int honorLv)
        {
            return 174 + honorLv * 177;
        }

        ///<summary>军衔等级对应军衔阶级</summary>
        /// <param name="honorLv">当前玩家军衔等级</param>
        public static int CalcHonorRankLevel(int honorLv)
        {
            // Honour levels come in groups of five: this method gives the group number and
            // CalcHonorStarLevel the position inside it. Level 7 is rank 2, star 2, and level 5 is
            // rank 1, star 5.
            return (honorLv - 1) / 5 + 1;
        }

        ///<summary>军衔等级对应军衔星级</summary>
        /// <param name="honorLv">当前玩家军衔等级</param>
        public static int CalcHonorStarLevel(int honorLv)
        {
            // In C# the result of % takes the sign of the dividend, so honour level 0 gives (-1) %
            // 5 + 1 = 0 here, while CalcHonorRankLevel gives 1.
            return (honorLv - 1) % 5 + 1;
        }

        ///<summary>升级修为花费</summary>
        ///<param name="divinityLevel">当前的修为</param>
        public static int CalcDivinityUpgradeCost(int divinityLevel)
        {
            int result = 0;

            // The cost is for reaching next = divinityLevel + 1. Each band of ten levels is
            // linear, with slopes of 100, 800, 6000 and 20000. Next 10 costs 1000 and next 11
            // costs 1800; next 20 costs 9000 and next 21 costs 16000; next 30 costs 70000 and next
            // 31 costs 90000.
            int next = divinityLevel + 1;
            if (next <= 10)
            {
                result = next * 100;
            }
            else if (next <= 20)
            {
                result = 1000 + 800 * (next - 10);
            }
            else if (next <= 30)
            {
                result = 10000 + 6000 * (next - 20);
            }
            else
            {
                result = 70000 + 20000 * (next - 30);
            }

            return result;
        }

        ///<summary>修为阶别</summary>
        ///<param name="divinity">修为值</param>
        public static int CalcDivinityRank(int divinity)
        {
            // Divinity values group by ten, the way honour levels group by five. Divinity 25 is
            // rank 3, level 5, and divinity 10 is rank 1, level 10, not rank 2, level 0.
            return (divinity - 1) / 10 + 1;
        }

        ///<summary>修为级别</summary>
        ///<param name="divinity">修为值</param>
        public static int CalcDivinityLevel(int divinity)
        {
            return ((divinity - 1) % 10) + 1;
        }

        ///<summary>角色的怒气值</summary>
        ///<param name="divinity">修为值</param>
        ///<param name="divinityUpgradeRage">角色修为成长怒气值</param>
        public static int CalcDivinityRage(int divinity, int divinityUpgradeRage)
        {
            // Integer division counts completed tens, which differs from CalcDivinityRank.
            // Divinity 21 gives 2 * divinityUpgradeRage although its rank is 3, and values from 0
            // to 9 give no rage.
            return divinity / 10 * divinityUpgradeRage;
        }

        ///<summary>
        /// 角色升级所需要的经验值
        /// </summary>
        ///<param name="level">目标等级</param>
        public static int CalcExpCostForLevelUp(int level)
        {
            // lv2 shifts the level by four before the formula. Level 1 traces as lv2 = 5: 300 *
            // 1.05 * 1.05 * 3.05 * 0.25 is about 252.2, and times t1 = 0.2 that gives about 50.4,
            // which truncates to 50 and stays 50 after rounding down to tens.
            int lv2 = level + 4;

            // This is a quadratic in lv2 multiplied by three scaling factors, the first of them
            // squared.
            double f1 = (100 + (lv2 - 1.0) * lv2 * 10) * ((lv2 + 100) / 100.0) * ((lv2 + 100) / 100.0) * ((lv2 + 300) / 100.0) * ((lv2 + 20) / 100.0);
            double t1 = 0.193 + 0.007 * (level);
            // This quadratic multiplier replaces the linear t1 above level 27. At level 28, t1
            // would be 0.389 and t2 is about -0.172 + 1.064 - 0.42 = 0.472.
            double t2 = ((-0.00022) * (level * level)) + (0.038 * level) - 0.42;
            if (level <= 27)
            {
                // The int cast truncates, and / 10 * 10 then rounds down to a multiple of 10. Both
                // branches finish this way.
                return (int)(f1 * t1) / 10 * 10;
            }
            else
            {
                return (int)(f1 * t2) / 10 * 10;
            }
        }

        ///<summary>
        /// 完成mission次数获得的任务军衔
        /// </summary>
        public static MissionRankType CalcMissionRankLevel(int completeNum)
        {
            // Completion counts map to grades C, B, A and S. Any count of 3 or more gives S, and a
            // count of zero or below gives C.
            if (completeNum <= 0)
            {
                return MissionRankType.RankC;
            }
            else if (completeNum == 1)
            {
                return MissionRankType.RankB;
            }
            else if (completeNum == 2)
            {
                return MissionRankType.RankA;
            }
            else
            {
                return MissionRankType.RankS;
            }
        }

        ///<summary>基础金币奖励</summary>
        public static int CalcBaseMoneyForMissionRewards()
        {
            return 800;
        }

        ///<summary>精英关卡英雄之魂概率</summary>
        public static float CalcSoulOfHeroProbabilityForEliteMission()
        {
            return 0.25f;
        }

        ///<summary>英雄技能升级花费英雄之魂</summary>
        ///<param name="skillLv">技能现在的等级</param>
        ///<param name="requiredQualityLv">技能开启的品质</param>
        public static int CalcSkillUpgradeCostSoul(int skillLv, int requiredQualityLv)
        {
            // m shifts the skill level by the same 0, 20 or 40 that CalcFixSkillLevel adds at the
            // same quality thresholds. So the cost equals 50 +
            // CalcFixSkillLevel(requiredQualityLv, skillLv) * 50.
            int m; //m 值对应于文档里面的 m
            if (requiredQualityLv < 4)
            {
                m = 0;
            }
            else if (requiredQualityLv < 7)
            {
                m = 20;
            }
            else
            {
                m = 40;
            }

            // Example: skillLv 5 with required quality 5 uses m = 20 and costs 50 + 25 * 50 =
            // 1300. The same skill at quality 1 costs 300.
            return 50 + (skillLv + m) * 50;
        }

        ///<summary>技能可升到的最大等级</summary>
        ///<param name="requiredQualityLv">技能开启的品质</param>
        ///<param name="ownerLevel">技能拥有者的等级</param>
        public static int CalcMaxSkillLevel(int requiredQualityLv, int ownerLevel)
        {
            // Skills opened at quality 4 to 6 cap 20 levels below the owner, and quality 7 and
            // above cap 40 below, never under 1. Owner level 30 at quality 5 caps at 10, and owner
            // level 15 caps at 1. Lower qualities cap at the owner level itself.
            if (requiredQualityLv < 4)
            {
                return ownerLevel;
            }
            else if (requiredQualityLv < 7)
            {
                return Math.Max(1, ownerLevel - 20);
            }
            else
            {
                return Math.Max(1, ownerLevel - 40);
            }
        }

        ///<summary>修正技能的等级</summary>
        ///<param name="requiredQualityLv">技能开启的品质</param>
        ///<param name="skillLevel">技能等级</param>
        public static int CalcFixSkillLevel(int requiredQualityLv, int skillLevel)
        {
            // The offsets mirror CalcMaxSkillLevel, so once the owner is above the offset, a skill
            // at its cap maps back to the owner level: quality 5, owner 30 and cap 10 give 30.
            if (requiredQualityLv < 4)
            {
                return skillLevel;
            }
            else if (requiredQualityLv < 7)
            {
                return skillLevel + 20;
            }
            else
            {
                return skillLevel + 40;
            }
        }

        ///<summary>精英关卡最高等级</summary>
        ///<param name="maxMissionStage">普通关卡最高等级</param>
        public static int CalcUnlockedEliteMissionStage(int maxMissionStage)
        {
            // This method and CalcUnlockedMissionStage undo each other: normal stage 8 unlocks
            // elite stage 7, and elite stage 7 maps back to 8.
            return maxMissionStage - 1;
        }

        ///<summary>普通关卡最高等级</summary>
        ///<param name="eliteMissionStage">精英关卡最高等级</param>
        public static int CalcUnlockedMissionStage(int eliteMissionStage)
        {
            return eliteMissionStage + 1;
        }

        ///<summary>精英关卡奖励经验值</summary>
        ///<param name="eliteMissionStage">精英关卡等级</param>
        public static int CalcEliteMissionRewardExp(int eliteMissionStage)
        {
            // Three times the stage experience reward. Stage 0 gets 40 from
            // CalcTotalMissionStepExpReward, so it returns 120.
            return CalcTotalMissionStepReward(RewardType.Exp, eliteMissionStage) * 3;
        }

        ///<summary>重置精英关卡消耗的宝石数</summary>
        ///<param name="resetTimes">精英已重置的关卡</param>
        public static int CalcCostForResetingEliteMission(int resetTimes)
        {
            // Reset counts of 0 and 1 cost 20, counts of 2 and 3 cost 50, and 4 or more cost 100.
            // A negative count also falls in the 20 band.
            if (resetTimes <= 1)
            {
                //第一次，第二次
                return 20;
            }
            else if (resetTimes <= 3)
            {
                //第三次，第四次
                return 50;
            }
            else
            {
                //其余
                return 100;
            }
        }
        
        ///<summary>怪物关卡Boss奖励</summary>
        ///<param name="stage">精英关卡等级</param>
        public static Reward CalcMissionBossReward(int stage)
        {
            return null;
        }

        ///<summary>怪物关卡是否有努美之泪</summary>
        ///<param name="stage">精英关卡等级</param>
        public static bool HasTearOfGoddess(int stage)
        {
            return true;
        }

        ///<summary>怪物关卡一个阶段的奖励</summary>
        ///<param name="rewardType">奖励类型</param>
        ///<param name="stage">怪物关卡等级</param>
        public static int CalcTotalMissionStepReward(RewardType rewardType, int stage)
        {
            // Only experience and money depend on the stage. BlueSoul is a flat 150 at every
            // stage, and any other RewardType gives 0.
            int rewardAmount = 0;
            switch(rewardType)
            {
                case RewardType.Exp:
                    rewardAmount = CalcTotalMissionStepExpReward(stage);
                    break;
                case RewardType.Money:
                    rewardAmount = CalcTotalMissionStepMoneyReward(stage);
                    break;
                case RewardType.BlueSoul:
                    rewardAmount = 150;
                    break;
                default:
                    rewardAmount = 0;
                    break;
            }

            return rewardAmount;
        }

        ///<summary>经验值计算</summary>
        ///<param name="stage">关卡等级</param>
        public static int CalcTotalMissionStepExpReward(int stage)
        {
            // s is one above stage. The quadratic is computed in float, scaled by 0.42 and
            // rounded, and getCeilingInteger then lifts it to a multiple of 5. Stage 0 gives 0.09
            // + 35 + 60 = 95.09, times 0.42 about 39.94, which rounds to 40, already a multiple of
            // 5.
            int s = stage + 1;
            int a = CalcRoundedInteger((0.09f * s * s + 35 * s + 60) * 0.42f);

            return getCeilingInteger(a, 5);
        }

        /// <summary>
        /// 金钱计算
        /// </summary>
        public static int CalcTotalMissionStepMoneyReward(int stage)
        {
            int s = stage + 1;

            // s / 6 is integer division, so money rises by 120 every six stages: stages 0 to 4
            // give 840 and stage 5 gives 960.
            int money = 840 + s / 6 * 120;
            return money;
        }

        ///<summary>技能伤害计算</summary> 
        public static int CalcSkillDamage(int lv, int atk, int def)
        {
            // The defence share def / (def + weakenFactor) is taken off the attack, so defence
            // equal to the weakening factor halves the hit. At level 1 the factor is about 378.45,
            // so 1000 attack against 378 defence gives about 500. The Math.Max keeps every hit at
            // 1 or more.
            double weakenFactor = getWeakenFactorByLv(lv);

            int damage = CalcRoundedInteger(atk * (1 - (def / (def + weakenFactor))));
            return Math.Max(1, damage);
        }

        ///<summary>状态持续伤害计算</summary>
        ///<param name="sourcelv">施华state的角色or怪物等级</param>
        ///<param name="sourceAtk">施华state角色or怪物攻击力</param>
        ///<param name="targetDef">目标防御力</param>
        ///<param name="damageValue">目标状态持续期间被减少的HP值</param>
        public static int CalcStatusOverTimeDamage(int sourcelv, int sourceAtk, int targetDef, int damageValue)
        {
            // damageValue takes the attack slot, so status damage is reduced by the target's
            // defence through the same level curve, with the same floor of 1, as a skill hit.
            return CalcSkillDamage(sourcelv, damageValue, targetDef);
        }

        ///<summary>根据怪物等级计算出星级加强因子</summary>
        ///<param name="monsterLevel">怪物的等级</param>
        public static float CalcMonsterStarLevelFactor(int monsterLevel)
        {
            // Levels up to 16 keep a factor of 1. Above that it grows linearly, so level 115 gives
            // about 1.8.
            return 0.008080808f * Math.Max(monsterLevel - 16, 0) + 1;
        }

        ///<summary>根据怪物的星级加强因子计算怪物的真实星级</summary>
        ///<param name="factor">怪物的星级加强因子</param>
        ///<param name="minFactor">怪物星级加强因子的最小值</param>
        ///<param name="maxFactor">怪物星级加强因子的最大值</param>
        ///<param name="maxStarLevel">怪物的最大星级</param>
        public static int CalcMonsterStarLevel(float factor, float minFactor, float maxFactor, int maxStarLevel)
        {
            // Maps the factor linearly from the span minFactor to maxFactor onto star levels 1 to
            // maxStarLevel, rounds to nearest and keeps the result at 1 or more. Example: min 1.0,
            // max 1.8, factor 1.4 and maxStarLevel 5 give 4 * 0.4 / 0.8 + 1 = 3.
            return Math.Max(CalcRoundedInteger((maxStarLevel - 1) * (factor - minFactor) / (maxFactor - minFactor) + 1), 1);
        }

        ///<summary>宠物星级升级花费英雄之魂</summary>
        ///<param name="newStarLevel">新的星级</param>
        public static int CalcSoulOfHeroCostForPetStarLevelUpgrade(int newStarLevel)
        {
            // Star levels 1 to 4 cost 10, 20, 50 and 100. Every other value, including 0 and
            // negatives, costs 200.
            if (newStarLevel == 1)
            {
                return 10;
            }
            else if (newStarLevel == 2)
            {
                return 20;
            }
            else if (newStarLevel == 3)
            {
                return 50;
            }
            else if (newStarLevel == 4)
            {
                return 100;
            }
            else
            {
                return 200;
            }
        }

        ///<summary>宠物变更星级为變更到的星級花費英雄之魂</summary>
        /// <param name="newStarLevel">新的宠物星级</param>
        public static int CalcPetSwitchSoulOfHeroAmount(int newStarLevel)
        {
            // Star levels 1 and 2 cost 7 and 18. Every other value costs 30.
            if (newStarLevel == 1)
            {
                return 7;
            }
            else if (newStarLevel == 2)
            {
                return 18;
            }
            else if (newStarLevel == 3)
            {
                return 30;
            }
            else
            {
                return 30;
            }
        }

        ///<summary>武力值计算</summary>
        ///<param name="atk">攻击力</param>
        ///<param name="def">防御力</param>
        ///<param name="magicDef">魔防力</param>
        ///<param name="hp">生命值</param>
        ///<param name="criticalHit">暴击值</param>
        ///<param name="hitBack">反击值</param>
        ///<param name="dodge">闪避值</param>
        ///<param name="block">格挡值</param>
        ///<param name="lv">角色或者女神等级</param>
        public static int CalcForce(int atk, int def, int magicDef, int hp, int criticalHit, int hitBack, int dodge, int block, int lv)
        {
            // Each of the four ratings becomes a rate through CalcAttributeSwitchRate at the same
            // level. For non-negative ratings the rate is at least 0 and below 1.
            float criticalHitSwitchRate = CalcAttributeSwitchRate(criticalHit, lv);
            float hitBackSwitchRate = CalcAttributeSwitchRate(hitBack, lv);
            float dodgeSwitchRate = CalcAttributeSwitchRate(dodge, lv);
            float blockSwitchRate = CalcAttributeSwitchRate(block, lv);

            // Attack counts 5.1 per point, the mean of the two defences 8.8 and HP 1.5. The
            // critical and hit back rates add that many more attack-weighted points. Dodge adds
            // rate / (1 - rate) times the HP weight, block does the same with half its rate, and
            // the sum is divided by 5. Example with all rates at 0: atk 1000, def and magicDef 500
            // and hp 10000 give (5100 + 4400 + 15000) / 5 = 4900.
            double f = (atk * 5.1 + (def + magicDef) * 8.8 / 2 + hp * 1.5 + criticalHitSwitchRate * atk * 5.1 + hitBackSwitchRate * atk * 5.1 + dodgeSwitchRate / (1 - dodgeSwitchRate) * hp * 1.5 + blockSwitchRate / 2 / (1 - blockSwitchRate / 2) * hp * 1.5) / 5;

            return CalcRoundedInteger(f);
        }

        ///<summary>计算技能武力值</summary>
        ///<param name="requiredQualityLv">技能开启的品质</param>
        ///<param name="skillLv">技能现在的等级</param>
        public static int CalcSkillForce(int requiredQualityLv, int skillLv)
        {
            float f = 0;

            // Three bases by required quality (7 and up, 4 to 6, and below 4), each plus 90 per
            // skill level above 1. Quality 7 at skill level 3 gives 3930, and skill level 0 gives
            // 90 less than the base.
            if (requiredQualityLv >= 7)
            {
                f = 3750 + (skillLv - 1) * 90;
            }
            else if (requiredQualityLv >= 4)
            {
                f = 1950 + (skillLv - 1) * 90;
            }
            else
            {
                f = 150 + (skillLv - 1) * 90;
            }

            return (int)f;
        }

        /// <summary>
        /// 初始属性加入成长升星后的属性
        /// </summary>
        public static int CalcBaseAttributes(int initAttr, int level, int growthFactor, float starLevelFactor)
        {
            // Growth is added before the star factor is applied. Init 100, level 10, growth 5 and
            // factor 1.2 give 150 * 1.2 = 180.
            return CalcRoundedInteger((initAttr + level * growthFactor) * starLevelFactor);
        }

        ///<summary>增加天命需要的潜力</summary>
        ///<param name="nodeLevel">天命目标节点</param>
        ///<param name="galaxyUpgradeInterval">15或者25</param>
        public static int CalcPotentialCostForGalaxyLevel(int nodeLevel, int galaxyUpgradeInterval)
        {
            // The cost steps up by 2500 every galaxyUpgradeInterval nodes. With 15, nodes 1 to 15
            // cost 2500 and node 16 costs 5000; with 25, node 26 is the first to cost 5000.
            return (((nodeLevel - 1) / galaxyUpgradeInterval) + 1) * 2500;
        }

        ///<summary>女神武力值</summary>
        ///<param name="lv">女神等级</param>
        public static int CalcGoddessForce(int lv)
        {
            // (lv - 1) / 10 is integer division, so the multiplier jumps by 0.4 every ten levels
            // while the base grows by 537 per level. Level 1 gives 3617, and level 11 gives 8987 *
            // 1.4, about 12581.8, which rounds to 12582.
            return CalcRoundedInteger((3617 + (lv - 1) * 537) * ((lv - 1) / 10 * 0.4f + 1));
        }

        ///<summary>女神攻击值</summary>
        ///<param name="lv">女神等级</param>
        public static int CalcGoddessAttack(int lv)
        {
            // Plain integer arithmetic, so the rounding call leaves the value as it is: level 1
            // gives 2586, and each level adds 56.
            return CalcRoundedInteger(2586 + (lv - 1) * 56);
        }

        ///<summary>女神暴击值</summary>
        ///<param name="lv">女神等级</param>
        public static int CalcGoddessCriticalHit(int lv)
        {
            return 400 + 40 * (lv - 1);
        }

        ///<summary>女神暴击伤害</summary>
        ///<param name="lv">女神等级</param>
        public static float CalcGoddessCriticalHitDamage(int lv)
        {
            // Critical damage is 1.5 at level 1 and rises 0.01 per level, so level 11 gives 1.6.
            return 1.49f + lv * 0.01f;
        }

        ///<summary>角色暴击伤害</summary>
        public static float CalcCharacterCriticalHitDamage()
        {
            return 1.5f;
        }

        ///<summary>宠物暴击伤害</summary>
        public static float CalcPetCriticalHitDamage()
        {
            return 1.5f;
        }

        ///<summary>怪物暴击伤害</summary>
        public static float CalcMonsterCriticalHitDamage()
        {
            return 1.5f;
        }

        ///<summary>属性值转换率</summary>
        ///<param name="attributeVal">属性值(闪避值，暴击值，反击值，格挡值)</param>
        ///<param name="lv">属性值所属实体的等级</param>
        public static float CalcAttributeSwitchRate(int attributeVal, int lv)
        {
            // The rate is value / (value + 800 + 80 * lv). A value of 0 gives 0, a value equal to
            // 800 + 80 * lv gives 0.5, and the rate nears 1 as the value grows: level 10 with 1600
            // gives 1600 / 3200 = 0.5. The float cast comes first, so the division is not integer
            // division.
            return (float)attributeVal / (800 + lv * 80 + attributeVal);
        }

        ///<summary>金币最大兑换次数</summary>
        public static int CalcMaxExchangeMoneyTimes()
        {
            return 10;
        }

        ///<summary>信仰之力最大兑换次数</summary>
        public static int CalcMaxExchangeStrengthOfFaithTimes()
        {
            return 3;
        }

        ///<summary>兑换金币消耗努美之泪</summary>
        ///<param name="exchangeTimes">剩余几次兑换</param>
        public static int CalcCurrentExchangeMoneyCost(int exchangeTimes)
        {
            // Ten tears per count, capped at 50 from a count of 5 on. A count of 0 costs nothing.
            return Math.Min(10 * exchangeTimes, 50);
        }

        ///<summary>兑换信仰之力消耗幻魔果实</summary>
        ///<param name="exchangeTimes">剩余几次兑换</param>
        public static int CalcCurrentExchangeStrengthOfFaithCost(int exchangeTimes)
        {
            // A count of 0 costs 100, each further count adds 100, and the cost is capped at 500
            // from a count of 4 on.
            return Math.Min(100 * (exchangeTimes + 1), 500);
        }

        ///<summary>兑换金币结果值</summary>
        public static int CalcCurrentExchangeMoneyGain()
        {
            return 33521;
        }
        
        ///<summary>兑换金币双倍概率</summary>
        public static Dictionary<int, float> CalcExchangeMoneyDoubleInfo()
        {
            // A new dictionary is built on every call, so callers may change it without affecting
            // later calls. The three probabilities 0.88, 0.1 and 0.02 add up to 1.
            Dictionary<int, float> result = new Dictionary<int, float>();
            result.Add(1, 0.88f);
            result.Add(2, 0.1f);
            result.Add(10, 0.02f);

            return result;
        }

        ///<summary>竞技场对手的排名可向上浮动的数值</summary>
        ///<param name="challengerRanking">挑战者的排名</param>
        public static int CalcRankingOffsetOfArenaOpponents(int challengerRanking)
        {
            int ranking = challengerRanking;
            // Challenger ranks of 5 or better, including 0 and negatives, give an offset of 0, and
            // ranks 6 to 204 give 1.
            if (ranking <= 5)
            {
                return 0;
            }
            else if (ranking >= 6 && ranking <= 204)
            {
                return 1;
            }
            else if (ranking >= 205 && ranking <= 224)
            {
                // The offset ramps linearly from 1 up toward the next flat band: 205 gives 1 and
                // 224 gives 4.8, which rounds to 5. The ramps that follow work the same way from
                // 500, 1000, 2000 and 5000, each starting at the value of the flat band before it.
                return CalcRoundedInteger((ranking - 200) / 5.0F);
            }
            else if (ranking >= 225 && ranking <= 524)
            {
                return 5;
            }
            else if (ranking >= 525 && ranking <= 549)
            {
                // 525 gives 5, and 549 gives 9.8, which rounds to 10. (ranking - base) / 5 only
                // has fractions of .0, .2, .4, .6 or .8, so the ties-to-even rule of
                // CalcRoundedInteger never meets a tie in these ramps.
                return CalcRoundedInteger((ranking - 500) / 5.0F);
            }
            else if (ranking >= 550 && ranking <= 1049)
            {
                return 10;
            }
            else if (ranking >= 1050 && ranking <= 1099)
            {
                return CalcRoundedInteger((ranking - 1000) / 5.0F);
            }
            else if (ranking >= 1100 && ranking <= 2099)
            {
                return 20;
            }
            else if (ranking >= 2100 && ranking <= 2199)
            {
                return CalcRoundedInteger((ranking - 2000) / 5.0F);
            }
            else if (ranking >= 2200 && ranking <= 5249)
            {
                return 50;
            }
            else if (ranking >= 5250 && ranking <= 5499)
            {
                return CalcRoundedInteger((ranking - 5000) / 5.0F);
            }
            else
            {
                return 100;
            }
        }

        ///<summary>女神升级经验值</summary>
        ///<param name="level">现在的女神等级</param>
        public static int CalcLevelUpExpForGoddess(int level)
        {
            int result = 0;
            // Six quadratic bands by current level, each used below the next multiple of ten.
            // Level 0 needs 1100, level 9 needs 11900, and level 10 needs 25*100 + 28250 - 15450 =
            // 15300.
            if (level < 10)
            {
                result = 1100 + 300 * level + 100 * level * level;
            }
            else if (level < 20)
            {
                result = 25 * level * level + 2825 * level - 15450;
            }
            else if (level < 30)
            {
                result = 700 * level * level - 17600 * level + 160500;
            }
            else if (level < 40)
            {
                result = 1500 * level * level - 66500 * level + 915000;
            }
            else if (level < 50)
            {
                result = 2000 * level * level - 112000 * level + 1945400;
            }
            else
            {
                // From level 50 on: 4250*2500 - 419250*50 + 11908900 = 1571400 at level 50.
                result = 4250 * level * level - 419250 * level + 11908900;
            }

            return result;
        }

        ///<summary>使用努美之泪获得各个经验奖励倍数的行桓</summary>
        /// <returns>经验奖励倍数的行标（有些类似于数组下标，从0开始）</returns>
        public static int CalcUpgradeExpMultipleIndexByTearOfGoddess()
        {
            // Next(0, 100) returns 0 to 99. The weights add up to 100, so the running totals 47,
            // 70, 86, 94 and 100 split that range: 0 to 46 gives index 0, 47 to 69 index 1, 70 to
            // 85 index 2, 86 to 93 index 3 and 94 to 99 index 4.
            int randomNum = Utils.GetRandom().Next(0, 100);
            int[] multiplePCtArr = { 47, 23, 16, 8, 6 };
            int sum = 0;
            for (int i = 0; i < multiplePCtArr.Length; i++)
            {
                sum += multiplePCtArr[i];
                if (randomNum < sum)
                {
                    return i;
                }
            }

            // The loop returns for every number Next can give, so this line is reached only if the
            // weights summed to less than 100.
            return 0;
        }

        ///<summary>使用努美之泪获得的经验数量</summary>
        ///<param name="characterLevel">使用努美之泪产物人的等级</param>
        ///<param name="multipleIndex">CalcUpgradeExpMultipleIndexByTearOfGoddess()的返回值</param>
        public static int CalcExpGainedByTearOfGoddess(int characterLevel, int multipleIndex)
        {
            int baseExpForOwner;
            if (characterLevel <= 10)
            {
                // Base experience is flat up to level 10, adds 50 per level up to 42, and adds 150
                // per level from 43. The two higher formulas do not meet: level 42 gives 3550 and
                // level 43 gives 3800.
                baseExpForOwner = 1950;
            }
            else if (characterLevel < 43)
            {
                baseExpForOwner = 1950 + (characterLevel - 10) * 50;
            }
            else
            {
                baseExpForOwner = 3800 + (characterLevel - 43) * 150;
            }

            // The index from CalcUpgradeExpMultipleIndexByTearOfGoddess picks a multiplier from 1
            // to 5, and an index outside 0 to 4 throws IndexOutOfRangeException. Example: level 20
            // has a base of 1950 + 10 * 50 = 2450, and index 2 returns 7350.
            float[] expGainedMultiple = { 1, 2, 3, 4, 5 };
            return CalcRoundedInteger(baseExpForOwner * expGainedMultiple[multipleIndex]);
        }

        ///<summary>女神升级努美之泪花费</summary>
        public static int CalcGoddessUpgradeTearCost()
        {
            return 1;
        }

        ///<summary>奴隶产出产钱数</summary>
        ///<param name="slaveLv">奴隶的等级</param>
        public static int CalcTotalMoneyOutputFromSlave(int slaveLv)
        {
            return 35500 + slaveLv * 100;
        }

        ///<summary>白奴挂钩子花费</summary>
        ///<param name="slaveLv">奴隶的等级</param>
        public static int CalcGemCostForBleedSlaveWhite(int slaveLv)
        {
            // Output divided by 500 and rounded up: level 10 gives 36500 / 500 = 73 exactly, and
            // level 1 gives 35600 / 500 = 71.2, which rounds up to 72.
            return (int)(Math.Ceiling(CalcTotalMoneyOutputFromSlave(slaveLv) / 500.0));
        }

        ///<summary>根据玩家的战斗阵营判断攻击类型</summary>
        ///<param name="fightingMode">战斗阵营</param>
        public static AttackType CalcAttackTypeByFightingMode(FightingMode fightingMode)
        {
            // Cure and SpellAttack count as magic, and every other FightingMode value counts as
            // physical.
            if (fightingMode == FightingMode.Cure || fightingMode == FightingMode.SpellAttack)
            {
                return AttackType.MagicAttack;
            }
            else
            {
                return AttackType.PhysicalAttack;
            }
        }

        ///<summary>根据玩家的站位行桓获得所有可选战斗阵营列表</summary>
        ///<param name="formationRow">站位行桓</param>
        public static List<FightingMode> CalcFightingModesWithDefaultRow(FormationRow formationRow)
        {
            // Any FormationRow other than Front receives the second list. Each call returns a new
            // list, so callers may edit it freely.
            if (formationRow == FormationRow.Front)
            {
                return new List<FightingMode>() { FightingMode.MeleeAttack, FightingMode.Speed, FightingMode.Tank };
            }
            else
            {
                return new List<FightingMode>() { FightingMode.RangedAttack, FightingMode.SpellAttack, FightingMode.Cure };
            }
        }

        ///<summary>根据玩家的战斗阵营获得默认站位行桓</summary>
        ///<param name="fightingMode">战斗阵营</param>
        public static FormationRow CalcDefaultFormationRow(FightingMode fightingMode)
        {
            // Membership in the Front list decides the row, so a mode found in neither list also
            // lands in Back.
            if (CalcFightingModesWithDefaultRow(FormationRow.Front).Contains(fightingMode))
            {
                return FormationRow.Front;
            }
            else
            {
                return FormationRow.Back;
            }
        }
        
        ///<summary>不同前后排队伍排布顺序</summary>
        ///<param name="formationRow">战斗方的前后排</param>
        public static List<int> CalcFormationIndexPriority(FormationRow formationRow)
        {
            // Both orders hold the six indices 1 to 6. The front row tries 2, 1, 3 before 5, 4, 6,
            // and the back row puts the groups the other way round, with 2 or 5 first inside each
            // group.
            if (formationRow == FormationRow.Front)
            {
                return new List<int>() { 2, 1, 3, 5, 4, 6 };
            }
            else
            {
                return new List<int>() { 5, 4, 6, 2, 1, 3 };
            }
        }
        
        ///<summary>计算参加Vip金猪银猪赠送宝石数量</summary>
        public static int CalcVipEverydayRewardGem()
        {
            return 120;
        }

        ///<summary>充值的人民币换宝石的比率10:1</summary>
        public static int CalcChargePrice(int amount)
        {
            // Integer division drops any remainder, so 25 gives 2 and amounts under 10 give 0.
            return amount / 10;
        }

        ///<summary>根据充值人民币金额计算买到宝石的数量</summary>
        ///<param name="rmb">人民币数量</param>
        ///<param name="first">是否是首次充值</param>
        public static int CalcTopUpRmbConvertGem(int rmb, bool first)
        {
            if (rmb <= 0)
            {
                return 0;
            }
            else
            {
                // The base rate is 10 gems per unit, plus a bonus from the first-purchase table or
                // the regular table. Example: rmb 50 gives 500 base gems; the regular bonus is
                // ceil(500 / 20.0) = 25, for 525, and a first purchase adds 300, for 800.
                int gem = rmb * 10;
                return first ? gem + CalcTopUpAdditionGemFirst(rmb) : gem + CalcTopUpAdditionGem(rmb);
            }
        }
        
        ///<summary>首次计算充值人民币获赠宝石数量</summary>
        ///<param name="rmb">充值人民币</param>
        public static int CalcTopUpAdditionGemFirst(int rmb)
        {
            // A fixed bonus for each amount band, and 29 or less gets nothing. The band limits 29,
            // 90, 190, 300 and 600 match those in CalcTopUpAdditionGem.
            if (rmb <= 29)
            {
                return 0;
            }
            else if (rmb <= 90)
            {
                return 300;
            }
            else if (rmb <= 190)
            {
                return 80;
            }
            else if (rmb <= 300)
            {
                return 1980;
            }
            else if (rmb <= 600)
            {
                return 600;
            }
            else
            {
                return 6480;
            }
        }

        ///<summary>计算充值人民币获赠宝石数量</summary>
        ///<param name="rmb">充值人民币</param>
        public static int CalcTopUpAdditionGem(int rmb)
        {
            // The bonus is a fraction of the base gems for the band, rounded up: rmb 50 gives
            // ceil(500 / 20.0) = 25, and rmb 1000 gives 10000 / 4 = 2500. gem * 4 and gem * 15 are
            // integer products, computed before the double division.
            int gem = rmb * 10;
            if (rmb <= 29)
            {
                return 0;
            }
            else if (rmb <= 90)
            {
                return Convert.ToInt32(Math.Ceiling(gem / 20.0));
            }
            else if (rmb <= 190)
            {
                return Convert.ToInt32(Math.Ceiling(gem * 4 / 49.0));
            }
            else if (rmb <= 300)
            {
                return Convert.ToInt32(Math.Ceiling(gem * 4 / 33.0));
            }
            else if (rmb <= 600)
            {
                return Convert.ToInt32(Math.Ceiling(gem * 15 / 82.0));
            }
            else
            {
                return Convert.ToInt32(Math.Ceiling(gem / 4.0));
            }
        }

        ///<summary>免疫状态列表</summary>
        public static List<string> CalcSatanImmuneStatuses()
        {
            // A new list on every call, so callers may change it without affecting later calls.
            List<string> result = new List<string>();
            result.Add("Chaos");
            result.Add("Freeze");
            result.Add("Seal");
            result.Add("Sick");
            return result;
        }

        ///<summary>花费宝石购买活力值</summary>
        ///<param name="times">已购买次数</param> 
        public static int CalcBuyVitalityCostGem(int times)
        {
            // times arrives as the number already bought and becomes the number of this purchase.
            // With 0 bought the cost is 50, 1 to 3 cost 100, 4 to 6 cost 150, and 7 or more cost
            // 200. A negative count misses every band and costs 200.
            times++;
            if (times == 1)
            {
                return 50;
            }
            else if (times >= 2 && times <= 4)
            {
                return 100;
            }
            else if (times >= 5 && times <= 7)
            {
                return 150;
            }
            else
            {
                return 200;
            }
        }

        ///<summary>float类型的四舍五入取整</summary>
        ///<param name="floatNum">要计算出取整的数</param>
        public static int CalcRoundedInteger(float floatNum)
        {
            // Math.Round rounds ties to even by default, so 2.5 gives 2 and 3.5 gives 4, and the
            // float is widened to double for the call. Most formulas here round through these two
            // overloads, so changing the mode shifts results wherever a value lands exactly on .5.
            return (int)Math.Round(floatNum);
        }

        ///<summary>double类型的四舍五入取整</summary>
        ///<param name="doubleNum">要计算出取整的数</param>
        public static int CalcRoundedInteger(double doubleNum)
        {
            return (int)Math.Round(doubleNum);
        }

        ///<summary>怪物祭魂气场等级</summary>
        ///<param name="monsterLv">怪物等级</param>
        public static int CalcMonsterHallowPowerLv(int monsterLv)
        {
            // Integer division by ten, kept at 1 or more: level 35 gives 3, level 25 gives 2, and
            // every level below 25 gives 1.
            return Math.Max(1, (monsterLv - 5) / 10);
        }

        ///<summary>神的审判奖励魔化宝石</summary>
        ///<param name="damage">玩家/角色打出的伤害</param>
        public static int CalcGodTrialRewardExp(int damage)
        {
            if (damage <= 100000)
            {
                // The dividers grow by tier: 4, 6, 8, 9, 10. Each constant roughly continues the
                // tier before it; for example at 100000 the first tier gives 8750, and the
                // second also starts at 8750.
                return damage / 4 * 7/ 20;
            }
            else if (damage <= 158000)
            {
                return (25000 + (damage - 100000) / 6) * 7 / 20;
            }
            else if (damage <= 230000)
            {
                // Each band divides by its own divisor before the shared * 7 / 20, all in integer
                // arithmetic. Damage of 200000 gives 34667 + 5250 = 39917, times 7 is 279419, and
                // / 20 truncates that to 13970.
                return (34667 + (damage - 158000) / 8) * 7 / 20;
            }
            else if (damage <= 330000)
            {
                return (43667 + (damage - 230000) / 9) * 7 / 20;
            }
            else
            {
                return (54778 + (damage - 330000) / 10) * 7 / 20;
            }
        }
        
        ///<summary>神的审判奖励魔化宝石</summary>
        ///<param name="damage">玩家/角色打出的伤害</param>
        public static int CalcGodTrialRewardTear(int damage)
        {
            return 10;
        }

        ///<summary>英雄武力值hp增量</summary>
        ///<param name="starLevel">英雄的星级</param>
        ///<param name="hp">英雄的hp</param>
        public static int CalcHpCompoundNum(int starLevel, int hp)
        {
            return 6;
        }

        ///<summary>装备武力值</summary>
        ///<param name="equipmentLevel">装备强化等级</param>
        public static int CalcEquipmentForce(int equipmentLevel)
        {
            float f = 0;

            // Eight linear bands with slopes of 0.4, 0.8, 1.4, 1.5, 1.6, 1.7, 1.8 and 1.9 per
            // level. Each band starts where the one before it ends (2.4 at 5, 10.4 at 15, 24.4 at
            // 25, and so on), and the int cast truncates, so level 10 gives 6.4 and returns 6.
            if (equipmentLevel <= 5)
            {
                f = (float)(0.4 + (equipmentLevel * 0.4));
            }
            else if (equipmentLevel <= 15)
            {
                f = (float)(2.4 + (equipmentLevel - 5) * 0.8);
            }
            else if (equipmentLevel <= 25)
            {
                f = (float)(10.4 + (equipmentLevel - 15) * 1.4);
            }
            else if (equipmentLevel <= 35)
            {
                f = (float)(24.4 + (equipmentLevel - 25) * 1.5);
            }
            else if (equipmentLevel <= 45)
            {
                f = (float)(39.4 + (equipmentLevel - 35) * 1.6);
            }
            else if (equipmentLevel <= 55)
            {
                f = (float)(55.4 + (equipmentLevel - 45) * 1.7);
            }
            else if (equipmentLevel <= 65)
            {
                f = (float)(72.4 + (equipmentLevel - 55) * 1.8);
            }
            else
            {
                f = (float)(90.4 + (equipmentLevel - 65) * 1.9);
            }

            return (int)f;
        }

        ///<summary>计算grace值</summary>
        ///<param name="hallowPowerLv">祭魂气场等级</param>
        ///<param name="itemsCount">实际需要的祭魂数</param>
        ///<param name="upgradeItemsCount">一次升级祭魂带来的总数</param>
        public static int CalcHallowPowerForce(int hallowPowerLv, int itemsCount, int upgradeItemsCount)
        {
            // A negative level, or an upgradeItemsCount of zero, returns 0 before the division
            // below.
            if (hallowPowerLv < 0 || upgradeItemsCount == 0)
            {
                return 0;
            }

            // p is the completed fraction of the current level; adding 0.0f makes the division a
            // float division.
            float p = (itemsCount + 0.0f) / upgradeItemsCount;

            float f = 0;

            float one = 1;
            // Levels 0 up to hallowPowerLv - 1 each add their full weight, and the current level
            // adds its weight times p. The weight starts at 1 and grows by 0.48 after an even i
            // and 0.49 after an odd i. Example: level 2 with p = 0.5 adds 1, 1.48 and 1.97 * 0.5,
            // for a total of 3.465, which truncates to 3.
            for (int i = 0; i <= hallowPowerLv; i++)
            {
                if (i == hallowPowerLv)
                {
                    f += one * p;
                }
                else
                {
                    f += one;
                }

                if (i % 2 == 0)
                {
                    one += 0.48f;
                }
                else if (i % 2 == 1)
                {
                    one += 0.49f;
                }
            }

            return (int)f;
        }

        ///<summary>计算修为武力值</summary>
        ///<param name="divinity">修为值</param>
        public static int CalcDivinityForce(int divinity)
        {
            int rank = CalcDivinityRank(divinity);
            int level = CalcDivinityLevel(divinity);
            // rank * (rank - 1) / 2 * 155 grows with the completed ranks, and rank * (21 + level)
            // * level / 2 covers the levels inside the current rank, all in integer arithmetic
            // before the float assignment. Divinity 25 is rank 3, level 5: 3 * 155 + 3 * 130 / 2 =
            // 465 + 195 = 660.
            float f = (rank * (rank - 1) / 2) * 155 + rank * ((21 + level) * level) / 2;

            return (int)f;
        }

        ///<summary>计算神秘商店重置花费宝石</summary>
        ///<param name="times">神秘商店的重置次数</param>
        public static int CalcRefreshShopCostGem(int times)
        {
            // Resets 0 to 2 cost 20, and 3 and 4 cost 50. From 5 on the price starts at 100 and
            // adds 50 every five resets, so 9 costs 100 and 10 costs 150.
            if (times < 3)
            {
                return 20;
            }
            else if (times >= 3 && times < 5)
            {
                return 50;
            }
            else
            {
                return 100 + 50 * ((times - 5) / 5);
            }
        }

        ///<summary>计算竞技场商店重置花费的军功</summary>
        ///<param name="times">竞技场商店的重置次数</param>
        public static int CalcRefreshArenaShopCostExploit(int times)
        {
            // Resets 0 and 1 cost 20, 2 to 4 cost 50, and 5 or more cost 100. The titan and
            // sanctuary shop methods below use the same bands.
            if (times < 2)
            {
                return 20;
            }
            else if (times < 5)
            {
                return 50;
            }
            else
            {
                return 100;
            }
        }

        ///<summary>计算泰坦商店重置花费的功勋</summary>
        ///<param name="times">泰坦商店的重置次数</param>
        public static int CalcRefreshTitanShopCostFeat(int times)
        {
            if (times < 2)
            {
                return 20;
            }
            else if (times < 5)
            {
                return 50;
            }
            else
            {
                return 100;
            }
        }

        ///<summary>计算女神商店重置花费的功勋</summary>
        ///<param name="times">女神掉落商店的重置次数</param>
        public static int CalcRefreshSanctuaryShopCostSanctuaryPoint(int times)
        {
            if (times < 2)
            {
                return 20;
            }
            else if (times < 5)
            {
                return 50;
            }
            else
            {
                return 100;
            }
        }

        ///<summary>怪物邪逆值</summary>
        ///<param name="maxRage">怪物武力值对应的专用怒气值</param>
        public static int CalcMonsterInitialRage(int maxRage)
        {
            // Next's upper bound is exclusive, so the roll is a whole number of hundreds from 0 up
            // to maxRage / 100. maxRage 350 gives 0, 100, 200 or 300.
            return Utils.GetRandom().Next(0, (maxRage / 100) + 1) * 100;
        }

        ///<summary>签到分类对应签到规则</summary>
        /// <param name="classify">玩家的签到类型</param>
        public static int CalcSignInRule(int classify)
        {
            // Classifications 1, 2 and 4 map to rule 1, classifications 3 and 5 map to rule 2, and
            // any other value maps to 0.
            if(classify == 1)
            {
                return 1;
            }
            else if(classify == 2)
            {
                return 1;
            }
            else if(classify == 3)
            {
                return 2;
            }
            else if(classify == 4)
            {
                return 1;
            }
            else if(classify == 5)
            {
                return 2;
            }
            else
            {
                return 0;
            }
        }

        ///<summary>签到次数对应签到奖励规则</summary>
        ///<param name="time">玩家的签到次数</param>
        public static List<int> CalcSignInRewardRule(int time)
        {
            // Counts 1 to 3 get {3, 4, 5}, and every other count, including 0, gets all five
            // entries. A new list is returned on each call.
            if(time >= 1 && time <= 3)
            {
                return new List<int>{ 3, 4, 5};
            }
            else
            {
                return new List<int>{ 1, 2, 3, 4, 5 };
            }
        }

        ///<summary>VIP可签到的最高阶级</summary>
        public static int CalcSignInHighestClassify()
        {
            return 2;
        }

        ///<summary>恶魔之魂(星/紫)产出的数量</summary>
        ///<param name="type">恶魔之魂的种类</param>
        ///<param name="lv">恶魔之魂的等级</param>
        public static int CalcOutputDemonSoul(DemonSoulType type, int lv)
        {
            // Blue souls yield 10 per level, and any other DemonSoulType yields 50 per level.
            if(type == DemonSoulType.Blue)
            {
                return lv * 10;
            }
            else
            {
                return lv * 50;
            }
        }

        ///<summary>收集紫魔之魂(紫无阶级)产出的数量</summary>
        public static int CalcOutputPurple()
        {
            return 25;
        }

        /// <summary>贪婪恶魔产出恶魔之魂数量</summary>
        public static int CalcDemonSoulHarvestOutputSoulOfHero(int blueSoulTotalLv, int purpleSoulTotalLv)
        {
            // Six plus one for every five combined levels, truncated: totals of 7 and 5 give 6 +
            // 12 / 5 = 8.
            return  6+(blueSoulTotalLv + purpleSoulTotalLv) / 5;
        }

        ///<summary>获得泰坦止步时的金钱奖励</summary>
        ///<param name="index">泰坦的等级</param>
        public static int CalcTitanMoneyReward(int index)
        {
            if (index <= 0)
            {
                return 0;
            }
            else
            {
                // The base rises by 4480 per titan index from 20000, and the reward is drawn
                // within 10% either side of it. The + 1 is needed because Next excludes its upper
                // bound, so m + range can be drawn. Index 1 gives 18000 to 22000, and index 2 has
                // m = 24480 and range 2448.
                int m = 20000 + (index - 1) * 4480;
                int range = (int)(m * 0.1f);
                return Utils.GetRandom().Next(m - range, m + range + 1);
            }
        }

        ///<summary>获得泰坦止步时的军功奖励</summary>
        ///<param name="index">泰坦的等级</param>
        public static int CalcTitanFeatReward(int index)
        {
            // Only indices 3, 6, 9, 12 and 15 pay feats: 100, then 200, then 300 for each of the
            // last three. All other indices give 0.
            if (index == 3)
            {
                return 100;
            }
            else if (index == 6)
            {
                return 200;
            }
            else if (index == 9 || index == 12 || index == 15)
            {
                return 300;
            }

            return 0;
        }

        ///<summary>被击出局的时间</summary>
        public static int CalcConjureOutOfTime()
        {
            return 10;
        }

        ///<summary>海神挑战的冷却时间</summary>
        public static int CalcRefreshDragonTimes()
        {
            return 10;
        }

        /// <summary>计算奴隶的产能</summary>
        /// <param name="lv">奴隶的等级</param>
        public static float CalcSlaveProductMoney(int force, int lv)
        {
            //m=10000+跪族等级*1000
            int m = 10000 + lv * 1000;

            //N=m*（武力+800000)/800000/21600
            float N = m * ((force + 800000) / 800000f) / 21600f;

            // Example: level 0 with 0 force gives 10000 / 21600, about 0.46. Level 10 with 800000
            // force doubles the force term and gives 20000 * 2 / 21600, about 1.85.
            return N;
        }

        /// <summary>
        /// 玩家抢夺奴隶的得的比率
        /// </summary>
        public static float CalcRobSlaveMoneyRate()
        {
            return 0.3f;
        }

        ///<summary>计算额外攻击伤害</summary>
        ///<param name="damage">伤害值</param>
        ///<param name="range">第几次额外攻击</param>
        public static int CalcFinalDamage(int damage, int range)
        {
            // Range 1 or below keeps the full damage. Later hits multiply by 5 before the integer
            // division, so 900 damage gives 900, 500, 375 and 321, and then 300 for range 5 and
            // beyond.
            if (range <= 1)
            {
                return damage;
            }
            else if (range == 2)
            {
                return damage * 5 / 9;
            }
            else if (range == 3)
            {
                return damage * 5 / 12;
            }
            else if (range == 4)
            {
                return damage * 5 / 14;
            }
            else
            {
                return damage / 3;
            }
        }

        ///<summary>祭魂气场额外攻击之和</summary>
        ///<param name="lv">个人祭魂气场等级</param>
        public static int CalcHallowPowerExtraAttack(int lv)
        {
            // All eight hallow power bonuses in this group use (lv + 2) * 100, so level 0 gives
            // 200 and level 3 gives 500. The * 1 here leaves the value unchanged.
            return (lv + 2) * 1 * 100;
        }

        ///<summary>祭魂气场额外防御之和</summary>
        ///<param name="lv">个人祭魂气场等级</param>
        public static int CalcHallowPowerExtraDefense(int lv)
        {
            return (lv + 2) * 100;
        }

        ///<summary>祭魂气场额外HP之和</summary>
        ///<param name="lv">个人祭魂气场等级</param>
        public static int CalcHallowPowerExtraHp(int lv)
        {
            return (lv + 2) * 100;
        }

        ///<summary>祭魂气场额外魔防之和</summary>
        ///<param name="lv">个人祭魂气场等级</param>
        public static int CalcHallowPowerExtraMagicDefense(int lv)
        {
            return (lv + 2) * 100;
        }

        ///<summary>祭魂气场额外暴击值之和</summary>
        ///<param name="lv">个人祭魂气场等级</param>
        public static int CalcHallowPowerExtraCriticalHit(int lv)
        {
            return (lv + 2) * 100;
        }

        ///<summary>祭魂气场额外格挡值之和</summary>
        ///<param name="lv">个人祭魂气场等级</param>
        public static int CalcHallowPowerExtraBlock(int lv)
        {
            return (lv + 2) * 100;
        }

        ///<summary>祭魂气场额外反击值之和</summary>
        ///<param name="lv">个人祭魂气场等级</param>
        public static int CalcHallowPowerExtraHitBack(int lv)
        {
            return (lv + 2) * 100;
        }

        ///<summary>祭魂气场额外闪避值之和</summary>
        ///<param name="lv">个人祭魂气场等级</param>
        public static int CalcHallowPowerExtraDodge(int lv)
        {
            return (lv + 2) * 100;
        }

        ///<summary>最大活力值</summary>
        ///<param name="lv">玩家等级</param>
        public static int CalcMaxVitality(int lv)
        {
            // Level 1 gives 15, each level adds 3, and the cap of 120 is reached at level 36.
            return Math.Min(15 + (lv - 1) * 3, 120);
        }

        ///<summary>升级后恢复的活力</summary>
        ///<param name="lv">玩家等级</param>
        public static int CalcRecoverVitalityWhenUpgrade(int lv)
        {
            return 6;
        }

        ///<summary>计算玩家连胜次数得到的奖励</summary>
        ///<param name="winningStreak">玩家现在的连胜次数</param>
        public static int CalcArenaWinningStreakRewardTimes(int winningStreak)
        {
            // One step per three wins, truncated. The step count is then multiplied by 1.05 raised
            // to that count, and the result is truncated again. A streak of 9 gives 3 * 1.157625,
            // about 3.47, returned as 3; a streak of 30 gives 10 * 1.629, returned as 16; streaks
            // under 3 give 0.
            int result = winningStreak / 3;
            if (result <= 0)
            {
                return 0;
            }
            else
            {
                return (int)(result * Math.Pow(1.05, result));
            }
        }

        ///<summary>根据玩家排名计算子夜槐奖励</summary>
        ///<param name="rank">玩家的排名</param>
        public static int CalcAddSanctuaryPointByRank(int rank)
        {
            if (rank <= 0)
            {
                return 0;
            }
            if (rank <= 7)
            {
                //50,48,46,44,42,40,38
                return 52 - rank * 2;
            }
            else if(rank <= 10)
            {
                //37,36,35
                return 38 - (rank - 7);
            }
            else if(rank <=50)
            {
                //34,33,32,31
                return 35 - ((rank - 1) / 10);
            }
            else if (rank <= 70)
            {
                // From rank 51 the reward is a flat value per band, falling to 10 by rank 10000.
                // Any rank beyond 10000 returns 0, like ranks of 0 or below.
                return 30;
            }
            else if (rank <= 100)
            {
                return 29;
            }
            else if (rank <= 200)
            {
                return 28;
            }
            else if (rank <= 300)
            {
                return 27;
            }
            else if (rank <= 400)
            {
                return 26;
            }
            else if (rank <= 500)
            {
                return 23;
            }
            else if (rank <= 700)
            {
                return 20;
            }
            else if (rank <= 1000)
            {
                return 17;
            }
            else if (rank <= 2000)
            {
                return 15;
            }
            else if (rank <= 3000)
            {
                return 14;
            }
            else if (rank <= 4000)
            {
                return 13;
            }
            else if (rank <= 5000)
            {
                return 12;
            }
            else if (rank <= 7000)
            {
                return 11;
            }
            else if (rank <= 10000)
            {
                return 10;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 获得的探宝经验
        /// </summary>
        public static int CalcExploreRewardExp(int exploreExp, int multiple)
        {
            // The level comes from CalcExploreLevel. The base is 89 times 1 + (level - 1) / 2,
            // truncated, so level 1 gives 89, level 2 gives 133 and level 3 gives 178.
            int exploreLv = CalcExploreLevel(exploreExp);
            int baseExp = (int)(89 * (1+(exploreLv-1)/2f));
            // Next(-10, 10) excludes 10, so the adjustment runs from -10% to +9%. Example: level
            // 3, range 5 and multiple 2 give 178 * 1.05 * 2 = 373.8, returned as 373.
            int range = Utils.GetRandom().Next(-10, 10);
            return (int)(baseExp * (1 + range /100f) * multiple);
        }

        ///<summary>探宝经验值变为探宝等级，把等级之后剩余经验值返回</summary>
        ///<param name="exploreExp">探宝的经验值</param>
        public static int CalcRemainingExploreExp(int exploreExp)
        {
            // Walks the levels like CalcExploreLevel, subtracting 10, 20, 30 and so on while
            // enough experience remains, and returns what is left. The two loops must stay
            // identical so that level and remainder agree. 35 experience pays 10 and then 20,
            // reaching level 3 with 5 left.
            int curLv = 1;
            int needExp = CalcExploreExpPerLevel(curLv);
            while(needExp <= exploreExp)
            {
                exploreExp -= needExp;
                curLv++;
                needExp = CalcExploreExpPerLevel(curLv);
            }
            return exploreExp;
        }

        /// <summary>
        /// 探宝经验值变为探宝等级
        /// </summary>
        public static int CalcExploreLevel(int exploreExp)
        {
            // Returns the level reached by the same walk: 35 gives 3, and anything under 10,
            // including negatives, stays at level 1.
            int curLv = 1;
            int needExp = CalcExploreExpPerLevel(curLv);
            while (needExp <= exploreExp)
            {
                exploreExp -= needExp;
                curLv++;
                needExp = CalcExploreExpPerLevel(curLv);
            }
            return curLv;
        }

        /// <summary>
        /// 每级探宝升级经验
        /// </summary>
        public static int CalcExploreExpPerLevel(int exploreLevel)
        {
            // Each level needs ten times its own number, so getting from level 1 to level n takes
            // 10 * n * (n - 1) / 2 in all; level 3 needs 30.
            return exploreLevel * 10;
        }

        /// <summary>
        /// 探宝收获暴击倍数
        /// </summary>
        public static int CalcExploreCritcalMultiple()
        {
            // multiple and multiplePCt are read in parallel and must keep the same length. The
            // weights sum to 1000 against Next(0, 1000): 0 to 639 gives 1, 640 to 839 gives 2, 840
            // to 994 gives 4, and 995 to 999 gives 10. That is 64%, 20%, 15.5% and 0.5%.
            int[] multiple = { 1, 2, 4, 10 };
            int[] multiplePCt = { 640, 200, 155, 5 };
            int randomNum = Utils.GetRandom().Next(0, 1000);
            int sum = 0;
            for (int i = 0; i < multiplePCt.Length; i++)
            {
                sum += multiplePCt[i];
                if (randomNum < sum)
                {
                    return multiple[i];
                }
            }

            // Reached only if the weights summed to less than 1000.
            return multiple[0];
        }

        /// <summary>
        /// 获得一次挖宝消耗的探宝值
        /// </summary>
        public static int CalcPerExploreExp()
        {
            return 2;
        }
        
        ///<summary>获取整百</summary>
        ///<param name="num">要进行取值的整数</param>
        ///<param name="mod">取整的百位</param>
        private static int getCeilingInteger(int num, int mod)
        {
            // This rounds up to a multiple of mod, not to hundreds. For example 41 with mod 5
            // gives 45, and 40 stays 40. Because integer division truncates toward zero, a num
            // from 2 - mod up to 0 gives mod, so 0 with mod 5 gives 5.
            return ((num - 1) / mod + 1) * mod;
        }
        
        ///<summary>属性弱化计算公式因子</summary>
        ///<param name="lv">攻击方角色或者怪物的等级</param>
        private static double getWeakenFactorByLv(int lv)
        {
            // Grows almost linearly with level: level 1 gives about 378.45 and level 100 about
            // 24982. CalcSkillDamage adds this factor to defence in the denominator, so the higher
            // the attacker's level, the smaller the share a fixed defence absorbs.
            return 0.0003789445571 * Math.Pow(lv, 2) + 248.4870497 * lv + 129.9659327;
        }
    }
}
