/*
 * Holds the client's user-facing Chinese text as compile-time string constants, grouped by game
 * feature: stat and currency names, reward and bonus lines, notification banners, tutorial
 * prompts, login and resource-update progress, tooltips, VIP perks and assorted labels. The class
 * holds no state and no logic. Callers either read a constant directly or pass it to
 * string.Format, where each {n} is a positional slot the caller must fill and {n:fmt} applies a
 * .NET numeric format. A placeholder index at or beyond the number of supplied arguments makes
 * string.Format throw FormatException, extra arguments are ignored, and a null argument becomes an
 * empty string. Because the members are const, their values are copied into every compiled call
 * site, so changing a text requires rebuilding each assembly that reads it. Several constants hold
 * identical text, and editing one leaves the others unchanged.
 */
namespace SolriVio.Client.Olympus
{
	/// <summary>
	/// 字符串表
	/// </summary>
	public static class StringTable
	{
		#region 特殊符号
		/// <summary>
		/// The short stat nouns here reappear, spelled the same, inside the ST_ADD_* bonus formats
		/// further down. The stat wording therefore lives in two places, and renaming a stat means
		/// editing both.
		/// </summary>
		public const string ST_HP															= "生命";
		public const string ST_ATK															= "物攻";
		/// <summary>
		/// ST_ATK_FULL and ST_MAGIC_ATK_FULL are the long forms of ST_ATK and ST_MAGIC_ATK. Short
		/// and long forms are independent constants, so changing one form does not change the
		/// other.
		/// </summary>
		public const string ST_ATK_FULL														= "物理攻击";
		public const string ST_DEF															= "物防";
		public const string ST_SPEED														= "先攻";
		public const string ST_CRITICAL_HIT													= "暴击";
		public const string ST_HITBACK														= "反击";
		public const string ST_BLOCK														= "格挡";
		public const string ST_DODGE														= "闪避";
		public const string ST_MAGIC_ATK													= "魔攻";
		public const string ST_MAGIC_DEF													= "魔防";
		public const string ST_MAGIC_ATK_FULL												= "魔法攻击";

		public const string ST_REWARD														= "奖励";
		public const string ST_MONEY														= "金钱";
		public const string ST_EXP															= "经验";
		public const string ST_GEM															= "钻石";
		public const string ST_HONOR														= "荣誉";
		/// <summary>
		/// ST_HONOR_DISPLAY_NAME wraps its single argument in the "■ … ■" frame that most
		/// notification banners in this class also use: "ABC" becomes "■ ABC ■".
		/// </summary>
		public const string ST_HONOR_DISPLAY_NAME											= "■ {0} ■";
		public const string ST_TEAR_OF_GODDESS												= "女神之泪";
		public const string ST_SOUL_OF_HERO													= "星魂";
		public const string ST_FORCE														= "战力";
		/// <summary>
		/// ST_LV has no placeholder and ends with a dot, so the level number has to be appended by
		/// concatenation. ST_SKILL_LEVEL and ST_GODDESS_LEVEL carry their own "{0}" instead, and
		/// ST_GODDESS_LEVEL adds a space after the dot.
		/// </summary>
		public const string ST_LV															= "Lv.";

		/// <summary>
		/// ST_SINGLE and ST_GROUP are a paired single and group label, while ST_PASSIVE and
		/// ST_POTENTIAL are standalone nouns with no slot.
		/// </summary>
		public const string ST_SINGLE														= "单体";
		public const string ST_GROUP														= "群体";
		public const string ST_PASSIVE														= "被动技能";
		public const string ST_POTENTIAL													= "潜能";

		public const string ST_BLUE_SOUL													= "战魂";
		public const string ST_STRENGTH_OF_FAITH											= "星石";
		public const string ST_VITALITY														= "体力";

		public const string ST_CHARACTER_ATK												= "主角物攻";
		public const string ST_CHARACTER_MAGIC_ATK											= "主角魔攻";
		public const string ST_QUALITY														= "品质";

		/// <summary>
		/// ST_WAN is the unit character for ten thousand, and ST_NUMBERS_THOUSAND near the end is
		/// the one for a thousand. They hold only the unit character; nothing in this class scales
		/// a number.
		/// </summary>
		public const string ST_WAN															= "万";
		public const string ST_REMAIN														= "现有";
		public const string ST_CURRENT														= "当前";
		public const string ST_FREE															= "免费";
		public const string ST_OWN															= "拥有";
		/// <summary>
		/// ST_FREE_TIMES takes a count and puts it mid-phrase: 3 gives "可免费3次".
		/// </summary>
		public const string ST_FREE_TIMES													= "可免费{0}次";
		/// <summary>
		/// ST_FREE_TIMES_2 has the denominator 10 written into the text and takes only the
		/// numerator: 3 gives "3/10". A different cap needs a format with two slots, such as
		/// ST_FIRST_BIAS_SECOND.
		/// </summary>
		public const string ST_FREE_TIMES_2													= "{0}/10";
		/// <summary>
		/// ST_FREE_AFTER puts its argument before the phrase, followed by a space. string.Format
		/// inserts the argument's string form as is, so any clock formatting, for example through
		/// ST_CLOCK_HOURS_SECONDS, must be applied beforehand.
		/// </summary>
		public const string ST_FREE_AFTER													= "{0} 后免费";
		public const string ST_FREE_TIMES_USED_UP											= "今日免费次数已用完";
		public const string ST_ONCE															= "一次";

		/// <summary>
		/// ST_SPACE and the punctuation constants below are bare fragments meant for concatenation.
		/// ST_COLON is the full-width colon. ST_PARENTHESES_LEFT and ST_PARENTHESES_RIGHT are
		/// ASCII, so they differ from the full-width parentheses in ST_GALAXY_ACTIVE.
		/// </summary>
		public const string ST_SPACE														= " ";
		public const string ST_COLON														= "：";
		public const string ST_PARENTHESES_LEFT												= "(";
		public const string ST_PARENTHESES_RIGHT											= ")";
		public const string ST_MAX_LEVEL													= "强化上限";
		public const string ST_TEAM															= "全队";
		/// <summary>
		/// ST_SOUL_OF joins a fixed noun and its argument with a middle dot flanked by spaces.
		/// ST_POINT holds that same " · " separator on its own, and ST_CONJURE_OUTPUT_SOUL_OF_HERO
		/// is this same text wrapped in full-width brackets.
		/// </summary>
		public const string ST_SOUL_OF														= "星魂 · {0}";
		public const string ST_LEFT_BRACKET													= "【";
		public const string ST_RIGHT_BRACKET												= "】";
		public const string ST_PLUS															= "+";
		public const string ST_MINUS														= "-";
		/// <summary>
		/// ST_PERCENT appends a literal percent sign after the value and does not scale it: 25
		/// gives "25%", but 0.25 gives "0.25%". Only a "%" inside a custom numeric format, as in
		/// ST_IS_DOWNLOADING_BUNDLES, multiplies the value by 100.
		/// </summary>
		public const string ST_PERCENT														= "{0}%";
		/// <summary>
		/// ST_CURRENT_MONEY uses an ASCII colon, unlike ST_COLON. ST_CURRENT_GEM wraps its count in
		/// the same full-width brackets that ST_LEFT_BRACKET and ST_RIGHT_BRACKET hold.
		/// </summary>
		public const string ST_CURRENT_MONEY												= "当前金币:{0}";
		public const string ST_CURRENT_GEM													= "【现有 {0}】";
		/// <summary>
		/// ST_CHAR_ENTER is a bare line feed with no carriage return. It is the same break that
		/// many multi-line strings here embed as "\n".
		/// </summary>
		public const string ST_CHAR_ENTER													= "\n";
		/// <summary>
		/// ST_HOUR formats a per-hour rate: 120 gives "120/小时".
		/// </summary>
		public const string ST_HOUR															= "{0}/小时";
		// 召唤
		public const string ST_CONJURE														= "召唤";
		/// <summary>
		/// In the conjure outputs, soul shards appear bracketed with a middle dot, a hero appears
		/// as the bare argument through the pass-through "{0}", and an item appears in full-width
		/// brackets.
		/// </summary>
		public const string ST_CONJURE_OUTPUT_SOUL_OF_HERO									= "【星魂 · {0}】";
		public const string ST_CONJURE_OUTPUT_HERO											= "{0}";
		/// <summary>
		/// This format uses {1} twice, so one argument fills both mentions. With (10, "X"), the
		/// first line reads "…10个【星魂 · X】" and "【星魂 · X】" appears again after the line break. Fewer
		/// than two arguments makes string.Format throw.
		/// </summary>
		public const string ST_CONJURE_OUTPUT_CONVERTED_SOUL_OF_HERO						= "已拥有此英雄啦，将转换为{0}个【星魂 · {1}】\n【星魂 · {1}】可用于英雄升星";
		public const string ST_CONJURE_OUTPUT_FAITH											= "星石";
		public const string ST_CONJURE_OUTPUT_Item											= "【{0}】";
		public const string ST_CONJURE_OUTPUT_MONEY											= "金钱";
		/// <summary>
		/// The two "_HIGHEST" formats take the remaining number of draws before a guaranteed
		/// result. The "_OUTPUT" pair that follows has no slot and is fixed text for the draw where
		/// the guarantee applies.
		/// </summary>
		public const string ST_CONJURE_OUTPUT_COMMON_HIGHEST								= "召唤{0}次后必得蓝色物品";
		public const string ST_CONJURE_OUTPUT_GEM_HIGHEST									= "召唤{0}次后必得2-3星英雄";
		public const string ST_CONJURE_OUTPUT_COMMON_HIGHEST_OUTPUT							= "本次召唤必得蓝色物品";
		public const string ST_CONJURE_OUTPUT_GEM_HIGHEST_OUTPUT							= "本次召唤必得2-3星英雄";

