// Part of the plain stand-in for the game's server: the in-memory state, one CharacterState per
// account, made from the CreateAndLogin request and changed by later requests. Nothing is stored on
// disk. Every member is called under the World's lock (GameSession takes it for each message).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using SolriVio.Base;

namespace SolriVio.GameServer
{
    public partial class CharacterState
    {
        public string Account;
        public string UID;
        public string Name;
        public RoleType Role;
        public int Level = 1;
        public int StarLevel = 1;
        public int VipLevel;
        public int Exp;
        public int Money;
        public int Gem;
        public int StrengthOfFaith;
        public int BlueDemonSoul;
        /// <summary>Item id to count, as the client's Items and UpdateItem hold them.</summary>
        public Dictionary<int, int> Items = new Dictionary<int, int>();
        public int Vitality;
        /// <summary>When the vitality below its maximum started its current point's period, DateTime.MinValue at the maximum.</summary>
        public DateTime VitalityClock = DateTime.MinValue;
        public int HonorLv;
        public int MaxMission;
        public int CurrentMission = -1;
        public int CurrentStep = -1;
        public List<int> OccupiedSteps = new List<int>();
        public Dictionary<string, int> GoalProgress = new Dictionary<string, int>();
        public int[] GoalsCompleteInfo = new int[0];
        /// <summary>The started mission's step rewards not yet taken, whether one was taken (its vitality paid), and its drops.</summary>
        public Dictionary<int, Dictionary<RewardType, int>> StepRewards = new Dictionary<int, Dictionary<RewardType, int>>();
        public bool IsStepRewardTaken;
        public int[] MissionDropRewards = new int[0];
        public Dictionary<string, int> FormationForMission;
        public string LastLoginMac;
        public int WorldChatMsgSendTimes;
        public List<int> CompletedNewbieGuides = new List<int>();

        /// <summary>The town the character is in (EnterCityTown's id), -1 when outside.</summary>
        public int CityTown = -1;
        /// <summary>posX, posY, posZ, rotX, rotY, rotZ, rotW as last sent.</summary>
        public float[] Transform = { 0, 0, 0, 0, 0, 0, 1 };

        /// <summary>
        /// Role in bits 29-31, model index (bits 24-28) and weapon index (bits 0-23) both 0, the
        /// first body and weapon model of the role (Character.GetRoleBySurface, GetModelIndexBySurface,
        /// GetWeaponIndexBySurface).
        /// </summary>
        public uint Surface
        {
            get { return (uint)Role << 29; }
        }

        /// <summary>
        /// Key/value pairs for CharacterInfo, typed as Character.refreshCharacter casts them. Surface
        /// comes last: its handlers (role templates, OnSurfaceChanged, the model) then see the rest.
        /// </summary>
        public object[] Fields()
        {
            return new object[] { "Name", Name, "Level", Level, "StarLevel", StarLevel }.Concat(MissionFields()).Concat(new object[]
            {
                "VipLevel", VipLevel, "Exp", Exp, "MaxExp", MaxExp, "Money", Money, "Gem", Gem,
                "Vitality", Vitality, "WorldChatMsgSendTimes", WorldChatMsgSendTimes, "CanTakeHonorReward", CanTakeHonorReward,
                "MaxEliteMission", MaxEliteMission, "EliteMissionGoalsCompleteInfo", EliteGoalsCompleteInfo,
                "CompletedNewbieGuides", CompletedNewbieGuides.ToArray(), "HonorLv", HonorLv, "Surface", Surface
            }).ToArray();
        }

        public object[] MissionFields()
        {
            return new object[]
            {
                "MaxMission", MaxMission, "CurrentMission", CurrentMission, "CurrentStep", CurrentStep,
                "OccupiedSteps", OccupiedSteps.ToArray(), "GoalsCompleteInfo", GoalsCompleteInfo,
                "IsStepRewardTaken", IsStepRewardTaken, "MissionDropRewards", MissionDropRewards
            };
        }

        /// <summary>The experience the next level costs (Formulas.CalcExpCostForLevelUp takes the level left, as Character.addExp reads it).</summary>
        public int MaxExp
        {
            get { return Formulas.CalcExpCostForLevelUp(Level); }
        }
    }

