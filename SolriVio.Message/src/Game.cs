/*
 * Registers every game message type with MessageCore under a numeric code and binds each type's
 * static Unpack as its decoder, then calls the combat registration. The codes are written nowhere
 * as constants. Each one comes from the type's position in a single list, starting at 8192, so the
 * list order defines the numbering. The Build methods, as seen in Character.cs, pass their own
 * typeof to BuildWithCode, and these are the same Type objects registered here. Adding, removing
 * or reordering an entry renumbers every type after it.
 */
using System;
using System.Collections.Generic;

namespace SolriVio.Message
{
    /// <summary>
    /// Static holder for the registration entry point. It keeps no state of its own; every
    /// registration goes to MessageCore.Instance.
    /// </summary>
    public static class Game
    {
        /// <summary>
        /// Takes no input and returns nothing. Its only effects are one RegisterMessage call per
        /// listed type, in list order, followed by Combat.RegisterCombatMessages.
        /// </summary>
        public static void RegisterGameMessages()
        {
            // Order matters: the entry at zero-based position n gets code 8192 + n. The category
            // headings and the blank line inside the initializer are comments and whitespace, and
            // they consume no codes. Appending a new type at the end keeps existing codes stable,
            // while inserting one in the middle shifts every later code. Each listed type must
            // expose one public static Unpack that fits UnpackMethod, as the Character.cs classes
            // do with byte[] in and object[] out.
            List<Type> types = new List<Type>()
            {
                // I/O
                typeof(CreateAndLogin),
                typeof(LoginCharacter),
                typeof(LoginCharacterResult),
                typeof(ClientReady),
                typeof(EnterCityTown),
                typeof(LeaveCityTown),
                typeof(CharacterAppear),
                typeof(CharacterDisappear),
                typeof(BroadcastTransform),
                typeof(BroadcastSurface),
                typeof(CharacterUIDInfo),
                typeof(CharacterInfo),
                typeof(CharacterInfoEnd),
                typeof(CharacterLevelChanged),
                typeof(CharacterStarLevelChanged),
                typeof(UpgradeStarLevel),
                typeof(BuyVitality),
				typeof(BuyVitalitySuccessful),
				typeof(RecieveVitality),
				typeof(RecieveVitalityInfo),
                // 技能信息
                typeof(SkillInfo),
                typeof(UpgradeSkill),
                // 试炼
				typeof(ShouldRefreshChallengeOpponents),
				typeof(ResetChallengeOpponents),
				typeof(ChallengeOpponentUIDInfo),
				typeof(ChallengeOpponentInfo),
				typeof(ChallengeSucceeded),
				typeof(ChallengeReward),
				typeof(RequestChallengeOpponents),
				typeof(ChallengeCoolingDelay),
				typeof(EliminateChallengeCooling),
				typeof(RefreshChallengeOpponents),
				typeof(ChallengeStart),
                // 竞技场
                typeof(ArenaGuardInfo),
				typeof(ResetArenaOpponents),
				typeof(ArenaOpponentInfo),
				typeof(ArenaReward),
				typeof(RequestArenaGuard),
				typeof(ChallengeArenaGuard),
				typeof(RefreshArenaOpponents),
				typeof(ArenaChallengeStart),
				typeof(ArenaCoolingDelay),
				typeof(EliminateArenaCooling),
                typeof(BuyArenaChallengeTime),
                typeof(ArenaChallengeInvalid),
                typeof(RecieveArenaRankReward),
				typeof(RecieveArenaRankRewardReturn),
				typeof(ArenaGetDeltaTime),
				typeof(ArenaReturnDeltaTime),
                typeof(EquipmentInfo),
				typeof(EquipmentIDInfo),
				typeof(EquipmentLevelInfo),
                typeof(StrengthenEquipment),
				typeof(StrengthenEquipmentByOneKey),
				typeof(UpgradeEquipmentQuality),
				typeof(Items),
				typeof(UpdateItem),
				typeof(ComposeItem),
				// 宠物
				typeof(PetInfo),
				typeof(PetInfoSendCompleted),
				typeof(PetDivinityInfo),
				typeof(PetStarLevelInfo),
				typeof(UpgradePetSkill),
				typeof(UpgradePetDivinity),
				typeof(UpgradePetStarLevel),
				typeof(SynthesizeHero),
				typeof(DropPet),
				typeof(PetEquipmentInfo),
				typeof(PetEquipmentIDInfo),
				typeof(PetEquipmentLevelInfo),
				typeof(StrengthenPetEquipment),
				typeof(StrengthenPetEquipmentByOneKey),
				typeof(UpgradePetEquipmentQuality),
				typeof(ObtainedPet),
				typeof(PetSkillInfo),
				typeof(UpgradePetSkillSuccess),
				// 阵型
				typeof(RequestFormationForMission),
				typeof(FormationForMissionEnd),
				typeof(FormationForMission),
				typeof(ChangeMissionFormation),
				typeof(ChangeMissionFormationSucceeded),
				typeof(ChangeMissionFormationFailed),
				typeof(RequestFormationForPVPGuard),
				typeof(FormationForPVPGuardEnd),
				typeof(FormationForPVPGuard),
				typeof(ChangePVPGuardFormation),
				typeof(ChangePVPGuardFormationSucceeded),
				typeof(ChangePVPGuardFormationFailed),
				typeof(RequestFormationForSlaveGuard),
				typeof(FormationForSlaveGuard),
				typeof(FormationForSlaveGuardEnd),
				typeof(ChangeSlaveGuardFormation),
				typeof(ChangeSlaveGuardFormationSucceed),
				typeof(ChangeSlaveGuardFormationFailed),
				// 技能升级
				typeof(UpgradeCharacterSkillSuccess),
                typeof(UpgradeDivinity),
                // 天命
                typeof(DivinityInfo),
				typeof(UpgradeHonorLevel),
                // 副本
				typeof(ResetMissionProgress),
				typeof(MissionStepRewardsInfoStart),
				typeof(MissionStepRewardsInfo),
				typeof(MissionStart),
				typeof(MissionMoveStep),
				typeof(FireMissionEvent),
				typeof(OpenMissionEvent),
				typeof(MissionJumpStep),
				typeof(RequestMissionBonus),
				typeof(MissionBonus),
				typeof(MissionGoalCompleteInfoUpdated),
				typeof(CleanUpMission),
				typeof(CleanUpMissionResult),
				typeof(MissionGoalProgressUpdated),
				typeof(MissionDropEquipMats),
				typeof(MissionEventsInfo),
				typeof(MissionEventRewardsInfoStart),
				typeof(MissionEventRewardsInfo),
				typeof(MissionEventStatusesInfo),
				// 探险
				typeof(ResetExpeditionProgress),
				typeof(ExpeditionStart),
				typeof(ExpeditionMoveStep),
				typeof(RequestExpeditionBonus),
				typeof(ExpeditionBonus),
				typeof(TaskCompleted),
				typeof(TaskInfoUpdated),
                // 祭灵
                typeof(CommonConjure),
                typeof(GemConjure),
                typeof(ConjureOutputSoulOfHero),
                typeof(ConjureOutputHero),
                typeof(ConjureOutputFaith),
                typeof(ConjureOutputItem),
                typeof(ConjureOutputMoney),
                typeof(TenCommonConjure),
                typeof(TenGemConjure),
                // 恶魔
                typeof(StartSynthesizeDemonSoul),
                typeof(GrowDemonSoulByGem),
                typeof(GrowDemonSoulByMoney),
                typeof(HarvestDemonSoul),
                typeof(ReturnHarvestDemonSoul),
                typeof(DemonSoulNodeInfo),
                typeof(BuyDemonSoulTimes),
				// 兑换
                typeof(Exchange),
                typeof(RequestExchangeInfo),
                typeof(ExchangeInfoUpdated),
                typeof(ExchangeStrengOfFaithSucceed),
                typeof(ExchangeMoneySucceed),
                typeof(ItemExchange),
				// 商店
				typeof(RefreshNextRefreshTime),
				typeof(RefreshShopInfos),
                typeof(BuyItem),
				typeof(ShopItemsOwned),
				typeof(RefreshShopItems),
				typeof(OpenShop),
				typeof(ResetShopInfo),
				// 日常奖励
				typeof(TakeDailyReward),
				typeof(TakeHonorReward),
				typeof(DailyRewardInfo),
				typeof(TakeDailyRewardReturn),
				// 女神
				typeof(UpgradeGoddess),
				typeof(UpgradeGoddessByOneKey),
				typeof(GoddessInfo),
				typeof(ActivateGoddess),
				typeof(GoddessGainExp),
				typeof(GoddessGainExpByOneKey),
				typeof(UpgradeGoddessQualityLv),
				typeof(ActivateGalaxyNode),
				// 剧情任务
				typeof(SubmitStoryTask),
				typeof(ActivateStoryTask),
                // 新手指引
                typeof(CompleteNewbieGuide),
				// GM
				typeof(GMCommand),
				typeof(GMCombatResult),
				// 战斗校验
				typeof(VerifyMissionCombatResult),
				typeof(MissionCombatVerifyResult),
				typeof(VerifyEliteMissionCombatResult),
				typeof(EliteMissionCombatVerifyResult),
				typeof(VerifyExpeditionCombatResult),
				typeof(ExpeditionCombatVerifyResult),
				// 屠龙
				typeof(VerifyDragonCombatResult),
				typeof(DragonCombatVerifyResult),
				typeof(GodTrialCombatVerifyResult),
				typeof(VerifyGodTrialCombatResult),
                // 精英副本
                typeof(EliteMissionChallengeRecords),
                typeof(EliteMissionResetTimes),
                typeof(ResetEliteMissionChallengeRecords),
                typeof(BuyEliteMissionChallengeTimes),
                typeof(BuyEliteMissionChallengeTimesResult),
                typeof(EliteMissionBonus),
                typeof(CleanUpEliteMissionResult),
                typeof(CleanUpEliteMission),
                typeof(CreateCharacterResult),
				// 召唤女神
				typeof(RecruitGoddess),
				typeof(PetFieldsUpdated),
				// 俘虏
				typeof(RequestSlaves),
				typeof(RequestCandidateSlaves),
				typeof(RequestRobSlaves),
				typeof(RefreshCandidateSlaves),
				typeof(RefreshRobSlaves),
				typeof(SlaveAttribute),
				typeof(CandidateSlaveAttribute),
				typeof(RobSlaveAttribute),
				typeof(CandidateSlaveOwnerAttribute),
				typeof(RobSlaveOwnerAttribute),
				typeof(StartCaptureSlave),
				typeof(StartRobSlave),
				typeof(CaptureSlaveInvalid),
				typeof(RobSlaveInvalid),
				typeof(SlaveIsNone),
				typeof(SlaveIsUnderProtection),
				typeof(RobSlaveIsUnderProtection),
				typeof(RequireConfirmRobSlave),
				typeof(CaptureSlaveSucceeded),
				typeof(CaptureSlaveFailed),
				typeof(RobSlaveSucceeded),
				typeof(RobSlaveFailed),
				typeof(ResetCandidateSlaves),
				typeof(ResetRobSlaves),

				typeof(HarvestMoneyFromSlave),
				typeof(BleedSlaveWhite),
				typeof(LiberateSlave),
				typeof(LiberateSlaveSucceeded),
				typeof(SlaveIsRobbed),
				typeof(SlaveExpire),
                typeof(CaptureSlaveIndexes),
                typeof(HasRobSlave),
                typeof(SlaveRecordInfo),
				typeof(SetSlaveServicePeriod),
				// 宝物
				typeof(HallowPowerInfo),
				typeof(PetHallowPowerInfo),
				typeof(InstallHallowPowerItem),
				typeof(PetInstallHallowPowerItem),
				typeof(UpgradeHallowPowerLv),
				typeof(PetUpgradeHallowPowerLv),
				// 屠龙
				typeof(DragonCombatEnd),
				typeof(DragonGetReward),
				typeof(DragonRecieveRefresh),
				typeof(DragonRequireRefresh),
				typeof(DragonClearCoolingTime),
				typeof(DragonNextDay),
				typeof(DragonRecieveData),
				typeof(DragonRequireData),
				typeof(GodTrialCombatEnd),
				typeof(GodTrialInfo),
				// VIP
				typeof(RefreshVipData),
				typeof(RecoverVipData),
				typeof(GetVipCardReward),
                typeof(RefreshVipVitalityBuyTimes),
				// 队伍战力
				typeof(NoticeTeamForce),
				// 签到
				typeof(RefreshSignInOutputs),
				typeof(TakeSignInReward),
				typeof(RefreshRecieveSignInIndexes),
				typeof(ReturnSignInRewardIndex),
				typeof(RefreshHasRecieveSignIn),
				// 成就
				typeof(TakeAchievementReward),
				typeof(AchievementInfo),
				typeof(TakeAchievementRewardReturn),
				// 礼包码
				typeof(UseRedeemCode),
				typeof(RedeemCodeUseResult),
                // 泰坦
                typeof(FireTitanEvent),
                typeof(OpenTitanEvent),
                typeof(TitanMoveStep),
                typeof(TitanJumpStep),
                typeof(TitanEventsInfo),
                typeof(TitanEventStatusesInfo),
                typeof(RequestTitanInfo),
                typeof(RequestTitanOpponent),
				typeof(RequestTitanOpponentFailed),
				typeof(TitanOpponentInfo),
				typeof(TitanOpponentSkillsInfo),
				typeof(TitanOpponentFormationForPVPGuard),
				typeof(TitanOpponentPetInfo),
				typeof(TitanOpponentGoddessInfo),
				typeof(TitanItemRewardsInfo),
				typeof(TitanPropRewardsInfo),
				typeof(FormationForTitan),
				typeof(ChangeTitanFormation),
				typeof(ChangeTitanFormationSucceeded),
				typeof(ChangeTitanFormationFailed),
				typeof(TitanConsumeInfo),
				typeof(TitanOpponentConsumeInfo),
				typeof(ResetTitanProgress),
				typeof(TitanInfoEnd),
				typeof(VerifyTitanCombatResult),
				typeof(TitanCombatVerifyResult),
				// 后台通知消息
				typeof(BackGroundNotice),
				// 世界聊天
				typeof(RequestWorldChatInfo),
				typeof(WorldChatInfoBegin),
				typeof(WorldChatInfoEnd),
				typeof(PostWorldChatMessage),
				typeof(BroadcastWorldChatMessage),
				typeof(WorldChatInvalid),
				// 日常任务
				typeof(DailyTaskInfo),
				typeof(ResetDailyTask),
				typeof(RecieveDailyTaskReward),
				// PVP
				typeof(RequestPVPOppoentInfo),
				typeof(PVPOppoentInfoEnd),
				typeof(PVPOpponentFormationInfo),
				typeof(PVPOpponentInfo),
				typeof(PVPOpponentPetInfo),
				typeof(PVPOpponentGoddessInfo),
				// 邮件
				typeof(MailInfo),
				typeof(ReadMail),
				typeof(TakeMailRewards),
				typeof(TakeMailRewardsResult),
				// SDK
                typeof(ReportTencentLoginInfo),
				typeof(DebugCharge),
				typeof(ReportTencentPayInfo),
				// 账号
				typeof(Kickout),
                // 龙宫宝库
                typeof(ResetSanctuaryOpponents),
				typeof(SanctuaryOpponentInfo),
				typeof(SanctuaryReward),
				typeof(RefreshSanctuaryOpponents),
				typeof(SanctuaryChallengeStart),
				typeof(SanctuaryCoolingDelay),
				typeof(EliminateSanctuaryCooling),
                typeof(BuySanctuaryChallengeTime),
                typeof(SanctuaryChallengeInvalid),
                typeof(RecieveSanctuaryRankReward),
                typeof(RecieveSanctuaryRankRewardReturn),
                // 龙宫
				typeof(ChangeSanctuaryGuardFormationFailed),
				typeof(ChangeSanctuaryGuardFormationSucceed),
				typeof(ChangeSanctuaryGuardFormation),
				typeof(FormationForSanctuaryGuard),
                typeof(FormationForSanctuary),
				typeof(FormationForSanctuaryGuardEnd),
				typeof(RequestFormationForSanctuaryGuard),
				typeof(ChangeSanctuaryFormationFailed),
				typeof(ChangeSanctuaryFormationSucceed),
				typeof(ChangeSanctuaryFormation),
				typeof(SanctuaryRoundInfo),
				typeof(RequestTotalSanctuaryPoint),
				typeof(TotalSanctuaryPoint),
				typeof(OpenSanctuarySystem),
				typeof(RequestSanctuaryCombat),
				typeof(CanRequestSanctuaryCombat),
                typeof(ChangeSanctuaryGuardFormationEnd),
				// 探索
				typeof(RequestExploreInfo),
				typeof(ExploreInfoEnd),
				typeof(StartExplore),
				typeof(ExploreSucceed),
				typeof(ExploreFailed),
            };

            // The first code handed out. Trace: CreateAndLogin gets 8192, LoginCharacter gets
            // 8193, and BroadcastTransform, the ninth entry, gets 8200. Because code is a short,
            // 24,576 types fit before the counter would pass short.MaxValue (32767), and the
            // current list is far below that.
            short code = 8192;
            // A foreach over a List follows insertion order, and that order is what ties each type
            // to its code.
            foreach(Type type in types)
            {
                // The post-increment passes the current code, then advances it for the next type.
                // GetMethod("Unpack") finds the public Unpack by name; for a type with none it
                // returns null and CreateDelegate throws. An overloaded Unpack would make
                // GetMethod throw AmbiguousMatchException. CreateDelegate also throws when the
                // signature does not bind to UnpackMethod. Any of these throws stops the loop, so
                // that type and every type after it stay unregistered.
                MessageCore.Instance.RegisterMessage(type, code++, (UnpackMethod)Delegate.CreateDelegate(typeof(UnpackMethod), type.GetMethod("Unpack")));
            }

            // Combat messages are registered only after the loop has finished. Whatever numbering
            // they use is decided inside RegisterCombatMessages.
            Combat.RegisterCombatMessages();
        }
    }
}