		// 任务奖励
		public const string ST_REWARD_EXP													= "经验{0}点";
		/// <summary>
		/// Each reward line takes the amount in {0}. ST_REWARD_MONEY has no trailing unit word,
		/// unlike the experience, gem and soul-power lines. ST_REWARD_ADD joins two already
		/// formatted parts with " + ": ("经验100点", "金钱50") gives "经验100点 + 金钱50".
		/// </summary>
		public const string ST_REWARD_GEM													= "钻石{0}点";
		public const string ST_REWARD_MONEY													= "金钱{0}";
		public const string ST_REWARD_DEMON_SOUL											= "魂力{0}点";
		public const string ST_REWARD_STRENGTH_OF_FAITH										= "星石{0}个";
		public const string ST_REWARD_ADD													= "{0} + {1}";
		public const string ST_REWARD_GAIN													= "领取";
		public const string ST_REWARD_CHECK													= "查看";
		public const string ST_REWARD_GO_TO													= "前往";
		// 装备加成
		public const string ST_ADD_ATTACK													= "物攻 +{0}";
		/// <summary>
		/// The "+" in each bonus format is part of the text, so it always appears before the value:
		/// a value of -5 gives "魔攻 +-5". ST_ADD_ATK uses the generic attack noun, while
		/// ST_ADD_ATTACK uses 物攻.
		/// </summary>
		public const string ST_ADD_MAGIC_ATK												= "魔攻 +{0}";
		public const string ST_ADD_DEFENSE													= "物防 +{0}";
		public const string ST_ADD_HP														= "生命 +{0}";
		public const string ST_ADD_SPEED													= "先攻 +{0}";
		public const string ST_ADD_MAGIC_DEF												= "魔防 +{0}";
		public const string ST_ADD_CRITICAL_HIT												= "暴击 +{0}";
		public const string ST_ADD_BLOCK													= "格挡 +{0}";
		public const string ST_ADD_HIT_BACK													= "反击 +{0}";
		public const string ST_ADD_DODGE													= "闪避 +{0}";
		public const string ST_ADD_ATK														= "攻击 +{0}";

		//竞技场
		public const string ST_ARENA_GUARD													= "竞技场守卫";
		/// <summary>
		/// ST_ARENA_All_TIMES takes the remaining count, then the maximum: (3, 5) gives
		/// "今日还可挑战3/5次". ST_ARENA_BUY_TIMES takes only the gem price.
		/// </summary>
		public const string ST_ARENA_All_TIMES												= "今日还可挑战{0}/{1}次";
		public const string ST_ARENA_GUARD_CHALLENGE										= "竞技场守卫未挑战";
		public const string ST_ARENA_BUY_TIMES												= "挑战次数不足，消耗{0}钻石购买一次挑战机会？";
		
		//冠军之战
		public const string ST_SANCTUARY_NOT_RANKING										= "还没有冠军之战的排名";
		/// <summary>
		/// ST_SANCTUARY_ROUND and ST_SANCTUARY_TEAM wrap an ordinal: 2 gives "第2战" and "第2队".
		/// </summary>
		public const string ST_SANCTUARY_ROUND												= "第{0}战";
		public const string ST_SANCTUARY_TEAM												= "第{0}队";
		public const string ST_SANCTUARY_WIN												= "胜";
		public const string ST_SANCTUARY_LOSE												= "负";
		public const string ST_SANCTUARY_COOLING											= "■ 冠军之战挑战冷却中 ■";
		public const string ST_SANCTUARY_COMBATING											= "冠军之战战斗中";
		public const string ST_SANCTUARY_FORMATION_ERROR									= "布阵信息有误";

		//奴隶
		public const string ST_SLAVE_UNLOCK_LEVEL											= "Lv.{0}开启";
		/// <summary>
		/// This format combines bracketed hex color tags with three fields formatted as "00": (1,
		/// 5, 9) gives "…[00ff00]01:05:09[-]". "00" sets a minimum of two digits, not a maximum, so
		/// 123 hours prints as "123". Square brackets are not format syntax, so they pass through
		/// string.Format unchanged.
		/// </summary>
		public const string ST_SLAVE_REMAINING_SERVICE_TIME									= "[fff5af]奴役时间[-] [00ff00]{0:00}:{1:00}:{2:00}[-]";

		// 副本界面
		public const string ST_IS_DEFENDING													= "[808080]守卫中[-]";
		/// <summary>
		/// These status labels carry their own color tags and have no placeholder, so they can be
		/// shown without string.Format.
		/// </summary>
		public const string ST_IN_FORMATION													= "[ffc800]已上阵[-]";
		public const string ST_DEAD															= "[ffc800]已阵亡[-]";
		/// <summary>
		/// ST_MISSION_UNLOCK_LEVEL is ST_SLAVE_UNLOCK_LEVEL with a line break before "开启": 10 gives
		/// "Lv.10\n开启".
		/// </summary>
		public const string ST_MISSION_UNLOCK_LEVEL											= "Lv.{0}\n开启";
		/// <summary>
		/// ST_MISSION_CAPTION takes a name and a level range: ("A", 10, 15) gives "[fff5af]A[-]
		/// [6699ff]【Lv.10-15】[-]". ST_ELITEMISSION_CAPTION takes only the name and adds a fixed
		/// 【精英】 suffix.
		/// </summary>
		public const string ST_MISSION_CAPTION												= "[fff5af]{0}[-] [6699ff]【Lv.{1}-{2}】[-]";
		public const string ST_ELITEMISSION_CAPTION											= "[fff5af]{0}[-] 【精英】";
		public const string ST_MISSION_COMPLETED											= "----★";
		/// <summary>
		/// ST_FIRST_ENTER_SECOND puts two values on separate lines. ST_FIRST_ENTER gives one value
		/// followed by a line feed, so any text appended after it starts on the next line.
		/// </summary>
		public const string ST_FIRST_ENTER_SECOND											= "{0}\n{1}";
		public const string ST_FIRST_ENTER													= "{0}\n";
		public const string ST_FIRST_BIAS_SECOND											= "{0}/{1}";
		/// <summary>
		/// ST_GODDESS_MULTIPLE puts a lowercase x directly before the value: 2 gives "x2".
		/// </summary>
		public const string ST_GODDESS_MULTIPLE												= "x{0}";
		/// <summary>
		/// The clock formats pad each field to at least two digits: (1, 5, 9) gives "01:05:09".
		/// ST_CLOCK_MINUTES_SECONDS and ST_CLOCK_HOURS_MINUTES hold identical text, so which units
		/// appear depends only on the arguments passed.
		/// </summary>
		public const string ST_CLOCK_HOURS_SECONDS											= "{0:00}:{1:00}:{2:00}";
		public const string ST_CLOCK_MINUTES_SECONDS										= "{0:00}:{1:00}";
		public const string ST_CLOCK_HOURS_MINUTES											= "{0:00}:{1:00}";
		public const string ST_BUY_VITALITY_SUCCESSFUL                                      = "成功购买{0}点体力";
		public const string ST_TRIALSITE_COOLING_PROMPT                                     = "{0}";
		/// <summary>
		/// ST_CLEAN_UP_RESULT puts the stage name in corner brackets and the count after it: ("X",
		/// 5) gives "扫荡『X』5次".
		/// </summary>
		public const string ST_CLEAN_UP_RESULT                                              = "扫荡『{0}』{1}次";

		public const string ST_GALAXY_LEVEL_RANGE											= "【LV.{0}-{1}】";
		/// <summary>
		/// ST_GALAXY_UNLOCK_PROMPT places {1} and {2} back to back with no separator, so any
		/// spacing between them has to come from the arguments. ST_GALAXY_ACTIVE and
		/// ST_GALAXY_INACTIVE are full-width parenthesised phrases.
		/// </summary>
		public const string ST_GALAXY_UNLOCK_PROMPT											= "LV.{0} {1}{2}";
		public const string ST_GALAXY_ACTIVE												= "（已激活）";
		public const string ST_GALAXY_INACTIVE												= "（未激活）";
		/// <summary>
		/// ST_GALAXY_ATTR_INT shows a base value followed by a colored bonus: (100, 20) gives
		/// "100[00FF00]+20[-]". ST_HALLOWPOWER_ATTR_INT holds the same text as a separate constant.
		/// </summary>
		public const string ST_GALAXY_ATTR_INT												= "{0}[00FF00]+{1}[-]";

		public const string ST_POINT														= " · ";
		/// <summary>
		/// ST_HONOR_VALUE takes the current value, then the required value: (30, 100) gives "荣誉值
		/// 30/100".
		/// </summary>
		public const string ST_HONOR_VALUE													= "荣誉值 {0}/{1}";

		// 技能描述
		public const string ST_SKILL_PHY_DAMAGE												= "物理伤害 {0}";
		/// <summary>
		/// Each damage line puts a space before its value. ST_SKILL_PASSIVE_DAMAGE has no damage
		/// noun, only "增加 {0}".
		/// </summary>
		public const string ST_SKILL_MAGIC_DAMAGE											= "魔法伤害 {0}";
		public const string ST_SKILL_PHY_DAMAGE_ADD											= "物理伤害增加 {0}";
		public const string ST_SKILL_MAGIC_DAMAGE_ADD										= "魔法伤害增加 {0}";
		public const string ST_SKILL_CURE_DAMAGE											= "治疗强度 {0}";
		public const string ST_SKILL_PASSIVE_DAMAGE											= "增加 {0}";

		// 星魂来源
		public const string ST_MY_CHARACTER_SOUL_GET_TIPS									= "完成【练级达人】支线任务\n可获得该星魂";
		/// <summary>
		/// These soul-related tips are fixed text. ST_MY_CHARACTER_SOUL_GET_TIPS, just above, is
		/// split across two lines by "\n".
		/// </summary>
		public const string ST_SOUL_OF_HERO_NOT_ENOUGH										= "星魂不足";
		public const string ST_HERO_SOUL_GET_TIPS											= "该英雄无法通过精英副本获得";

		#endregion