    public class World
    {
        public readonly object Lock = new object();
        public readonly DateTime StartTime = DateTime.Now;
        public readonly GameConfigs Configs;

        private readonly Dictionary<string, CharacterState> byAccount = new Dictionary<string, CharacterState>();
        private readonly Dictionary<string, GameSession> online = new Dictionary<string, GameSession>();
        private int nextUID = 1;

        /// <summary>The latest world chat messages, each as BroadcastWorldChatMessage built it.</summary>
        public readonly Queue<byte[]> WorldChat = new Queue<byte[]>();

        /// <summary>The redeem codes (RedeemCodes.json beside the program: Code, RedeemType, Bonus, ItemBonus), read at start,
        /// and the UIDs of the characters that used each code.</summary>
        public readonly JsonElement[] RedeemCodes;
        public readonly Dictionary<string, HashSet<string>> RedeemedBy = new Dictionary<string, HashSet<string>>();

        public World(GameConfigs configs)
        {
            Configs = configs;
            RedeemCodes = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "RedeemCodes.json"))).RootElement.EnumerateArray().ToArray();
        }

        public int CharacterCount
        {
            get { lock (Lock) return byAccount.Count; }
        }

        public int OnlineCount
        {
            get { lock (Lock) return online.Count; }
        }

        /// <summary>The UID of the account's character, or "" when it has none (ListServer).</summary>
        public string FindUID(string account)
        {
            lock (Lock)
            {
                CharacterState c;
                return account != null && byAccount.TryGetValue(account, out c) ? c.UID : string.Empty;
            }
        }

        public CharacterState Find(string account)
        {
            CharacterState c;
            return byAccount.TryGetValue(account, out c) ? c : null;
        }

        /// <summary>
        /// Checks a CreateAndLogin request in the order of CreateCharacterErrorCode and makes the
        /// character when it passes.
        /// </summary>
        public CreateCharacterErrorCode Create(string account, string name, int role, out CharacterState created)
        {
            created = null;
            if (string.IsNullOrEmpty(account) || role < (int)RoleType.Warrior || role > (int)RoleType.Sorceress)
            {
                return CreateCharacterErrorCode.Failed;
            }
            if (byAccount.ContainsKey(account))
            {
                return CreateCharacterErrorCode.CharacterAlreadyExist;
            }
            name = name == null ? string.Empty : name.Trim();
            if (name.Length == 0)
            {
                return CreateCharacterErrorCode.InvalidName;
            }
            if (byAccount.Values.Any(c => c.Name == name))
            {
                return CreateCharacterErrorCode.DuplicatedName;
            }
            created = new CharacterState
            {
                Account = account,
                UID = "C" + (nextUID++).ToString("D6"),
                Name = name,
                Role = (RoleType)role,
                Vitality = Formulas.CalcMaxVitality(1),
                CurrentMainlineTask = Configs.Rows("Tasks").Select(r => GameConfigs.Int(r, "ID", -1)).FirstOrDefault(-1),
                CurrentStoryTask = Configs.Rows("StoryTasks").Select(r => GameConfigs.Int(r, "ID", -1)).FirstOrDefault(-1)
            };
            byAccount.Add(account, created);
            return CreateCharacterErrorCode.Success;
        }

        /// <summary>Marks the character online in the session; returns the session it replaces, if any.</summary>
        public GameSession SetOnline(CharacterState character, GameSession session)
        {
            GameSession old;
            online.TryGetValue(character.Account, out old);
            online[character.Account] = session;
            return old == session ? null : old;
        }

        public void SetOffline(CharacterState character, GameSession session)
        {
            GameSession current;
            if (online.TryGetValue(character.Account, out current) && current == session)
            {
                online.Remove(character.Account);
            }
        }

        public IEnumerable<CharacterState> Characters
        {
            get { return byAccount.Values; }
        }

        public IEnumerable<GameSession> Online
        {
            get { return online.Values.Where(s => s.Character != null).ToList(); }
        }

        /// <summary>The sessions of the other characters in the same town.</summary>
        public IEnumerable<GameSession> InTown(CharacterState character)
        {
            return online.Values.Where(s => s.Character != null && s.Character != character && s.Character.CityTown >= 0
                && s.Character.CityTown == character.CityTown).ToList();
        }
    }
}
