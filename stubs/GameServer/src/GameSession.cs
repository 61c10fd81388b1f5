// Part of the plain stand-in for the game's server: one game connection. It reads the project's
// frames ('S','M', int16 total length including the 4-byte header, int16 code, payload; see
// 001 Connection.cs), unpacks them with SolriVio.Message's MessageCore and answers each request with
// the replies the client's Command executors handle, built from the request and the character's
// state in World.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Timer = System.Threading.Timer;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.GameServer
{
    public partial class GameSession
    {
        private const int PingSeconds = 30;

        private readonly World world;
        private readonly Stream stream;
        private readonly Dictionary<Type, Action<object[]>> handlers;
        private Timer pingTimer, vitalityTimer;
        private DateTime lastReply = DateTime.Now;
        private readonly Random random = new Random();

        public CharacterState Character { get; private set; }

        public GameSession(World world, Stream stream)
        {
            this.world = world;
            this.stream = stream;
            handlers = new Dictionary<Type, Action<object[]>>
            {
                { typeof(LoginCharacter), onLoginCharacter },
                { typeof(CreateAndLogin), onCreateAndLogin },
                { typeof(EnterCityTown), onEnterCityTown },
                { typeof(LeaveCityTown), args => leaveTown() },
                { typeof(BroadcastTransform), onBroadcastTransform },
                { typeof(Reply), args => lastReply = DateTime.Now },
                { typeof(MissionStart), onMissionStart },
                { typeof(MissionMoveStep), args => onMissionStep((int)args[0]) },
                { typeof(MissionJumpStep), args => onMissionStep((int)args[0]) },
                { typeof(RequestFormationForMission), onRequestFormationForMission },
                { typeof(ChangeMissionFormation), onChangeMissionFormation },
                { typeof(VerifyMissionCombatResult), onVerifyMissionCombatResult },
                { typeof(RequestMissionBonus), onRequestMissionBonus },
                { typeof(VerifyEliteMissionCombatResult), onVerifyEliteMissionCombatResult },
                { typeof(VerifyExpeditionCombatResult), args => verify((int)args[1], ExpeditionCombatVerifyResult.Build) },
                { typeof(VerifyDragonCombatResult), onVerifyDragonCombatResult },
                { typeof(VerifyGodTrialCombatResult), onVerifyGodTrialCombatResult },
                { typeof(VerifyTitanCombatResult), onVerifyTitanCombatResult },
                { typeof(RequestWorldChatInfo), onRequestWorldChatInfo },
                { typeof(PostWorldChatMessage), onPostWorldChatMessage },
                { typeof(CompleteNewbieGuide), onCompleteNewbieGuide },
                { typeof(UseRedeemCode), onUseRedeemCode },
                { typeof(UpgradeStarLevel), onUpgradeStarLevel },
                { typeof(UpgradePetStarLevel), onUpgradePetStarLevel },
                { typeof(SynthesizeHero), onSynthesizeHero },
                { typeof(UpgradeSkill), onUpgradeSkill },
                { typeof(UpgradePetSkill), onUpgradePetSkill },
                { typeof(UpgradeDivinity), onUpgradeDivinity },
                { typeof(UpgradePetDivinity), onUpgradePetDivinity },
                { typeof(RecruitGoddess), onRecruitGoddess },
                { typeof(ActivateGoddess), onActivateGoddess },
                { typeof(UpgradeGoddess), onUpgradeGoddess },
                { typeof(UpgradeGoddessByOneKey), onUpgradeGoddessByOneKey },
                { typeof(UpgradeGoddessQualityLv), onUpgradeGoddessQualityLv },
                { typeof(InstallHallowPowerItem), onInstallHallowPowerItem },
                { typeof(PetInstallHallowPowerItem), onPetInstallHallowPowerItem },
                { typeof(UpgradeHallowPowerLv), onUpgradeHallowPowerLv },
                { typeof(PetUpgradeHallowPowerLv), onPetUpgradeHallowPowerLv },
                { typeof(StartSynthesizeDemonSoul), onStartSynthesizeDemonSoul },
                { typeof(GrowDemonSoulByMoney), onGrowDemonSoulByMoney },
                { typeof(GrowDemonSoulByGem), onGrowDemonSoulByGem },
                { typeof(HarvestDemonSoul), onHarvestDemonSoul },
                { typeof(BuyDemonSoulTimes), onBuyDemonSoulTimes },
                { typeof(BuyItem), onBuyItem },
                { typeof(RefreshShopItems), onRefreshShopItems },
                { typeof(OpenShop), args => { if (Character != null) Character.HasShopOpened = true; } },
                { typeof(RequestExchangeInfo), onRequestExchangeInfo },
                { typeof(Exchange), onExchange },
                { typeof(ItemExchange), onItemExchange },
                { typeof(BuyVitality), onBuyVitality },
                { typeof(RecieveVitality), onRecieveVitality },
                { typeof(ReportTencentPayInfo), onReportPay },
                { typeof(StrengthenEquipment), args => onStrengthenEquipment((string)args[0], false) },
                { typeof(StrengthenEquipmentByOneKey), args => onStrengthenEquipment((string)args[0], true) },
                { typeof(UpgradeEquipmentQuality), onUpgradeEquipmentQuality },
                { typeof(ComposeItem), onComposeItem },
                { typeof(CommonConjure), args => conjure(false, 1) },
                { typeof(GemConjure), args => conjure(true, 1) },
                { typeof(TenCommonConjure), args => conjure(false, 10) },
                { typeof(TenGemConjure), args => conjure(true, 10) },
                { typeof(ActivateGalaxyNode), onActivateGalaxyNode },
                { typeof(UpgradeHonorLevel), onUpgradeHonorLevel },
                { typeof(TakeHonorReward), onTakeHonorReward },
                { typeof(RequestExploreInfo), onRequestExploreInfo },
                { typeof(StartExplore), onStartExplore },
                { typeof(ExpeditionStart), onExpeditionStart },
                { typeof(ExpeditionMoveStep), onExpeditionMoveStep },
                { typeof(RequestExpeditionBonus), onRequestExpeditionBonus },
                { typeof(DragonRequireData), onDragonRequireData },
                { typeof(DragonRequireRefresh), onDragonRequireRefresh },
                { typeof(DragonClearCoolingTime), onDragonClearCoolingTime },
                { typeof(RequestTitanInfo), onRequestTitanInfo },
                { typeof(ResetTitanProgress), onResetTitanProgress },
                { typeof(TitanMoveStep), onTitanStep },
                { typeof(TitanJumpStep), onTitanJumpStep },
                { typeof(RequestTitanOpponent), onRequestTitanOpponent },
                { typeof(ChangeTitanFormation), onChangeTitanFormation },
                { typeof(BuyEliteMissionChallengeTimes), onBuyEliteMissionChallengeTimes },
                { typeof(CleanUpMission), onCleanUpMission },
                { typeof(CleanUpEliteMission), onCleanUpEliteMission },
                { typeof(RequestPVPOppoentInfo), onRequestPVPOppoentInfo },
                { typeof(RequestArenaGuard), onRequestArenaGuard },
                { typeof(ChallengeArenaGuard), onChallengeArenaGuard },
                { typeof(RefreshArenaOpponents), onRefreshArenaOpponents },
                { typeof(ArenaChallengeStart), onArenaChallengeStart },
                { typeof(ArenaCoolingDelay), onArenaCoolingDelay },
                { typeof(RequestChallengeOpponents), onRequestChallengeOpponents },
                { typeof(RefreshChallengeOpponents), onRefreshChallengeOpponents },
                { typeof(ChallengeStart), onChallengeStart },
                { typeof(OpenSanctuarySystem), onOpenSanctuarySystem },
                { typeof(RefreshSanctuaryOpponents), onRefreshSanctuaryOpponents },
                { typeof(SanctuaryChallengeStart), onSanctuaryChallengeStart },
                { typeof(RequestTotalSanctuaryPoint), onRequestTotalSanctuaryPoint },
                { typeof(RequestSlaves), onRequestSlaves },
                { typeof(RequestCandidateSlaves), onRequestCandidateSlaves },
                { typeof(RefreshCandidateSlaves), onRequestCandidateSlaves },
                { typeof(RequestRobSlaves), onRequestRobSlaves },
                { typeof(RefreshRobSlaves), onRequestRobSlaves },
                { typeof(StartCaptureSlave), args => onStartSlaveCombat(args, false) },
                { typeof(StartRobSlave), args => onStartSlaveCombat(args, true) },
                { typeof(HarvestMoneyFromSlave), onHarvestMoneyFromSlave },
                { typeof(SetSlaveServicePeriod), onSetSlaveServicePeriod },
                { typeof(RequestFormationForSlaveGuard), onRequestFormationForSlaveGuard },
                { typeof(ChangeSlaveGuardFormation), onChangeSlaveGuardFormation },
                { typeof(ChangePVPGuardFormation), onChangePVPGuardFormation },
                { typeof(RequestFormationForSanctuaryGuard), onRequestFormationForSanctuaryGuard },
                { typeof(ChangeSanctuaryGuardFormation), args => changeFormation("sanctuary-guard:" + (int)args[0], (Dictionary<string, int>)args[1]) },
                { typeof(ChangeSanctuaryGuardFormationEnd), args => Send(ChangeSanctuaryGuardFormationSucceed.Build()) },
                { typeof(ChangeSanctuaryFormation), onChangeSanctuaryFormation },
                { typeof(EliminateArenaCooling), args => { if (pay("Arena", "EliminateCoolingCost")) { Character.ArenaCoolingEnd = DateTime.MinValue; Send(EliminateArenaCooling.Build()); } } },
                { typeof(EliminateChallengeCooling), args => { if (pay("TrialSite", "EliminateCoolingCost")) Send(EliminateChallengeCooling.Build()); } },
                { typeof(EliminateSanctuaryCooling), args => { if (pay("Sanctuary", "EliminateCoolingCost")) Send(EliminateSanctuaryCooling.Build()); } },
                { typeof(BuyArenaChallengeTime), onBuyArenaChallengeTime },
                { typeof(BuySanctuaryChallengeTime), onBuySanctuaryChallengeTime },
                { typeof(RecieveArenaRankReward), onRecieveArenaRankReward },
                { typeof(RecieveSanctuaryRankReward), onRecieveSanctuaryRankReward },
                { typeof(RequestSanctuaryCombat), onRequestSanctuaryCombat },
                { typeof(ReadMail), onReadMail },
                { typeof(TakeMailRewards), onTakeMailRewards },
                { typeof(SubmitStoryTask), onSubmitStoryTask },
                { typeof(TakeAchievementReward), onTakeAchievementReward },
                { typeof(RecieveDailyTaskReward), onRecieveDailyTaskReward },
                { typeof(TakeDailyReward), onTakeDailyReward },
                { typeof(TakeSignInReward), onTakeSignInReward },
                { typeof(GMCommand), onGMCommand },
            };
        }

        /// <summary>Reads frames until the peer closes; the first 'S' was already read by Program.</summary>
        public void Run()
        {
            try
            {
                bool first = true;
                while (true)
                {
                    byte[] frame = readFrame(first);
                    first = false;
                    if (frame == null) break;
                    lock (world.Lock)
                    {
                        dispatch(frame);
                    }
                }
            }
            finally
            {
                if (pingTimer != null) pingTimer.Dispose();
                if (vitalityTimer != null) vitalityTimer.Dispose();
                lock (world.Lock)
                {
                    if (Character != null)
                    {
                        leaveTown();
                        world.SetOffline(Character, this);
                        Console.WriteLine("{0} ({1}) offline", Character.Name, Character.UID);
                    }
                }
            }
        }

        private byte[] readFrame(bool markRead)
        {
            // Resynchronises on the 'S','M' mark as the client's Connection.OnReceiveEvent does.
            while (true)
            {
                int s = markRead ? 'S' : stream.ReadByte();
                markRead = false;
                if (s < 0) return null;
                if (s != 'S') continue;
                int m = stream.ReadByte();
                if (m < 0) return null;
                if (m != 'M') continue;
                byte[] lengthBytes = readExactly(new byte[2], 0);
                if (lengthBytes == null) return null;
                short length = BitConverter.ToInt16(lengthBytes, 0);
                if (length < 6) continue;
                byte[] frame = new byte[length];
                frame[0] = (byte)'S';
                frame[1] = (byte)'M';
                frame[2] = lengthBytes[0];
                frame[3] = lengthBytes[1];
                return readExactly(frame, 4);
            }
        }

        private byte[] readExactly(byte[] buffer, int offset)
        {
            while (offset < buffer.Length)
            {
                int n = stream.Read(buffer, offset, buffer.Length - offset);
                if (n <= 0) return null;
                offset += n;
            }
            return buffer;
        }

        private void dispatch(byte[] frame)
        {
            Type type = null;
            object[] args = MessageCore.Instance.UnpackMessage(frame, ref type);
            short code = BitConverter.ToInt16(frame, 4);
            Action<object[]> handler;
            if (type == null)
            {
                Console.WriteLine("<- unknown code {0}, dropped", code);
            }
            else if (handlers.TryGetValue(type, out handler))
            {
                Console.WriteLine("<- {0} ({1})", type.Name, code);
                handler(args);
            }
            else
            {
                // Requests with no answer of their own (ReportTencentLoginInfo, SubmitStoryTask, ...).
                Console.WriteLine("<- {0} ({1}), accepted", type.Name, code);
            }
        }

        /// <summary>Sends one built message (code + payload, as Build returns it) in a frame.</summary>
        public void Send(byte[] message)
        {
            byte[] frame = new byte[message.Length + 4];
            frame[0] = (byte)'S';
            frame[1] = (byte)'M';
            Buffer.BlockCopy(BitConverter.GetBytes((short)frame.Length), 0, frame, 2, 2);
            Buffer.BlockCopy(message, 0, frame, 4, message.Length);
            try
            {
                lock (stream)
                {
                    stream.Write(frame, 0, frame.Length);
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }
        }

        private void trace(string name, object detail = null)
        {
            Console.WriteLine("-> {0}{1}", name, detail == null ? string.Empty : " " + detail);
        }

        #region Login

        /// <summary>LoginCharacter(account, ip, mac, platform, osVersion).</summary>
        private void onLoginCharacter(object[] args)
        {
            string account = (string)args[0];
            CharacterState character = world.Find(account);
            if (character == null)
            {
                // No character on this account: the client creates one (CreateAndLogin).
                Send(LoginCharacterResult.Build(LoginErrorCode.CharacterNotExist));
                trace("LoginCharacterResult", LoginErrorCode.CharacterNotExist);
                return;
            }
            character.LastLoginMac = (string)args[2];
            login(character);
        }

        /// <summary>CreateAndLogin, unpacked as (account, name, ip, mac, platform, osVersion, role).</summary>
        private void onCreateAndLogin(object[] args)
        {
            CharacterState created;
            CreateCharacterErrorCode result = world.Create((string)args[0], (string)args[1], (int)args[6], out created);
            Send(CreateCharacterResult.Build(result));
            trace("CreateCharacterResult", result);
            if (result != CreateCharacterErrorCode.Success) return;
            created.LastLoginMac = (string)args[3];
            Console.WriteLine("created {0} ({1}), {2}, account {3}", created.Name, created.UID, created.Role, created.Account);
            login(created);
        }

        /// <summary>The order the executors need: UID first (it creates the character), then its fields, then the end mark, then the result.</summary>
        private void login(CharacterState character)
        {
            if (Character != null && Character != character)
            {
                leaveTown();
                world.SetOffline(Character, this);
            }
            GameSession replaced = world.SetOnline(character, this);
            if (replaced != null)
            {
                replaced.Send(Kickout.Build(KickoutType.Replaced));
                replaced.leaveTown();
                replaced.Character = null;
                trace("Kickout to the former session", KickoutType.Replaced);
            }
            Character = character;
            Send(CharacterUIDInfo.Build(character.UID));
            Send(SolriVio.Message.CharacterInfo.Build(character.Fields()));
            Send(SolriVio.Message.CharacterInfo.Build("MaxCombatHeroNumber", maxCombatHeroNumber()));
            // The role's skills (CharacterSkills row) at their levels (1 until upgraded); the client's SkillsInfo holds only what is sent.
            foreach (JsonElement row in world.Configs.Rows("CharacterSkills"))
            {
                if (GameConfigs.Int(row, "Role", -1) != (int)character.Role) continue;
                foreach (string key in new[] { "BasicSkill", "NormalSkills", "UniqueSkills" })
                {
                    JsonElement v = row.GetProperty(key);
                    foreach (JsonElement id in v.ValueKind == JsonValueKind.Array ? v.EnumerateArray().ToArray() : new[] { v })
                        Send(SolriVio.Message.SkillInfo.Build(id.GetInt32(), character.SkillLevel(id.GetInt32())));
                }
            }
            pushHeroes(character);
            loginEconomy();
            Send(CharacterInfoEnd.Build());
            pushAdventureInfo();
            sendSocialInfo();
            recoverVitality(true);
            if (character.CurrentMission >= 0) sendStepRewards();
            Send(EliteMissionChallengeRecords.Build(character.EliteChallengeRecords));
            Send(EliteMissionResetTimes.Build(character.EliteResetTimes));
            Send(LoginCharacterResult.Build(LoginErrorCode.Success));
            trace("CharacterUIDInfo, CharacterInfo, CharacterInfoEnd, LoginCharacterResult", character.UID + " " + character.Name);

            if (pingTimer == null)
            {
                pingTimer = new Timer(_ => ping(), null, PingSeconds * 1000, PingSeconds * 1000);
                vitalityTimer = new Timer(_ => { lock (world.Lock) { recoverVitality(false); if (Character != null && DateTime.Now >= vitalityPresentChange) sendVitalityPresent(); } }, null, 1000, 1000);
            }
        }

        private void ping()
        {
            if ((DateTime.Now - lastReply).TotalSeconds > 3 * PingSeconds)
            {
                Console.WriteLine("no Reply from {0} for {1:F0} s", Character == null ? "?" : Character.UID, (DateTime.Now - lastReply).TotalSeconds);
            }
            Send(Ping.Build());
        }

        #endregion

        #region Town

        /// <summary>EnterCityTown(cityTownID, posX, posY, posZ, rotX, rotY, rotZ, rotW).</summary>
        private void onEnterCityTown(object[] args)
        {
            if (Character == null) return;
            leaveTown();
            Character.CityTown = (int)args[0];
            for (int i = 0; i < 7; i++) Character.Transform[i] = (float)args[i + 1];
            foreach (GameSession other in world.InTown(Character))
            {
                other.Send(appear(Character));
                Send(appear(other.Character));
                trace("CharacterAppear", Character.UID + " <-> " + other.Character.UID);
            }
        }

        private static byte[] appear(CharacterState c)
        {
            float[] t = c.Transform;
            return CharacterAppear.Build(c.UID, c.Name, c.Surface, (uint)c.HonorLv, t[0], t[1], t[2], t[3], t[4], t[5], t[6]);
        }

        private void leaveTown()
        {
            if (Character == null || Character.CityTown < 0) return;
            foreach (GameSession other in world.InTown(Character))
            {
                other.Send(CharacterDisappear.Build(Character.UID, Character.Name));
                trace("CharacterDisappear", Character.UID + " to " + other.Character.UID);
            }
            Character.CityTown = -1;
        }

        /// <summary>The client sends the seven floats without a UID; the others get them with it.</summary>
        private void onBroadcastTransform(object[] args)
        {
            if (Character == null) return;
            for (int i = 0; i < 7; i++) Character.Transform[i] = (float)args[i];
            float[] t = Character.Transform;
            foreach (GameSession other in world.InTown(Character))
            {
                other.Send(BroadcastTransform.Build(Character.UID, t[0], t[1], t[2], t[3], t[4], t[5], t[6]));
            }
        }

        #endregion

        #region Mission

        /// <summary>
        /// MissionStart(stage): the character stands on the first step of the stage's map; the
        /// mission's Drop items are its drops, and its monster steps share
        /// Formulas.CalcTotalMissionStepReward of experience and money (the last the rest).
        /// </summary>
        private void onMissionStart(object[] args)
        {
            if (Character == null) return;
            int stage = (int)args[0];
            Character.CurrentMission = stage;
            Character.CurrentStep = world.Configs.FirstStep(stage);
            Character.OccupiedSteps.Clear();
            Character.GoalProgress.Clear();
            if (Character.CurrentStep >= 0) Character.OccupiedSteps.Add(Character.CurrentStep);
            Character.MissionDropRewards = world.Configs.Drops(stage);
            Character.IsStepRewardTaken = false;
            Character.StepRewards.Clear();
            List<int> steps = world.Configs.MonsterSteps(stage);
            foreach (RewardType type in new[] { RewardType.Exp, RewardType.Money })
            {
                int total = Formulas.CalcTotalMissionStepReward(type, stage);
                for (int i = 0; i < steps.Count; i++)
                {
                    if (!Character.StepRewards.ContainsKey(steps[i])) Character.StepRewards[steps[i]] = new Dictionary<RewardType, int>();
                    Character.StepRewards[steps[i]][type] = i < steps.Count - 1 ? total / steps.Count : total - (steps.Count - 1) * (total / steps.Count);
                }
            }
            Send(ResetMissionProgress.Build());
            Send(SolriVio.Message.CharacterInfo.Build(Character.MissionFields()));
            sendStepRewards();
            Send(MissionStart.Build(stage));
            trace("ResetMissionProgress, CharacterInfo, MissionStart", "mission " + stage + " step " + Character.CurrentStep);
        }

        /// <summary>
        /// MissionMoveStep / MissionJumpStep(step), offline operations with no answer of their own.
        /// Reaching the mission's final step finishes it (the client opens MissionReward there) and
        /// opens the next mission: MaxMission is pushed.
        /// </summary>
        private void onMissionStep(int step)
        {
            if (Character == null || Character.CurrentMission < 0) return;
            Character.CurrentStep = step;
            if (!Character.OccupiedSteps.Contains(step)) Character.OccupiedSteps.Add(step);
            takeStepRewards(step);
            int mission = Character.CurrentMission;
            if (step == world.Configs.FinalStep(mission) && Character.MaxMission <= mission)
            {
                Character.MaxMission = mission + 1;
                Send(SolriVio.Message.CharacterInfo.Build("MaxMission", Character.MaxMission));
                trace("CharacterInfo", "MaxMission " + Character.MaxMission);
                onMissionCleared();
            }
            if (step != world.Configs.FinalStep(mission)) return;
            CountDailyTask(DailyTaskType.CompleteMissionTimes);
            completeMissionGoals(mission);
        }

        private void sendStepRewards()
        {
            Send(MissionStepRewardsInfoStart.Build());
            foreach (var rewards in Character.StepRewards) Send(MissionStepRewardsInfo.Build(rewards.Key, rewards.Value));
        }

        /// <summary>
        /// A step's rewards, as the client takes them itself (Character.MoveMissionStep): the first
        /// taken also pays Common.VitalityCostPerMission. The final step gives the drops
        /// (MissionDropEquipMats: the client adds one of each).
        /// </summary>
        private void takeStepRewards(int step)
        {
            Dictionary<RewardType, int> rewards;
            if (Character.StepRewards.Remove(step, out rewards))
            {
                if (!Character.IsStepRewardTaken) Character.Vitality -= world.Configs.Value("Common", "VitalityCostPerMission", 0);
                Character.IsStepRewardTaken = true;
                give(rewards, true);
                trace("step " + step + " rewards taken", string.Join(", ", rewards) + ", Vitality " + Character.Vitality);
            }
            if (step != world.Configs.FinalStep(Character.CurrentMission) || Character.MissionDropRewards.Length == 0) return;
            foreach (int item in Character.MissionDropRewards) Character.Items[item] = Character.Count(item) + 1;
            Send(MissionDropEquipMats.Build());
            trace("MissionDropEquipMats", string.Join(",", Character.MissionDropRewards));
            Character.MissionDropRewards = new int[0];
        }

        /// <summary>The heroes a formation holds (BaseFormationPanel checks it before placing one): the character, and
        /// those its honor level adds (HonorHeroNumbers rows up to that level).</summary>
        private int maxCombatHeroNumber()
        {
            return 1 + world.Configs.Rows("HonorHeroNumbers").Where(r => GameConfigs.Int(r, "HonorLv", 0) <= Character.HonorLv)
                .Sum(r => GameConfigs.Int(r, "AdditiveHeroNumber", 0));
        }

        /// <summary>The stored formation, or the character alone in cell 2 (front middle; FormationPositions
        /// indexes run from 1) until one is changed.</summary>
        private void onRequestFormationForMission(object[] args)
        {
            if (Character == null) return;
            if (Character.FormationForMission == null)
            {
                Character.FormationForMission = new Dictionary<string, int> { { Character.UID, 2 } };
            }
            Send(FormationForMission.Build(Character.FormationForMission));
            Send(FormationForMissionEnd.Build());
            trace("FormationForMission, FormationForMissionEnd", Character.FormationForMission.Count + " heroes");
        }

        /// <summary>ChangeMissionFormation({heroUID: cell}), an offline operation; cell -1 takes the hero out.</summary>
        private void onChangeMissionFormation(object[] args)
        {
            if (Character == null) return;
            if (Character.FormationForMission == null) Character.FormationForMission = new Dictionary<string, int>();
            foreach (var change in (Dictionary<string, int>)args[0])
            {
                if (change.Value < 0) Character.FormationForMission.Remove(change.Key);
                else Character.FormationForMission[change.Key] = change.Value;
            }
        }

        /// <summary>
        /// VerifyMissionCombatResult(mission, step, result, attackerDeaths, defenderDeaths, lastRound, rages).
        /// A result for the character's current mission is accepted; a win occupies the step, as
        /// the client already did (MissionStage.handleCombatEnded).
        /// </summary>
        private void onVerifyMissionCombatResult(object[] args)
        {
            if (Character == null) return;
            int mission = (int)args[0], step = (int)args[1], result = (int)args[2];
            bool valid = mission == Character.CurrentMission;
            Send(MissionCombatVerifyResult.Build(valid));
            trace("MissionCombatVerifyResult", valid);
            if (valid && result == (int)CombatResult.AttackerWin && !Character.OccupiedSteps.Contains(step))
            {
                Character.OccupiedSteps.Add(step);
            }
            // Goal progress (MissionCore's goal modules): CleanUp counts the won monster steps but the
            // boss's, NeverLose the lost combats.
            string goal = result != (int)CombatResult.AttackerWin ? "NeverLose" : step != world.Configs.BossStep(mission) ? "CleanUp" : null;
            if (!valid || goal == null) return;
            Character.GoalProgress[goal] = Character.GoalProgress.GetValueOrDefault(goal) + 1;
            Send(MissionGoalProgressUpdated.Build(mission, new Dictionary<string, int>(Character.GoalProgress)));
        }

        /// <summary>
        /// At the final step, the mission's goals met (Goal1-3, indexes of Mission.goalType: 1 CleanUp,
        /// 2 NeverLose) are set as bits of GoalsCompleteInfo[mission], goal i as bit i.
        /// </summary>
        private void completeMissionGoals(int mission)
        {
            JsonElement? row = world.Configs.Mission(mission);
            if (!row.HasValue) return;
            int index = 0, bits = 0;
            foreach (int goal in new[] { 1, 2, 3 }.Select(n => GameConfigs.Int(row.Value, "Goal" + n, 0)).Where(goal => goal > 0))
            {
                bool met = goal == 1 ? Character.GoalProgress.GetValueOrDefault("CleanUp") >= world.Configs.NormalMonsterSteps(mission)
                         : goal == 2 && Character.GoalProgress.GetValueOrDefault("NeverLose") == 0;
                if (met) bits |= 1 << index;
                index++;
            }
            if (Character.GoalsCompleteInfo.Length <= mission) Array.Resize(ref Character.GoalsCompleteInfo, mission + 1);
            Character.GoalsCompleteInfo[mission] |= bits;
            Send(SolriVio.Message.CharacterInfo.Build("GoalsCompleteInfo", Character.GoalsCompleteInfo));
        }

        /// <summary>
        /// The other locally played combats (elite mission, expedition, dragon, god trial, titan):
        /// a result that is a CombatResult is accepted.
        /// </summary>
        private void verify(int result, Func<bool, byte[]> build)
        {
            bool valid = Character != null && Enum.IsDefined(typeof(CombatResult), result);
            byte[] reply = build(valid);
            Send(reply);
            trace("CombatVerifyResult (" + BitConverter.ToInt16(reply, 0) + ")", valid);
        }

        /// <summary>
        /// RequestMissionBonus: one reward per box of MissionRewardPanel (three), the mission's
        /// ChestDrops that are the goddess's tear (RewardType.TearOfGoddess, the only item a box
        /// shows) first, then money of one, two, three times Formulas.CalcBaseMoneyForMissionRewards;
        /// the drawn one is given, and the mission ends.
        /// </summary>
        private void onRequestMissionBonus(object[] args)
        {
            if (Character == null) return;
            int baseMoney = Formulas.CalcBaseMoneyForMissionRewards();
            JsonElement? row = world.Configs.Mission(Character.CurrentMission);
            List<int> tears = world.Configs.Rows("Items").Where(r => GameConfigs.Int(r, "Type", -1) == (int)ItemType.TearOfGoddess).Select(r => GameConfigs.Int(r, "Id", -1)).ToList();
            List<int> contents = (row.HasValue ? row.Value.GetProperty("ChestDrops").EnumerateArray().Select(d => d.GetInt32()) : new int[0])
                .Where(tears.Contains).Take(3).SelectMany(item => new[] { (int)RewardType.TearOfGoddess, 1 }).ToList();
            for (int times = 1; contents.Count < 6; times++) contents.AddRange(new[] { (int)RewardType.Money, times * baseMoney });
            int resultIndex = random.Next(contents.Count / 2);
            if (contents[2 * resultIndex] == (int)RewardType.TearOfGoddess) setItem(tears[0], Character.Count(tears[0]) + 1);
            else give(new Dictionary<RewardType, int> { { RewardType.Money, contents[2 * resultIndex + 1] } });
            Send(MissionBonus.Build(resultIndex, contents.ToArray()));
            // The chest ends the mission: no mission is in progress any more.
            Character.CurrentMission = Character.CurrentStep = -1;
            Character.OccupiedSteps.Clear();
            Character.StepRewards.Clear();
            Character.IsStepRewardTaken = false;
            Send(ResetMissionProgress.Build());
            trace("MissionBonus, ResetMissionProgress", "box " + resultIndex + ": " + (RewardType)contents[2 * resultIndex] + " " + contents[2 * resultIndex + 1]);
        }

        #endregion

        #region Chat, newbie guide, redeem code

        /// <summary>The kept messages between WorldChatInfoBegin and WorldChatInfoEnd.</summary>
        private void onRequestWorldChatInfo(object[] args)
        {
            if (Character == null) return;
            Send(WorldChatInfoBegin.Build());
            foreach (byte[] message in world.WorldChat) Send(message);
            Send(WorldChatInfoEnd.Build());
            trace("WorldChatInfoBegin, BroadcastWorldChatMessage x" + world.WorldChat.Count + ", WorldChatInfoEnd");
        }

        /// <summary>
        /// PostWorldChatMessage(text): free up to Chat.FreeMsgCountPerDay messages, then
        /// Chat.GemCostPerMsg gems each (WorldChatInvalid when the gems are short); sent to everyone
        /// online and kept for the next RequestWorldChatInfo (Chat.MaxDisplayedMsgCount).
        /// </summary>
        private void onPostWorldChatMessage(object[] args)
        {
            if (Character == null) return;
            int cost = Character.WorldChatMsgSendTimes < world.Configs.Value("Chat", "FreeMsgCountPerDay", 0)
                ? 0 : world.Configs.Value("Chat", "GemCostPerMsg", 0);
            if (Character.Gem < cost)
            {
                Send(WorldChatInvalid.Build());
                trace("WorldChatInvalid", "Gem " + Character.Gem + " < " + cost);
                return;
            }
            Character.Gem -= cost;
            Character.WorldChatMsgSendTimes++;
            byte[] message = BroadcastWorldChatMessage.Build(Character.UID, Character.Name, Character.Level, Character.StarLevel,
                0, Character.Surface, (string)args[0], DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            world.WorldChat.Enqueue(message);
            while (world.WorldChat.Count > Math.Max(1, world.Configs.Value("Chat", "MaxDisplayedMsgCount", 50))) world.WorldChat.Dequeue();
            Send(SolriVio.Message.CharacterInfo.Build("WorldChatMsgSendTimes", Character.WorldChatMsgSendTimes, "Gem", Character.Gem));
            foreach (GameSession session in world.Online) session.Send(message);
            trace("BroadcastWorldChatMessage to all online", Character.Name + ": " + args[0]);
        }

        /// <summary>CompleteNewbieGuide(id): the id joins CompletedNewbieGuides, which is pushed.</summary>
        private void onCompleteNewbieGuide(object[] args)
        {
            if (Character == null) return;
            int id = (int)args[0];
            if (!Character.CompletedNewbieGuides.Contains(id)) Character.CompletedNewbieGuides.Add(id);
            Send(SolriVio.Message.CharacterInfo.Build("CompletedNewbieGuides", Character.CompletedNewbieGuides.ToArray()));
            trace("CharacterInfo", "CompletedNewbieGuides " + string.Join(",", Character.CompletedNewbieGuides));
        }

        /// <summary>
        /// UseRedeemCode(code): a code of World.RedeemCodes gives its Bonus and ItemBonus, once in all when
        /// Normal and once to each character when Shared (AlreadyUsed after); any other code does not exist.
        /// </summary>
        private void onUseRedeemCode(object[] args)
        {
            if (Character == null) return;
            string code = (string)args[0];
            JsonElement row = world.RedeemCodes.FirstOrDefault(r => GameConfigs.Str(r, "Code") == code);
            HashSet<string> users;
            RedeemErrorCode result = row.ValueKind != JsonValueKind.Object ? RedeemErrorCode.NotExist
                : world.RedeemedBy.TryGetValue(code, out users) && (Enum.Parse<RedeemType>(GameConfigs.Str(row, "RedeemType")) == RedeemType.Normal || users.Contains(Character.UID))
                ? RedeemErrorCode.AlreadyUsed : RedeemErrorCode.Success;
            Dictionary<RewardType, int> props = result == RedeemErrorCode.Success ? bonusOf(row) : new Dictionary<RewardType, int>();
            Dictionary<int, int> items = result == RedeemErrorCode.Success ? itemBonusOf(row) : new Dictionary<int, int>();
            if (result == RedeemErrorCode.Success)
            {
                if (!world.RedeemedBy.ContainsKey(code)) world.RedeemedBy[code] = new HashSet<string>();
                world.RedeemedBy[code].Add(Character.UID);
                give(props);
                giveItems(items);
            }
            Send(RedeemCodeUseResult.Build(result, props, items));
            trace("RedeemCodeUseResult", code + " " + result);
        }

        #endregion
    }
}