		#region System_Global_Tip
		/// <summary>
		/// 系统通知
		/// </summary>
		public const string ST_NOTIFY_CREATE_AND_LOGIN_FAILED								= "■ 创建角色失败 ■";
		/// <summary>
		/// Most notification banners open with "■ " and close with " ■". Some add a second,
		/// unframed line after "\n", as ST_NOTIFY_EQUIPMAT_NOT_ENOUGH does.
		/// </summary>
		public const string ST_NOTIFY_DUPLICATED_NAME										= "■ 此名称已被使用 ■";
		public const string ST_NOTIFY_MISS_ACCOUNT											= "■ 没有帐号是无法进入游戏滴 ■";
		public const string ST_NOTIFY_MISS_PASSWORD											= "■ 没有密码也是无法进入游戏滴 ■";
		public const string ST_NOTIFY_SERVER_NOT_OPENED										= "■ 服务器暂未开放，请稍后登录 ■";
		public const string ST_NOTIFY_CHARACTER_FROZEN										= "■ 此角色被冻结，登录失败 ■";
		public const string ST_NOTIFY_LOGIN_FAILED											= "■ 登录失败 ■";
		public const string ST_NOTIFY_TIMES_NOT_ENOUGH										= "■ 剩余挑战次数不足 ■";
		public const string ST_NOTIFY_EQUIPMAT_NOT_ENOUGH									= "■ 升阶材料不够啦 ■\n亲可以通关普通副本获得材料哈";
		public const string ST_NOTIFY_COMPOSEMAT_NOT_ENOUGH									= "■ 合成材料不足 ■";
		/// <summary>
		/// ST_NOTIFY_ITEM_NOT_ENOUGH and ST_NOTIFY_RESOURCE_LACKING both hold "{0}不足": "星石" gives
		/// "星石不足", and a null argument gives just "不足".
		/// </summary>
		public const string ST_NOTIFY_ITEM_NOT_ENOUGH										= "{0}不足";
		public const string ST_NOTIFY_DIVINITY_REACH_MAX_LEVEL								= "■ 星座等级已达到上限啦 ■";
		public const string ST_NOTIFY_DIVINITY_NOT_HIGHER_STAR_LEVEL						= "■ 星座阶数不能超过角色星级 ■";
		public const string ST_NOTIFY_CHALLENGE_OPPONENTS_SHOULD_REFRESH					= "■ 新的一天已到来，挑战对手将在下次进入试炼场时自动刷新 ■";
		public const string ST_NOTIFY_REACH_MAX_LEVEL										= "■ 此装备已强化至极限 ■\n通过升阶才能突破极限哈";
		public const string ST_NOTIFY_REACH_CHARACTER_LEVEL									= "■ 强化等级不能够超过角色等级呀";
		public const string ST_NOTIFY_EQUIPMENT_LOCKED										= "■ 装备未开启 ■";
		public const string ST_NOTIFY_ELITE_MISSION_LOCKED									= "■ 精英副本未开启 ■";
		public const string ST_NOTIFY_MISSION_LOCKED										= "■ 该副本尚未开启 ■";
		public const string ST_NOTIFY_CURRENT_MISSION_LOCKED								= "■ 通关相应的普通副本后开启 ■";
		public const string ST_NOTIFY_CURRENT_SECTION_NOFINISHED							= "■ 本章副本未通关 ■";
		public const string ST_NOTIFY_TRIAL_SITE_LOCKED										= "■ 试炼场未开启 ■";
		public const string ST_NOTIFY_ARENA_LOCKED											= "■ 竞技场未开启 ■";
		public const string ST_NOTIFY_SANCTUARY_LOCKED										= "■ 冠军之战未开启 ■";
		public const string ST_NOTIFY_SHOP_LOCKED											= "■ 商店未开启 ■";
		public const string ST_NOTIFY_SLAVE_LOCKED											= "■ 奴隶未开启 ■";
		public const string ST_NOTIFY_REACH_MAX_QUALITY_LEVEL								= "■ 升阶等级已达到上限 ■";
		public const string ST_NOTIFY_REACH_MAX_SKILL_LEVEL									= "■ 技能等级已达到上限 ■";
		/// <summary>
		/// ST_NOTIFY_ONE_KEY_REACH_LEVEL puts the reached level inside the frame: 30 gives "■
		/// 已经将这件装备强化至30级啦 ■".
		/// </summary>
		public const string ST_NOTIFY_ONE_KEY_REACH_LEVEL									= "■ 已经将这件装备强化至{0}级啦 ■";
		public const string ST_NOTIFY_REACH_MAX_STAR_LEVEL									= "■ 英雄星级已达到上限 ■";
		public const string ST_NOTIFY_HAS_HERO												= "■ 已有该英雄 ■";
		public const string ST_NOTIFY_OPPONENT_DEFEATED										= "■ 已战胜该对手 ■";
		public const string ST_NOTIFY_SELECT_OPPONENT										= "■ 请选择挑战对手 ■";
		public const string ST_NOTIFY_ARENA_COOLING											= "■ 竞技场挑战冷却中 ■";
		public const string ST_NOTIFY_OPPONENT_NOT_EXIST									= "■ 挑战对手不存在 ■";
		public const string ST_NOTIFY_SELF_RANKING_CHANGED									= "■ 自身排名已改变 ■";
		public const string ST_NOTIFY_OPPONENT_RANKING_CHANGED								= "■ 对手排名已改变，将刷新对手 ■";
		public const string ST_NOTIFY_CANNOT_CHALLENGE_SELF									= "■ 自己打自己是很不成熟的想法呦 ■";
		public const string ST_NOTIFY_OPPONENT_RANKING_INVALID								= "■ 对手排名不符合挑战规则 ■";
		/// <summary>
		/// This banner contains full-width and box-drawing characters but no braces, so
		/// string.Format copies it unchanged. A literal "{" or "}" added to any constant here would
		/// have to be doubled if that constant goes through string.Format.
		/// </summary>
		public const string ST_NOTIFY_SANCTUARY_OPPONENT_INVALID							= "■ 你要打的熊孩子斯巴达了（╯‵□′）╯︵┴─┴赶快换一个 ■";
		public const string ST_NOTIFY_SANCTUARY_FORMATION_INVALID							= "■ 冠军之战布阵有误 ■";
		public const string ST_NOTIFY_FORMATION_HEROES_FULL									= "■ 队伍已经满员啦 ■";
		public const string ST_NOTIFY_GODDESS_REACH_CHARACTER_LEVEL							= "■ 女神等级不能超过角色等级呦 ■";
		public const string ST_NOTIFY_GODDESS_NOT_REACH_LEVEL								= "■ 女神等级还未达到升阶等级呦 ■";
		public const string ST_NOTIFY_GODDESS_REACH_LEVEL									= "■ 该女神已达到最大等级 ■";
		public const string ST_NOTIFY_GODDESS_NOT_REACH_CONDITION                           = "■ 未达到召唤条件 ■";
		/// <summary>
		/// ST_NOTIFY_GODDESS_CONJURE_HONORLV puts the honor level inside 【】.
		/// ST_NOTIFY_GODDESS_CONJURE_TOKEN has no slot.
		/// </summary>
		public const string ST_NOTIFY_GODDESS_CONJURE_HONORLV                               = "荣誉达到【{0}】后开启";
		public const string ST_NOTIFY_GODDESS_CONJURE_TOKEN                                 = "拥有女神信物";
		public const string ST_NOTIFY_GODDESS_EXP_GAINED                                    = "女神经验 + {0}";
		/// <summary>
		/// ST_NOTIFY_GODDESS_CHANGE uses an ASCII colon and a space before the bracketed name: "A"
		/// gives "参战女神更换为: 【A】".
		/// </summary>
		public const string ST_NOTIFY_GODDESS_CHANGE                                        = "参战女神更换为: 【{0}】";
		public const string ST_NOTIFY_REMAIN_EXCHANGE_TIMES_NOT_ENOUGH                      = "■ 今日兑换次数全用完啦 ■\n提升VIP等级可增加兑换次数呦";
		public const string ST_NOTIFY_REMAIN_UPGRADE_CHARACTER_STARLEVEL					= "再点亮{0}颗星辰主角就可以升星至{1}星啦■■■■■不需要翻译■■■■■";
		public const string ST_NOTIFY_REACH_MAX_STARLEVEL                                   = "■ 角色已升到最大星级 ■";
		/// <summary>
		/// ST_NOTIFY_REMAIN_RESOURCE puts the current amount in ASCII parentheses: 50 gives
		/// "(现有50)".
		/// </summary>
		public const string ST_NOTIFY_REMAIN_RESOURCE                                       = "(现有{0})";
		public const string ST_NOTIFY_CHARACTER_REACH_MAX_STAR_LEVEL						= "■ 主角已达最大星级啦 ■";
		public const string ST_NOTIFY_NO_RANK_INFO											= "■ 领奖的时间还没有到呦 ■";
		public const string ST_NOTIFY_IS_RECIEVE_REWARD										= "■ 奖励已领取 ■";
		public const string ST_NOTIFY_HONOR_LEVEL_UPGRADE_SUCCESS							= "■ 荣誉等级提升成功 ■";
		public const string ST_NOTIFY_HONOR_LEVEL_REACH_MAX_LEVEL							= "■ 荣誉已达到最大等级 ■";
		public const string ST_NOTIFY_IS_ALREADY_MY_SLAVE									= "■ 对方已经是你的奴隶啦 ■";
		public const string ST_NOTIFY_ENERGY_NOT_ENOUGH										= "■ 活力不足 ■";
		public const string ST_NOTIFY_CAPTURE_SLAVE_INVALID									= "■ 本次抓捕不合法 ■";
		public const string ST_NOTIFY_ROB_SLAVE_INVALID										= "■ 本次抢夺不合法 ■";
		public const string ST_NOTIFY_SLAVE_IS_UNDER_PROTECTION								= "■ 奴隶正在受保护中 ■";
		public const string ST_NOTIFY_HARVEST_MONEY											= "获得金钱{0}";
		/// <summary>
		/// ST_NOTIFY_SLAVE_EXPIRE takes a name, then an amount of money. ST_NOTIFY_SLAVE_IS_ROBBED
		/// takes three values, in the order of the one who took the slave, the slave, and the
		/// money; the money appears on a second, unframed line.
		/// </summary>
		public const string ST_NOTIFY_SLAVE_EXPIRE											= "■ {0}奴役时间结束，获得金钱{1} ■";
		public const string ST_NOTIFY_SLAVE_IS_ROBBED										= "■ 不好啦！{0}抢走了您的奴隶{1} ■\n您只获得金钱{2}";
		public const string ST_NOTIFY_SLAVE_NOT_EXISTING									= "■ 呃啊！这个家伙突然间就消失了 ■\n看来只能再找一个了";
		public const string ST_NOTIFY_SLAVE_HAS_EXISTING									= "■ 奴隶被别人抓捕了 ■";
		public const string ST_NOTIFY_SLAVE_HAS_EXPIRED										= "■ 奴隶被释放了 ■";
		/// <summary>
		/// The slave and PvP guard formation results are four separate constants with pairwise
		/// identical text.
		/// </summary>
		public const string ST_NOTIFY_CHANGE_SLAVE_FORMATION_SUCCEEDED						= "■ 布置守卫阵型成功 ■";
		public const string ST_NOTIFY_CHANGE_SLAVE_FORMATION_FAILED							= "■ 设置守卫阵型失败 ■";
		public const string ST_NOTIFY_CHANGE_PVPGUARD_FORMATION_SUCCEEDED					= "■ 布置守卫阵型成功 ■";
		public const string ST_NOTIFY_CHANGE_PVPGUARD_FORMATION_FAILED						= "■ 设置守卫阵型失败 ■";

		public const string ST_NOTIFY_HALLOWPOWER_ITEM_NOT_ENOUGH							= "■ 该神力不足 ■";
		public const string ST_NOTIFY_HALLOWPOWER_CAPTURE									= "■ 该装备格已有神力 ■";
		public const string ST_NOTIFY_HALLOWPOWER_MAX_LV									= "■ 已经达到最大等级 ■";
		public const string ST_NOTIFY_HALLOWPOWER_NOT_REACH_INSTALL_LV						= "■ 未达到安装神力的等级 ■";
		/// <summary>
		/// ST_NOTIFY_HALLOWPOWER_NEED_LV uses the full-width colon that ST_COLON holds: 20 gives
		/// "需要等级：20".
		/// </summary>
		public const string ST_NOTIFY_HALLOWPOWER_NEED_LV									= "需要等级：{0}";
		public const string ST_NOTIFY_HALLOWPOWER_CANNOT_UPGRADE							= "■ 额...升阶不能啊 ■\n需要将神力全部注入才可以呦";
		
		public const string ST_NOTIFY_NPC_UNLOCK_LABEL_TASK									= "■ 通关【{0}】后即可开启 ■";

		public const string ST_NOTIFY_RECIEVE_MONEY											= "获得金钱:{0}";

		/// <summary>
		/// ST_NOTIFY_DRAGON_PROMPT puts a space on both sides of the count, as
		/// ST_NOTIFY_GODTRIAL_CHALLENGE does: 3 gives "今日还可抢夺龙宝 3 次".
		/// </summary>
		public const string ST_NOTIFY_DRAGON_PROMPT											= "今日还可抢夺龙宝 {0} 次";
		public const string ST_NOTIFY_DRAGON_NO_COOLING_TIME								= "■ 不在冷却时间内 ■";
		public const string ST_NOTIFY_DRAGON_COOLING_TIME									= "■ 正在探寻龙宝呢，没找到龙宝挑战谁呀 ■";
		public const string ST_NOTIFY_DRAGON_NOENOUGH_CHALLENGE								= "■ 今日挑战次数用完 ■";

		public const string ST_NOTIFY_MISSION_REWARD_CLICK_BOX								= "■ 戳宝箱抽取奖励哈 ■";
		public const string ST_NOTIFY_MISSION_REWARD_LEAVE_MISSION							= "■ 戳任意处返回主城 ■";
		public const string ST_NOTIFY_SHOP_HAS_ITEM											= "已购买此商品";

		public const string ST_NOTIFY_GODTRIAL_CHALLENGE                                    = "今日还可试炼 {0} 次";
		public const string ST_NOTIFY_MISSION_QUIT											= "■ 确定要离开么？离开副本后还可以回来再战 ■";
		public const string ST_NOTIFY_COMBAT_QUIT											= "■ 离开就输掉战斗啦！确定要离开么 ■";
		public const string ST_NOTIFY_START_COMBAT											= "■ 喂！还有英雄可以参战啊 ■";
		public const string ST_NOTIFY_NO_COMBAT_ACTORS                                      = "■ 喂！没有英雄不能开战啊 ■";
		/// <summary>
		/// ST_NOTIFY_COST_RAGE ends with a line feed, so whatever is appended after it starts on a
		/// new line: 2 gives "怒气消耗: 2\n".
		/// </summary>
		public const string ST_NOTIFY_COST_RAGE												= "怒气消耗: {0}\n";
		/// <summary>
		/// The two level-limit banners put a space between "Lv." and the slot: 10 gives "Lv. 10".
		/// </summary>
		public const string ST_NOTIFY_COMBAT_SPEED_LEVEL_LIMIT								= "■ 等级提升至Lv. {0}才能开启加速功能呦 ■";
		public const string ST_NOTIFY_AUTO_SKILL_LEVEL_LIMIT								= "■ 等级提升至Lv. {0}才能开启自动战斗功能呦 ■";
		public const string ST_NOTIFY_AUTO_COMBAT											= "■ 亲这里只能让他们自动战斗哈 ■";
		public const string ST_NOTIFY_RAGE_NOT_ENOUGH										= "■ 怒气不足，无法释放技能 ■";

		public const string ST_NOTIFY_RESOURCE_LACKING										= "{0}不足";
		/// <summary>
		/// ST_NOTIFY_MODULE_LOCKED takes a stage name and ST_NOTIFY_MODULE_LV_LOCKED takes a level.
		/// Both place the value inside 【】.
		/// </summary>
		public const string ST_NOTIFY_MODULE_LOCKED                                         = "■ 通关副本【{0}】后开启 ■";
		public const string ST_NOTIFY_MODULE_LV_LOCKED                                      = "■ 角色等级【Lv.{0}】后开启 ■";
		public const string ST_NOTIFY_ALREADY_IN_MISSION									= "■ 当前已在选中的副本中 ■";
		public const string ST_NOTIFY_SHOP_OVER_RESET_TIME									= "■ 没有刷新次数啦 ■";

		public const string ST_NOTIFY_START_MISSION											= "■ 【{0}】副本尚未通关，进入这个副本的话会清除之前的进度啊 .";

		public const string ST_NOTIFY_ARENA_RECEIVED_REWARD									= "■ 恭喜你成功领取奖励 ■";
		public const string ST_NOTIFY_ALREADY_IN_STAGE										= "■ 亲您已在【{0}】中啦 ■";

		// 模块解锁
		public const string ST_NOTIFY_MODULE_LOCK_EQUIP_MATERIAL							= "\n\n[ff0000]■ 用于【装备升阶】\n通关副本【{0}】后开启【升阶系统】[-]";
		/// <summary>
		/// Each module-lock suffix begins with two line feeds, so when it is appended to a
		/// description it leaves a blank line before the [ff0000] block. The [-] at the very end
		/// closes that span. ST_NOTIFY_SKILL_UNLOCK_CONDITION follows the same pattern with a
		/// numeric threshold.
		/// </summary>
		public const string ST_NOTIFY_MODULE_LOCK_HALLOWPOWER								= "\n\n[ff0000]■ 用于【神力注入】\n通关副本【{0}】后开启【神力系统】[-]";
		public const string ST_NOTIFY_MODULE_LOCK_EXCHANGEMONEY								= "\n\n[ff0000]■ 用于【兑换金钱】\n通关副本【{0}】后开启【兑换系统】[-]";
		public const string ST_NOTIFY_SKILL_UNLOCK_CONDITION								= "\n\n[ff0000]■ 神力达到{0}解锁此技能[-]";

		// 角色等级
		public const string ST_NOTIFY_CHARACTER_LEVEL_UP									= "所有英雄等级提升至 Lv.{0}";
		/// <summary>
		/// These shortage messages have no ■ frame and no slot, unlike the generic
		/// ST_NOTIFY_RESOURCE_LACKING.
		/// </summary>
		public const string ST_NOTIFY_FEAT_NOT_ENOUGH										= "功勋不足";
		public const string ST_NOTIFY_HONOR_NOT_ENOUGH										= "荣誉不足";
		public const string ST_NOTIFY_EXPLOIT_NOT_ENOUGH									= "战绩不足";
		public const string ST_NOTIFY_SANCTURAYPOINT_NOT_ENOUGH								= "冠军点数不足";
		public const string ST_NOTIFY_MISSION_TASK											= "通关副本【{0}】";
		/// <summary>
		/// The short and full caption formats share the text "{0} · {1}". The elite variant appends
		/// 【精英】: ("A", "B") gives "A · B【精英】".
		/// </summary>
		public const string ST_NOTIFY_MISSION_SHORTCAPTION_AND_NAME							= "{0} · {1}";
		public const string ST_NOTIFY_MISSION_CAPTION_AND_NAME								= "{0} · {1}";
		public const string ST_NOTIFY_ELITE_MISSION_CAPTION_AND_NAME						= "{0} · {1}【精英】";

		public const string ST_NOTIFY_MISSION_EVENT_TELEPORTER								= "■ 搜寻到一个传送门，哇～瞬移啦 ■";
		
		public const string ST_NOTIFY_TITAN_QUIT											= "■ 确定要离开么？离开后还可以回来再战 ■";
		public const string ST_NOTIFY_TITAN_RESET_TIMES_NOT_ENOUGH							= "■ 今日重置次数已用完 ■";
		/// <summary>
		/// The Titan and Endless entries mirror each other. Both remaining-reset formats hold
		/// "重置次数：{0}" with a full-width colon, and both reset-limit banners hold the same text.
		/// </summary>
		public const string ST_TITAN_REMAINING_RESET_TIMES									= "重置次数：{0}";
		public const string ST_GOT_REWARD													= "■ 获得奖励 ■";
		public const string ST_TITAN_CONFIRM_RESET_PROGRESS									= "■ 确定要重置泰坦战争进度么 ■";
		public const string ST_TITAN_FINISHED												= "■ 已经通关啦，重置一下进度吧 ■";
		public const string ST_REQUEST_TITAN_OPPONENT_FAILED								= "■ 未成功匹配到对手，再试一次吧 ■";

		public const string ST_NOTIFY_ENDLESS_RESET_TIMES_NOT_ENOUGH						= "■ 今日重置次数已用完 ■";
		public const string ST_ENDLESS_REMAINING_RESET_TIMES								= "重置次数：{0}";
		public const string ST_ENDLESS_CONFIRM_RESET_PROGRESS								= "■ 确定要重置泰无尽之塔进度么 ■";
		public const string ST_ENDLESS_FINISHED												= "■ 已经通关啦，重置一下进度吧 ■";

		
		public const string ST_NOTIFY_SIGN_IN												= "■ 今日签到奖励已经领走啦 ■";
		/// <summary>
		/// ST_NOTIFY_SIGN_IN_TIME places a count inside the ■ frame: 2 gives "■ 今日可占星2次 ■".
		/// </summary>
		public const string ST_NOTIFY_SIGN_IN_TIME											= "■ 今日可占星{0}次 ■";
		public const string ST_NOTIFY_ACHIEVEMENT_CANNOT_TAKE								= "■ 不能领取成就奖励 ■";

		/// <summary>
		/// ST_NOTIFY_EXCHANGE_STRENGTH_OF_FAITH takes the gem cost first and the amount received
		/// second: (20, 5) gives "■ 确定消耗20钻石兑换5个星石么 ■".
		/// </summary>
		public const string ST_NOTIFY_EXCHANGE_STRENGTH_OF_FAITH							= "■ 确定消耗{0}钻石兑换{1}个星石么 ■";
		
		/// <summary>
		/// ST_NOTIFY_ELITE_MISSION_TIMES_NOT_ENOUGH and ST_ELITE_MISSION_RESET_TIMES_CONFIRM both
		/// take only the gem price of a reset.
		/// </summary>
		public const string ST_NOTIFY_ELITE_MISSION_TIMES_NOT_ENOUGH						= "■ 可挑战次数不足，是否消耗{0}钻石重置关卡进入次数？ ■";
		public const string ST_ELITE_MISSION_TIMES_ENOUGH									= "■ 挑战次数尚未用完 ■";
		public const string ST_NOTIFY_ELITE_MISSION_VITALITY_PROMPT							= "每次挑战精英副本胜利则消耗{0}点体力";
		/// <summary>
		/// ST_NOTIFY_ELITE_MISSION_TIMES takes the remaining count, then the total: (1, 3) gives
		/// "今日剩余次数 1/3".
		/// </summary>
		public const string ST_NOTIFY_ELITE_MISSION_TIMES									= "今日剩余次数 {0}/{1}";

		public const string ST_ELITE_MISSION_RESET_TIMES_NOT_ENOUGH						= "■ 该精英副本今日重置次数已用完 ■";
		public const string ST_ELITE_MISSION_RESET_TIMES_CONFIRM							= "■ 重置关卡进入次数需要花费{0}钻石，是否继续？ ■";
		public const string ST_ELITE_MISSION_BUY_CHALLENGE_TIMES_SUCCEEDED					= "■ 购买成功 ■";
		public const string ST_ELITE_MISSION_BUY_CHALLENGE_TIMES_FAILED						= "■ 购买失败 ■";
		#endregion
		#region 聊天
		/// <summary>
		/// ST_CHAT_SENDER_LEVEL uses the uppercase "LV." form, like ST_GALAXY_LEVEL_RANGE, rather
		/// than the "Lv." in ST_LV.
		/// </summary>
		public const string ST_CHAT_SENDER_LEVEL											= "【LV.{0}】";
		public const string ST_EMPTY_MSG_INVALID											= "■ 发空消息不能啊 ■";
		public const string ST_DO_NOT_SEND_MSG_FREQUENTLY									= "■ 请不要频繁发消息 ■";
		#endregion

		#region 邮件
		public const string ST_MAIL_TAKE_REWARDS_FAILED										= "■ 领取失败 ■";

		#endregion

		#region 更新检查/下载/更新资源
		public const string ST_IS_CHECKING_BUNDLES											= "正在检查资源...";
		/// <summary>
		/// The arguments are downloaded size, total size and a fraction. {0:0.00} and {1:0.00}
		/// round to two decimals, and {2:0.0%} multiplies by 100 and appends "%". So (12.3, 40,
		/// 0.3086) gives "正在下载资源(12.30MB / 40.00MB)...30.9%", while passing 30.86 as the fraction
		/// gives "3086.0%".
		/// </summary>
		public const string ST_IS_DOWNLOADING_BUNDLES										= "正在下载资源({0:0.00}MB / {1:0.00}MB)...{2:0.0%}";
		public const string ST_IS_UPDATING_BUNDLES											= "正在更新资源...";

		/// <summary>
		/// The three error lines put the error code in ASCII parentheses: 7 gives "检查资源出错(错误码7)".
		/// </summary>
		public const string ST_CHECK_BUNDLES_ERROR											= "检查资源出错(错误码{0})";
		public const string ST_DOWNLOAD_BUNDLE_ERROR										= "下载资源出错(错误码{0})";
		public const string ST_UPDATE_BUNDLE_ERROR											= "更新资源出错(错误码{0})";
		#endregion

		#region 新手引导
		/// <summary>
		/// Tutorial prompts have no placeholders. Many share identical text under different names,
		/// such as the four ST_GUIDE_ACTIVATE_*_PET prompts, and editing one does not change the
		/// others.
		/// </summary>
		public const string ST_GUIDE_MISSION_MOVE											= "戳这个地表格子移动";
		public const string ST_GUIDE_MISSION_MOVE_AGAIN										= "戳这里再次移动";
		public const string ST_GUIDE_MISSION_COMBAT											= "戳这只怪物进入战斗";
		public const string ST_GUIDE_EXPEDITION_COMBAT										= "干掉拦路的家伙们";
		public const string ST_GUIDE_MISSION_MOVE_AFTER_COMBAT								= "还是戳这里";
		public const string ST_GUIDE_CAST_SKILL												= "怒气已经满啦，速度戳这里释放技能";
		public const string ST_GUIDE_AUTO_MISSION											= "戳这里自动任务";
		public const string ST_GUIDE_CLICK_AUTO_MISSION										= "带上新伙伴跟我来！";
		public const string ST_GUIDE_CLICK_GODDESS											= "点击女神";
		public const string ST_GUIDE_CLICK_GODDESS_CONJURE									= "点击这里召唤我";

		public const string ST_GUIDE_CLICK_PET_CONJURE										= "亲现在可以召唤新英雄啦";
		public const string ST_GUIDE_CLICK_PET_UPGRADE										= "有英雄可以升星啦";
		public const string ST_GUIDE_CLICK_PET_SKILL										= "点击英雄【可提升技能】";
		public const string ST_GUIDE_CLICK_PET_QUALITY                                      = "我们刚刚获得了【神力】！快让英雄装备上它！";

		public const string ST_GUIDE_UPGRADE_GODDESS										= "使用女神之泪提升我的力量";
		public const string ST_GUIDE_CAN_GONJURE_GODDESS									= "可以召唤新的女神了！";
		public const string ST_GUIDE_CONJURE_GODDESS										= "点击召唤女神";
		
		public const string ST_GUIDE_CLICK_EQUIPMENT_STRENGTHEN								= "戳这里强化装备";
		public const string ST_GUIDE_CLICK_EQUIPMENT_UPGRADE								= "戳这里升阶装备";
		public const string ST_GUIDE_STRENGTH_EQUIPMENT_SELECT_EQUIPMENT					= "选择装备";
		public const string ST_GUIDE_UPGRADE_EQUIPMENT_SELECT_EQUIPMENT						= "选择装备";
		public const string ST_GUIDE_STRENGTHEN_EQUIPMENT									= "戳这个大按钮就可以强化装备啦";
		public const string ST_GUIDE_CLICK_UPGRADE_EQUIPMENT_TAB							= "点击升阶";
		public const string ST_GUIDE_UPGRADE_EQUIPMENT										= "点击升阶按钮，就可以轻松升级装备了";

		public const string ST_GUIDE_CLICK_GLAXY											= "点击星辰";
		public const string ST_GUIDE_ACTIVATE_GALAXY_NODE                                   = "点击激活星辰";

		public const string ST_GUIDE_CLICK_CONJURE											= "看来贤者给的宝物生效了！现在就让我们招募英雄吧！";
		public const string ST_GUIDE_CLICK_COMMON_CONJURE									= "这个大按钮就是【金币召唤】啦！戳一下看看";
		public const string ST_GUIDE_CLICK_GEM_CONJURE										= "【钻石召唤】能够召唤出更好的东西呦，戳它戳它";
		public const string ST_GUIDE_CONJURE_PET											= "戳这里开启召唤";
		public const string ST_GUIDE_UPGRADE_PET											= "戳这里开启升星";

		/// <summary>
		/// The Expedition, Godtrial and Titan entrance prompts hold the same sentence, while the
		/// Dragon prompt holds different text.
		/// </summary>
		public const string ST_GUIDE_CLICK_ADVENTURE_EXPEDITION								= "戳这里进入试炼之门";
		public const string ST_GUIDE_CLICK_ADVENTURE_GODTRIAL								= "戳这里进入试炼之门";
		public const string ST_GUIDE_CLICK_ADVENTURE_DRAGON									= "入口在这儿！";
		public const string ST_GUIDE_CLICK_ADVENTURE_TITAN									= "戳这里进入试炼之门";

		public const string ST_GUIDE_CLICK_EXPEDITION										= "戳这里开启燃烧远征";
		public const string ST_GUIDE_CLICK_GODTRIAL											= "戳这里开启女神试炼";
		public const string ST_GUIDE_CLICK_DRAGON											= "戳这里开启龙之宝藏";
		public const string ST_GUIDE_CLICK_TITAN											= "戳这里开启泰坦战争";

		public const string ST_GUIDE_CHALLENGE_GODTRIAL                                     = "戳这里开启试炼";
		public const string ST_GUIDE_CHALLENGE_DRAGON                                       = "别怕！他们只是看起来个头大而已！";
		public const string ST_GUIDE_REFRESH_DRAGON                                         = "戳我可以获得更多钻石哦！";

		public const string ST_GUIDE_REQUEST_EXPEDITION_BOUNS								= "戳这里获取星石";

		public const string ST_GUIDE_CLICK_DIVINITY											= "点击星座";
		public const string ST_GUIDE_UPGRADE_DIVINITY										= "点击提升";
		public const string ST_GUIDE_ACTIVATE_PET											= "戳这里让英雄上阵";
		public const string ST_GUIDE_ACTIVATE_SECOND_PET									= "戳这里让英雄上阵";
		public const string ST_GUIDE_ACTIVATE_THIRD_PET										= "戳这里让英雄上阵";
		public const string ST_GUIDE_ACTIVATE_FORTH_PET										= "戳这里让英雄上阵";
		public const string ST_GUIDE_CLICK_PETSKILL											= "点击技能";
		public const string ST_GUIDE_CLICK_PET_QUALITY_TAB									= "点击神力";
		public const string ST_GUIDE_CLICK_INSTALL_HALLOWPOWER								= "点击装备神力";
		public const string ST_GUIDE_CLICK_CONFIRM_HALLOWPOWER								= "点击注入神力";
		public const string ST_GUIDE_UPGRADE_HALLOWPOWER_LEVEL								= "点击觉醒";
		public const string ST_GUIDE_UPGRADE_PETSKILL										= "让我们来升级一下技能！";
		public const string ST_GUIDE_CLICK_ELITE_MISSION                                    = "点击精英副本";
		public const string ST_GUIDE_CLICK_START_COMBAT										= "戳这里进入战斗";
		public const string ST_GUIDE_ARENA_CHOOSE_OPPONENT									= "戳这里选择对手";
		public const string ST_GUIDE_TRIALSITE_CHOOSE_OPPONENT								= "戳这里选择对手";
		public const string ST_GUIDE_CLICK_ARENA_CHALLENGE									= "戳这里挑战对手";

		public const string ST_GUIDE_CLICK_PVP_ARENA										= "点击战争之神，进入众神之战";
		public const string ST_GUIDE_CLICK_PVP_TRIALSITE									= "点击战争之神，进入圣域之战";
		public const string ST_GUIDE_CLICK_ARENA											= "戳这里开启众神之战";
		public const string ST_GUIDE_CLICK_TRIALSITE										= "戳这里开启圣域之战";
		/// <summary>
		/// ST_GUIDE_COMBAT_SPEED and ST_GUIDE_AUTO_SKILL use the ■ frame, unlike the unframed
		/// prompts around them.
		/// </summary>
		public const string ST_GUIDE_COMBAT_SPEED											= "■ 亲加速功能已经开启啦，戳这里即可体验 ■";
		public const string ST_GUIDE_AUTO_SKILL												= "■ 亲自动施放技能功能已经开启啦，戳这里即可体验 ■";

		public const string ST_GUIDE_SELECT_STAGE											= "■ 戳这里选择副本 ■";
		public const string ST_GUIDE_START_MISSION											= "■ 戳这里进入副本 ■";

		public const string ST_GUIDE_CLICK_TASK												= "点击任务";
		public const string ST_GUIDE_CLICK_TASK_ACHIEVEMENT									= "我们刚刚完成了一个支线任务，马上去领取奖励吧！";
		public const string ST_GUIDE_CLICK_TAB_ACHIEVEMENT									= "点击这里查看支线任务。";
		public const string ST_GUIDE_CLICK_ACHIEVEMENT_BUTTON_GET							= "领取奖励";
		public const string ST_GUIDE_CLICK_GO_TO_MISSION									= "点击前往";
		public const string ST_GUIDE_CLICK_REWARD											= "点击领取";
		public const string ST_GUIDE_CLICK_REWARD_RECEIVED									= "点击领取奖励";

		public const string ST_GUIDE_CLICK_DEMONSOUL										= "点击聚魂之神";
		public const string ST_GUIDE_OPEN_SYNTHESIZE_DEMON_SOUL								= "点击开启聚魂";
		public const string ST_GUIDE_GROTH_DEMON_SOUL_ONE									= "点击培养";
		public const string ST_GUIDE_GROTH_DEMON_SOUL_TWO									= "点击培养";
		public const string ST_GUIDE_GROTH_DEMON_SOUL_THREE									= "点击培养";
		public const string ST_GUIDE_COLLECT_DEMON_SOUL										= "快收集它们去升级技能吧！";

		public const string ST_GUIDE_CLICK_EXCHANGE											= "点击商人";
		public const string ST_GUIDE_EXCHANGE_MONEY											= "点击兑换金钱";
		public const string ST_GUIDE_CLICK_EXCHANGE_TAB										= "点击交易";

		public const string ST_GUIDE_CLICK_SLAVE_CAPTURE									= "奴役之神可以让我们获得更多金币";
		public const string ST_GUIDE_CAPTURE_SLAVE											= "点击抓捕奴隶";
		public const string ST_GUIDE_CLICK_SLAVE_CAGE										= "点击开始抓捕奴隶";
		public const string ST_GUIDE_CLICK_SLAVE_ROB										= "点击抢夺奴隶";
		public const string ST_GUIDE_ROB_SLAVE												= "点击开始抢夺奴隶";
		
		public const string ST_GUIDE_CLICK_MASK_GODDESS										= "点击打开女神";
		public const string ST_GUIDE_ACTIVE_GODDESS											= "点击让女神上阵";
		
		public const string ST_GUIDE_CLICK_HONOR											= "荣誉系统开启了，我们可以得到更多的女神了！";
		public const string ST_GUIDE_UPGRADE_HONOR											= "提升荣誉等级，我们可以得到更多的队伍属性加成和金币！";
		
		public const string ST_GUIDE_CLICK_NEXTSTAGE										= "戳这里继续";

		public const string ST_GUIDE_CLOSE_EQUIPMENT_STRENGTH_PANEL							= "让我们回到冒险旅程，为解除众神封印而战！";
		/// <summary>
		/// ST_GUIDE_CLOSE_EQUIPMENT_UPGRADE_PANEL and ST_GUIDE_CLOSE_PET_CHARACTER_UPGRADE_PANEL
		/// each break onto a second line with "\n".
		/// </summary>
		public const string ST_GUIDE_CLOSE_EQUIPMENT_UPGRADE_PANEL							= "升级的材料可以通过各个副本来收集\n当材料集齐之后别忘记回来升级装备哦！";

		public const string ST_GUIDE_CLOSE_PET_CHARACTER_UPGRADE_PANEL						= "英雄的基础属性和成长值都提高了！\n星级越高，英雄实力越强！";
		public const string ST_GUIDE_CLOSE_PET_SKILL_PANEL									= "升级技能的【战魂】可以通过副本、任务及特殊功能产出，好好选择使用！";

		public const string ST_UPGRADE_STAR_LEVEL											= "提升";

		/// <summary>
		/// ST_EQUIPMENT_UNLOCKED and ST_EQUIPMENT_UNLOCKED_DESCRIBE both take a star count: 3 gives
		/// "3星开启".
		/// </summary>
		public const string ST_EQUIPMENT_UNLOCKED											= "{0}星开启";
		public const string ST_EQUIPMENT_UNLOCKED_DESCRIBE									= "■ 英雄{0}星后自动开启此装备 ■";

		public const string ST_ARENA_RECIEVE_REWARD											= "可领奖励";
		/// <summary>
		/// ST_ARENA_ABOVE takes one bound, ST_ARENA_EXTENT a range, and ST_ARENA_SINGLE a single
		/// rank: (11, 20) gives "11-20名", and 1 gives "第1名".
		/// </summary>
		public const string ST_ARENA_ABOVE													= "{0}以上";
		public const string ST_ARENA_EXTENT													= "{0}-{1}名";
		public const string ST_ARENA_SINGLE													= "第{0}名";
		public const string ST_ARENA_YESTERDAY_RANK											= "我的昨日排名";
		public const string ST_ARENA_TODAY_RANK												= "我的当前排名";
		public const string ST_ARENA_WINNINGSTREAK											= "三连胜后才有奖励哦";
		#endregion

		#region 连接与登陆
		/// <summary>
		/// ST_SERVER_ERROR holds the same text as ST_NOTIFY_LOGIN_FAILED.
		/// ST_LOGIN_FAIL_WITH_ERROR_CODE puts the code in ASCII parentheses inside the frame.
		/// </summary>
		public const string ST_NETWORK_ERROR												= "■ 网络异常，请稍后重试 ■";
		public const string ST_SERVER_ERROR													= "■ 登录失败 ■";
		public const string ST_SERVER_ERROR_NAME											= "■ 呃啊！用户名错误 ■";
		public const string ST_SERVER_ERROR_PASSWORD										= "■ 呃啊！密码错误 ■";
		public const string ST_SERVER_CONNECT_FAILED										= "■ 服务器维护中，请稍后登录 ■";
		public const string ST_FETCH_SERVER_LIST_FAILED										= "■ 获取角色列表失败，请稍后重试 ■";
		public const string ST_LOGIN_FAIL_WITH_ERROR_CODE									= "■ 登录失败({0}) ■";
		/// <summary>
		/// ST_SERVER_LOADING_ALL_SERVERS holds the same text as ST_LOGIN_CONNECT_TO_SERVER.
		/// </summary>
		public const string ST_SERVER_LOADING_ALL_SERVERS                                   = "■ 连接中 ■";

		#endregion

		#region 物品及Tooltip
		/// <summary>
		/// ST_SHOP_ITEM_DESC puts a title and a description each in its own color span, with a
		/// blank line between them: ("A", "B") gives "[6699FF]A[-]\n\n[999999]B[-]".
		/// </summary>
		public const string ST_SHOP_ITEM_DESC												= "[6699FF]{0}[-]\n\n[999999]{1}[-]";
		/// <summary>
		/// ST_TOOLTIP_MISSION_DROP needs four arguments. {0} goes inside 【】 with {1} directly after
		/// it, {2} goes on the next line in the same span, and {3} goes in the [999999] span after
		/// a blank line. Fewer than four arguments makes string.Format throw.
		/// </summary>
		public const string ST_TOOLTIP_MISSION_DROP											= "[6699FF]【{0}】{1}\n{2}[-]\n\n[999999]{3}[-]";
		/// <summary>
		/// ST_TOOLTIP_SKILL_DESC places the name between ※ marks and the level after "Lv.". {2}
		/// follows four spaces outside the first color span, and {3} sits on a second line in its
		/// own span.
		/// </summary>
		public const string ST_TOOLTIP_SKILL_DESC											= "[6699FF]※{0}※ Lv.{1}[-]    {2}\n[5A5AD7]{3}[-]";
		/// <summary>
		/// ST_MONSTER_TOOLTIP_FORMAT lines up its first two lines with leading runs of spaces and
		/// leaves two empty lines before {3}. All of these spaces and line breaks appear in the
		/// output as written.
		/// </summary>
		public const string ST_MONSTER_TOOLTIP_FORMAT										= "                [FFFFFF]【{0}】\n                  LV:{1}    [FF00FF]{2}\n\n\n[FFFF00]{3}";

		/// <summary>
		/// The resource tooltips are fixed, pre-colored text with no slot. Each names its resource
		/// between ※ marks on the first line.
		/// </summary>
		public const string ST_TOOLTIP_MONEY                                                = "[6699FF]※金钱※\n变成白富美包养高富帅的必备物品[-]";
		public const string ST_TOOLTIP_GEM                                                  = "[6699FF]※钻石※\n变成高富帅赢取白富美的必备物品[-]";
		public const string ST_TOOLTIP_EXP													= "[6699FF]※经验※\n用于提升角色等级，站在人生巅峰[-]";
		public const string ST_TOOLTIP_BLUE_SOUL											= "[6699FF]※战魂※\n用于提升技能等级[-]";
		public const string ST_TOOLTIP_STRENGTH_OF_FAITH									= "[6699FF]※星石※\n用于提升星座等级[-]";
		public const string ST_TOOLTIP_VITALITY												= "[6699FF]※体力※\n用于挑战副本神马的[-]";
		public const string ST_TOOLTIP_EXPLOIT												= "[6699FF]※战绩※\n用于竞技场商店兑换物品[-]";
		public const string ST_TOOLTIP_FEAT													= "[6699FF]※功勋※\n用于泰坦战争商店兑换物品[-]";
		public const string ST_TOOLTIP_ENERGY                                               = "[6699FF]※活力※\n用于打劫别人的奴隶[-]";
		public const string ST_TOOLTIP_HONOR                                                = "[6699FF]※荣誉※\n用于提升荣誉等级[-]";
		public const string ST_TOOLTIP_REWARD                                               = "[6699FF]※奖励※\n就是奖励，就是真么任性[-]";
		public const string ST_TOOLTIP_SANCTUARYPOINT                                       = "[6699FF]※冠军点数※\n用于冠军商店兑换物品[-]";
		/// <summary>
		/// ST_ITEM_OWNCOUNT starts with three spaces, and they stay in the output: 4 gives "
		/// 拥有数量：4".
		/// </summary>
		public const string ST_ITEM_OWNCOUNT												= "   拥有数量：{0}";
		#endregion

		#region 神力相关
		public const string ST_HALLOWPOWER_ATTR_INT											= "{0}[00FF00]+{1}[-]";
		/// <summary>
		/// ST_HALLOWPOWER_ATTR_FLOAT writes its percent signs outside the braces, so the values
		/// appear unscaled: (12.5, 3) gives "12.5%[00FF00]+3%[-]".
		/// </summary>
		public const string ST_HALLOWPOWER_ATTR_FLOAT										= "{0}%[00FF00]+{1}%[-]";
		/// <summary>
		/// ST_HALLOWPOWER_PROMPT takes the current and maximum values. ST_EXPEDITION_LEVEL puts the
		/// level inside 【】, and ST_REMAIN_MONSTERS takes the number of guardians still to defeat.
		/// </summary>
		public const string ST_HALLOWPOWER_PROMPT											= "神力注入 {0}/{1}";
		public const string ST_EXPEDITION_LEVEL												= "【远征等级 {0}级】";
		public const string ST_REMAIN_MONSTERS												= "战胜{0}位守卫者后可提升远征等级";
		#endregion

		#region 奴隶记录
		/// <summary>
		/// ST_RECORD_SLAVE_ROB ends with {2}{3} adjacent, and ST_RECORD_SLAVE_CATCH ends with
		/// {1}{2}, so any spacing must come from the arguments. ST_ROB_SUCCESS has its own {0}.
		/// string.Format does not re-scan argument text, so that slot has to be filled before the
		/// result is passed on as an argument.
		/// </summary>
		public const string ST_RECORD_SLAVE_ROB												= "{0} 抢夺{1}的奴隶{2}{3}";
		public const string ST_RECORD_SLAVE_CATCH											= "{0} 抓捕{1}{2}";
		public const string ST_FAIL															= "失败";
		public const string ST_SUCCESS														= "成功";
		public const string ST_ROB_SUCCESS													= "成功，获得：{0}金钱";
		/// <summary>
		/// ST_SELF is the single first-person word, with no slot.
		/// </summary>
		public const string ST_SELF															= "我";
		#endregion

		/// <summary>
		/// ST_CLIENT_VERSION uses the full-width colon before the slot.
		/// </summary>
		public const string ST_CLIENT_VERSION												= "版本号：{0}";
		public const string ST_INVALID_NAME													= "■ 哎呦！该名字无法使用 ■";
		/// <summary>
		/// ST_GODDESS_LEVEL has a space after "Lv.", while ST_SKILL_LEVEL has none: 5 gives "Lv. 5"
		/// versus "Lv.5".
		/// </summary>
		public const string ST_GODDESS_LEVEL												= "Lv. {0}";

		// 技能描述
		public const string ST_SKILL_EFFECT_RUSH											= "{0}追击";
		/// <summary>
		/// ST_SKILL_COOLING has the round count 1 written into the text. ST_SKILL_ROUND takes the
		/// count and starts with a line feed, so when appended to a label it puts the rounds on the
		/// next line: 3 gives "\n3回合".
		/// </summary>
		public const string ST_SKILL_COOLING												= "冷却\n1回合";
		public const string ST_SKILL_ROUND													= "\n{0}回合";
		/// <summary>
		/// ST_SKILL_EFFECT_RUSH builds a "…追击" label from a prefix argument, while
		/// ST_SKILL_DEAD_RUSH and ST_SKILL_DAMAGE_RUSH are complete fixed forms.
		/// </summary>
		public const string ST_SKILL_DEAD_RUSH												= "死亡追击";
		public const string ST_SKILL_DAMAGE_RUSH											= "攻击追击";
		public const string ST_SKILL_STATUS													= "状态";

		// 技能策略
		public const string ST_SKILL_STRATEGY_NEAR_FIRST									= "近距";
		/// <summary>
		/// ST_SKILL_STRATEGY_LOWHP_FIRST and ST_SKILL_STRATEGY_WEAK_FIRST share the short label
		/// "虚弱". Only their detail forms, 血量最低 and 血量百分比最低, tell lowest HP apart from lowest HP
		/// percentage.
		/// </summary>
		public const string ST_SKILL_STRATEGY_LOWHP_FIRST									= "虚弱";
		public const string ST_SKILL_STRATEGY_WEAK_FIRST									= "虚弱";
		public const string ST_SKILL_STRATEGY_FRANTIC_FIRST									= "怒高";
		public const string ST_SKILL_STRATEGY_BUFF_FIRST									= "增益";
		public const string ST_SKILL_STRATEGY_DEBUFF_FIRST									= "减益";
		public const string ST_SKILL_STRATEGY_HIGHATK_FIRST									= "攻高";
		public const string ST_SKILL_STRATEGY_HIGHDEF_FIRST									= "防高";
		public const string ST_SKILL_STRATEGY_RANDOM										= "随机";
		// 详细技能策略
		public const string ST_SKILL_DETAIL_STRATEGY_NEAR_FIRST								= "距离最近";
		public const string ST_SKILL_DETAIL_STRATEGY_LOWHP_FIRST							= "血量最低";
		public const string ST_SKILL_DETAIL_STRATEGY_WEAK_FIRST								= "血量百分比最低";
		public const string ST_SKILL_DETAIL_STRATEGY_FRANTIC_FIRST							= "怒气最高";
		public const string ST_SKILL_DETAIL_STRATEGY_BUFF_FIRST								= "拥有增益状态";
		public const string ST_SKILL_DETAIL_STRATEGY_DEBUFF_FIRST							= "拥有减益状态";
		public const string ST_SKILL_DETAIL_STRATEGY_HIGHATK_FIRST							= "攻击（物攻/魔攻）最高";
		public const string ST_SKILL_DETAIL_STRATEGY_HIGHDEF_FIRST							= "防御（物防/魔防）最高";
		public const string ST_SKILL_DETAIL_STRATEGY_RANDOM									= "随机";
		/// <summary>
		/// The detail strategy phrases read as modifiers for this slot: formatting it with
		/// ST_SKILL_DETAIL_STRATEGY_NEAR_FIRST gives "优先选取距离最近的目标".
		/// </summary>
		public const string ST_SKILL_DETAIL_ATTACK_FIRST									= "优先选取{0}的目标";

		public const string ST_SKILL_LEVEL													= "Lv.{0}";
		/// <summary>
		/// The dialog button captions each wrap a word in ◀ and ▶, separated by spaces.
		/// </summary>
		public const string ST_OK															= "◀ 确定 ▶";
		public const string ST_ENTER														= "◀ 进入 ▶";
		public const string ST_CANCEL														= "◀ 取消 ▶";
		public const string ST_YES															= "◀ 是 ▶";
		public const string ST_NO															= "◀ 否 ▶";
		public const string ST_COMBAT														= "◀ 直接战斗 ▶";
		public const string ST_FORMATION													= "◀ 重新布阵 ▶";

		/// <summary>
		/// ST_VIP_RMB takes an amount followed by a space and the yuan sign: 6 gives "6 元".
		/// ST_VIP_PRESENT and ST_VIP_TOPUP take gem amounts.
		/// </summary>
		public const string ST_VIP_RMB                                                      = "{0} 元";
		public const string ST_VIP_PRESENT                                                  = "另赠 {0}钻石";
		public const string ST_VIP_TOPUP                                                    = "充值 {0}钻石";
		public const string ST_VIP_PROMPT                                                   = "累计充值{0}钻石即可享受该特权";
		public const string ST_VIP_INHERIT                                                  = "继承VIP{0}所有特权";
		public const string ST_VIP_EXCHANGE_MONEY                                           = "每日可用钻石兑换金币{0}次";
		public const string ST_VIP_VITILITY                                                 = "每日可购买体力{0}次";
		public const string ST_VIP_ARENA                                                    = "每日可购买竞技场挑战次数{0}次";
		public const string ST_VIP_TRIAL                                                    = "每日可购买试炼场挑战次数{0}次";
		public const string ST_VIP_DEMONSOUL                                                = "每日最大购买聚魂次数{0}次";
		public const string ST_VIP_ELITE                                                    = "精英副本每日可重置{0}次";
		public const string ST_VIP_EXPEDITION                                               = "每日购买远征收获次数{0}次";
        public const string ST_VIP_SHOP                                                     = "每日商店重置次数{0}次";
		/// <summary>
		/// ST_VIP_INFINITE is a bare word with no slot. ST_VIP_ONLY_ONE starts with a space and a
		/// line feed, so when appended it places "限购1次" on a new line.
		/// </summary>
		public const string ST_VIP_INFINITE                                                 = "无限";
		public const string ST_VIP_ONLY_ONE                                                 = " \n限购1次";
		public const string ST_VIP_SUCCESS                                                  = "充值成功";
		public const string ST_VIP_MAXLEVEL                                                 = "VIP等级达到上限";
		public const string ST_VIP_NEXTVIP                                                  = "即可成为VIP{0}";
		public const string ST_VIP_VITALITY_MAX                                             = "今日体力购买已达上限";
		/// <summary>
		/// ST_VIP_BUY_VITALITY and ST_VITALITY_NOT_ENOUGH take the gem cost, then the vitality
		/// amount: (50, 120) gives "确定消耗50钻石购买120点体力吗？".
		/// </summary>
		public const string ST_VIP_BUY_VITALITY												= "确定消耗{0}钻石购买{1}点体力吗？";
		public const string ST_VITALITY_NOT_ENOUGH											= "体力不足，消耗{0}钻石购买{1}点体力吗？";
		public const string ST_VITALITY_MAX													= "体力已满，无法购买体力！";
		/// <summary>
		/// ST_VITALITY_TAKE takes an amount and two hours, and writes ":00" literally after each
		/// hour slot without padding. So (60, 12, 14) gives "领取60点体力【12:00-14:00】", while an hour
		/// of 9 shows as "9:00".
		/// </summary>
		public const string ST_VITALITY_TAKE												= "领取{0}点体力【{1}:00-{2}:00】";
		public const string ST_VITALITY_RECOVER												= "体力恢复{0}点";
		/// <summary>
		/// ST_VIP_TAKE_DAILY_REWARD takes the daily gem amount, and ST_VIP_TAKE_DAILY_REWARD_REMAIN
		/// takes the number of days left: 7 gives "剩余7天".
		/// </summary>
		public const string ST_VIP_TAKE_DAILY_REWARD										= "购买月卡每日领取{0}钻石";
		public const string ST_VIP_TAKE_DAILY_REWARD_REMAIN									= "剩余{0}天";
		public const string ST_VIP_GODDESS_UPGRADE_ONE_KEY                                  = "一键觉醒";
		public const string ST_VIP_STRENGTHEN_ONE_KEY                                       = "一键强化";
		
		public const string ST_MODULE_LOCKED												= "功能尚未开启，敬请期待";

        /// <summary>
        /// The login progress lines all use the ■ frame and have no slot.
        /// </summary>
        public const string ST_LOGIN_FETCH_NOTICE											= "■ 正在获取公告信息 ■";
        public const string ST_LOGIN_FETCH_SERVER_LIST                                      = "■ 正在获取服务器列表 ■";
        public const string ST_LOGIN_AUTH_ACCOUNT											= "■ 正在验证账号 ■";
		public const string ST_LOGIN_FETCH_SERVER_STATE                                     = "■ 正在获取服务器状态 ■";
		public const string ST_LOGIN_CHECK_AUTH_INFO										= "■ 正在检查平台授权 ■";
		public const string ST_LOGIN_FETCH_CHARACTER_LIST									= "■ 正在获取角色列表 ■";
		public const string ST_LOGIN_CONNECT_TO_SERVER                                      = "■ 连接中 ■";
		public const string ST_LOGIN_INITING												= "■ 初始化中 ■";

		/// <summary>
		/// The ST_WORD_* entries are bare feature names. Some match words held elsewhere, for
		/// example ST_WORD_HONOR and ST_HONOR both hold "荣誉", but they remain separate constants.
		/// </summary>
		public const string ST_WORD_EQUIPMENT												= "装备";
		public const string ST_WORD_SKILL													= "技能";
		public const string ST_WORD_GODDESS													= "女神";
		public const string ST_WORD_GALAXY													= "星辰";
		public const string ST_WORD_HALLOWPOWER												= "神力";
		public const string ST_WORD_DIVINITY												= "星座";
		public const string ST_WORD_HONOR                                                   = "荣誉";
        public const string ST_WORD_STARLEVEL                                               = "星级";
        public const string ST_WORD_ARENA                                                   = "众神之战";
        public const string ST_WORD_TRIALSITE                                               = "圣域之战";
        public const string ST_WORD_SLAVE													= "奴隶";
        public const string ST_WORD_EXPEDITION												= "燃烧远征";
        public const string ST_WORD_BEGIN													= "确认";
		public const string ST_WORD_SANCTUARY												= "冠军之战";
		/// <summary>
		/// ST_EXCHANGE_DOUBLE_TIME uses an uppercase X with spaces around it, unlike
		/// ST_GODDESS_MULTIPLE: 2 gives "暴击 X 2".
		/// </summary>
		public const string ST_EXCHANGE_REFRESH_REMAIN_TIME									= "今日还可刷新{0}次";
		public const string ST_EXCHANGE_DOUBLE_TIME											= "暴击 X {0}";

		public const string ST_SECTION_UNLOCK_CONDITION										= "■ 等级达到{0}开启下一章节 ■";
		/// <summary>
		/// ST_MISSION_UNLOCK_CONDITION takes the level, then the mission, and places {1} directly
		/// after "副本".
		/// </summary>
		public const string ST_MISSION_UNLOCK_CONDITION										= "■ 等级达到{0}开启副本{1} ■";
		/// <summary>
		/// ST_LEVEL_UNLOCK_MODULE uses an ASCII colon and a space before the module name.
		/// </summary>
		public const string ST_LEVEL_UNLOCK_MODULE											= "功能开启: {0}";

        public const string ST_ABILITY_PHYSICAL_IMMUNE                                      = "物攻免疫";
        public const string ST_ABILITY_MAGIC_IMMUNE                                         = "魔攻免疫";

		public const string ST_COMBAT_ABSORB_DAMAGE											= "伤害吸收";

		/// <summary>
		/// The redeem-code results are fixed banners with no slot.
		/// </summary>
		public const string ST_REDEEM_CANNOT_BE_NULL										= "■ 没有兑换码是不能领取奖励滴 ■";
		public const string ST_REDEEM_ALREADY_USED											= "■ 此兑换码已经被使用过了 ■";
		public const string ST_REDEEM_NOT_EXIST												= "■ 这个是兑换码么？表示识别不能啊 ■";
		public const string ST_REDEEM_FAILED												= "■ 兑换失败 ■";
		public const string ST_REDEEM_REWARD_TITLE											= "■ 获得兑换奖励 ■";

		/// <summary>
		/// ST_DIVINITY_RANK takes a tier and a level: (3, 7) gives "3阶7级".
		/// </summary>
		public const string ST_DIVINITY_RANK												= "{0}阶{1}级";

		/// <summary>
		/// ST_DEMONSOUL_TIMES takes the current and maximum counts. ST_DEMONSOUL_BUY_TIME takes the
		/// gem cost, then the count, and ST_DEMONSOUL_HARVEST_SOUL_OF_HERO appends a literal "%"
		/// without scaling, so 15 gives "15%".
		/// </summary>
		public const string ST_DEMONSOUL_TIMES                                              = "聚魂次数{0}/{1}";
		public const string ST_DEMONSOUL_MAX_TIME                                           = "■ 聚魂次数已达上限 ■";
		public const string ST_DEMONSOUL_VIP_TIME_NOT_ENOUGH                                = "■ 购买次数不足 ■\n提升VIP等级可增加购买次数呦";
		public const string ST_DEMONSOUL_BUY_TIME                                           = "■ 确定消耗{0}钻石购买{1}次聚魂么 ■";
		public const string ST_DEMONSOUL_HARVEST_SOUL_OF_HERO								= "收获时得到星魂概率 {0}%";

		public const string ST_UPGRADE_CLIENT_VERSION                                       = "■ 客户端更新啦 ■\n赶快去更新吧";

		public const string ST_DAILY_TASK_RECIEVED											= "■ 日常任务奖励已领取 ■";

		public const string ST_SKILL_UNLOCK_TITLE											= "{0}解锁";
		public const string ST_SKILL_UNLOCK_CONDITION										= "神力进阶至{0}后解锁";

		/// <summary>
		/// The color names are plain words and carry no color markup.
		/// </summary>
		public const string ST_COLOR_WHITE													= "白色";
		public const string ST_COLOR_GREEN													= "绿色";
		public const string ST_COLOR_BLUE													= "蓝色";
		public const string ST_COLOR_PURPLE													= "紫色";

		/// <summary>
		/// ST_TODAY_HOUR and ST_TOMORROW_HOUR take an hour with no padding, set off by spaces: 8
		/// gives "今日 8 点".
		/// </summary>
		public const string ST_TODAY_HOUR													= "今日 {0} 点";
		public const string ST_TOMORROW_HOUR												= "明日 {0} 点";

		public const string ST_NUMBERS_THOUSAND												= "千";

		public const string ST_NOTIFY_REPLACE_LOGIN                                         = "■ 您的账号已经在其他设备登录，请注意账号安全! ■";
        public const string ST_NOTIFY_AUTH_PAST_DUE                                         = "■ 登录过期，请重新登录 ■";
        /// <summary>
        /// ST_QQ_GROUP takes a group number after a full-width colon.
        /// </summary>
        public const string ST_QQ_GROUP                                                     = "QQ群：{0}";

		/// <summary>
		/// ST_EXPLORE_TIMES ends with a trailing space. ST_EXPLORE_RECOVER_TIME pads both fields to
		/// two digits inside 【】: (4, 7) gives "【04:07】". ST_EXPLORE_EXP holds the same "{0}/{1}" as
		/// ST_FIRST_BIAS_SECOND.
		/// </summary>
		public const string ST_EXPLORE_TIMES												= "剩余次数 {0}/{1} ";
		public const string ST_EXPLORE_RECOVER_TIME											= "【{0:00}:{1:00}】";
		public const string ST_EXPLORE_LEVEL												= "探索等级 {0}";
		public const string ST_EXPLORE_EXP													= "{0}/{1}";
		public const string ST_EXPLORE_REWARD												= "■ 获得 ■";
		/// <summary>
		/// ST_EXPLORE_EXP_CHANGED puts spaces around "+", like ST_NOTIFY_GODDESS_EXP_GAINED: 5
		/// gives "探索阅历 + 5".
		/// </summary>
		public const string ST_EXPLORE_EXP_CHANGED											= "探索阅历 + {0}";
		/// <summary>
		/// ST_EXPLORE_TIMES_NOT_ENOUGH is fixed text without the ■ frame.
		/// </summary>
		public const string ST_EXPLORE_TIMES_NOT_ENOUGH										= "探索次数不足";
	}
}
