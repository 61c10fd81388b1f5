// Part of the plain stand-in for the game's server: mail, main-line and story tasks, achievements,
// daily tasks, the online-time daily reward, sign-in, GM commands and notices. Everything is
// computed from the config tables (Tasks, StoryTasks, Achievements, DailyTasks, DailyReward) and
// the character's in-memory state; mail and notices come from GM commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.GameServer
{
    public class MailState
    {
        public string UID, Title, Content;
        public long Time;
        public Dictionary<RewardType, int> PropRewards = new Dictionary<RewardType, int>();
        public Dictionary<int, int> ItemRewards = new Dictionary<int, int>();
        public MailStatus Status;
    }

    public partial class CharacterState
    {
        public List<MailState> Mails = new List<MailState>();
        /// <summary>The first Tasks and StoryTasks rows' IDs at creation (World.Create); the last task stays current once completed, the story task is -1 once all are done.</summary>
        public int CurrentMainlineTask = -1;
        public bool IsMainlineTaskCompleted;
        public int CurrentStoryTask = -1;
        /// <summary>Achievement ids whose reward was taken.</summary>
        public HashSet<int> TakenAchievements = new HashSet<int>();
        public Dictionary<int, int> DailyTaskProgress = new Dictionary<int, int>();
        public HashSet<int> DailyTasksRecieved = new HashSet<int>();
        public int DailyRewardsTaken;
        public DateTime LoginTime = DateTime.Now;
        public List<int> SignInIndexes = new List<int>();
        public DateTime LastSignInDay;
    }

    public partial class GameSession
    {
        private const int SignInSlots = 7;

        /// <summary>Sent at login before the result: mails, tasks, achievements, daily tasks, daily reward and sign-in.</summary>
        private void sendSocialInfo()
        {
            Character.LoginTime = DateTime.Now;
            foreach (MailState mail in Character.Mails) sendMail(mail);
            Send(SolriVio.Message.CharacterInfo.Build("CurrentStoryTask", Character.CurrentStoryTask));
            Send(TaskInfoUpdated.Build(Character.CurrentMainlineTask, Character.IsMainlineTaskCompleted));
            CheckMainlineTask();
            refreshAchievements();
            foreach (JsonElement row in world.Configs.Rows("DailyTasks"))
            {
                int type = GameConfigs.Int(row, "DailyTaskType", -1);
                Send(SolriVio.Message.DailyTaskInfo.Build(type, Character.DailyTaskProgress.GetValueOrDefault(type), Character.DailyTasksRecieved.Contains(type)));
            }
            sendDailyRewardInfo();
            sendSignIn();
            trace("MailInfo x" + Character.Mails.Count + ", TaskInfoUpdated, AchievementInfo, DailyTaskInfo, DailyRewardInfo, sign-in");
        }

        private void sendMail(MailState mail)
        {
            Send(SolriVio.Message.MailInfo.Build(mail.UID, mail.Title, mail.Content, mail.Time, mail.PropRewards, mail.ItemRewards, mail.Status));
        }

        /// <summary>
        /// Adds the rewards to the character and sends the changed fields. credited: the client added
        /// them itself (Character.doPropBonus), its experience raising its level too.
        /// </summary>
        private void give(Dictionary<RewardType, int> rewards, bool credited = false)
        {
            List<object> fields = new List<object>();
            foreach (KeyValuePair<RewardType, int> reward in rewards)
            {
                switch (reward.Key)
                {
                    case RewardType.Money: Character.Money += reward.Value; fields.AddRange(new object[] { "Money", Character.Money }); break;
                    case RewardType.Gem: Character.Gem += reward.Value; fields.AddRange(new object[] { "Gem", Character.Gem }); break;
                    case RewardType.Exp: addExp(reward.Value, credited); fields.AddRange(new object[] { "Exp", Character.Exp }); break;
                    case RewardType.Vitality: Character.Vitality += reward.Value; fields.AddRange(new object[] { "Vitality", Character.Vitality }); break;
                    case RewardType.Honor: Character.Honor += reward.Value; fields.AddRange(new object[] { "Honor", Character.Honor }); break;
                    case RewardType.StrengthOfFaith: Character.StrengthOfFaith += reward.Value; fields.AddRange(new object[] { "StrengthOfFaith", Character.StrengthOfFaith }); break;
                    case RewardType.Potential: Character.Potential += reward.Value; fields.AddRange(new object[] { "Potential", Character.Potential }); break;
                    case RewardType.Feat: Character.Feat += reward.Value; fields.AddRange(new object[] { "Feat", Character.Feat }); break;
                    case RewardType.Exploit: Character.Exploit += reward.Value; fields.AddRange(new object[] { "Exploit", Character.Exploit }); break;
                    case RewardType.BlueSoul: Character.BlueDemonSoul += reward.Value; fields.AddRange(new object[] { "BlueDemonSoul", Character.BlueDemonSoul }); break;
                }
            }
            if (fields.Count > 0) Send(SolriVio.Message.CharacterInfo.Build(fields.ToArray()));
        }

        /// <summary>Adds the items (id to count) to the package, each sent as UpdateItem.</summary>
        private void giveItems(Dictionary<int, int> items)
        {
            foreach (KeyValuePair<int, int> item in items) setItem(item.Key, Character.Count(item.Key) + item.Value);
        }

        /// <summary>
        /// Experience: each time it reaches MaxExp, below Common.MaxCharacterLevel, that much is spent
        /// and the level rises by setLevel, announced unless the client raised it itself (credited).
        /// </summary>
        private void addExp(int amount, bool credited)
        {
            Character.Exp += amount;
            int level = Character.Level;
            while (level < world.Configs.Value("Common", "MaxCharacterLevel", level) && Character.Exp >= Formulas.CalcExpCostForLevelUp(level))
                Character.Exp -= Formulas.CalcExpCostForLevelUp(level++);
            if (level != Character.Level) setLevel(level, !credited);
        }

        /// <summary>
        /// The level, from experience or the GM level command: each level gained gives back
        /// Formulas.CalcRecoverVitalityWhenUpgrade vitality (the level-up panel's recovery);
        /// CharacterLevelChanged (the client's level-up) when announced, and the new MaxExp.
        /// </summary>
        private void setLevel(int level, bool announce)
        {
            for (int gained = Character.Level + 1; gained <= level; gained++) Character.Vitality += Formulas.CalcRecoverVitalityWhenUpgrade(gained);
            Character.Level = level;
            if (announce) Send(CharacterLevelChanged.Build(level));
            Send(SolriVio.Message.CharacterInfo.Build("MaxExp", Character.MaxExp, "Vitality", Character.Vitality));
            trace("CharacterLevelChanged, CharacterInfo", "level " + level + (announce ? string.Empty : " (raised by the client)"));
            refreshAchievements();
        }

        /// <summary>
        /// Vitality below Formulas.CalcMaxVitality(level) comes back by one every
        /// Common.VitalityRecoverPeriod seconds from when it fell below; a change goes out with the
        /// milliseconds to the next point (VitalityRecoveringDuration, the main button's clock).
        /// Checked each second, and at login (send: the fields go out unchanged too).
        /// </summary>
        private void recoverVitality(bool send)
        {
            if (Character == null) return;
            int period = world.Configs.Value("Common", "VitalityRecoverPeriod", 0), max = Formulas.CalcMaxVitality(Character.Level);
            if (Character.Vitality >= max || period <= 0) Character.VitalityClock = DateTime.MinValue;
            else
            {
                if (Character.VitalityClock == DateTime.MinValue)
                {
                    Character.VitalityClock = DateTime.Now;
                    send = true;
                }
                int points = (int)((DateTime.Now - Character.VitalityClock).TotalSeconds / period);
                if (points > 0)
                {
                    Character.Vitality = Math.Min(max, Character.Vitality + points);
                    Character.VitalityClock = Character.VitalityClock.AddSeconds(points * period);
                    send = true;
                }
            }
            if (!send) return;
            float left = Character.Vitality < max ? (float)(Character.VitalityClock.AddSeconds(period) - DateTime.Now).TotalMilliseconds : 0f;
            info("Vitality", Character.Vitality, "VitalityRecoveringDuration", left);
        }

        #region Mail

        /// <summary>ReadMail(uid): unread mail becomes read, or read with rewards not taken.</summary>
        private void onReadMail(object[] args)
        {
            MailState mail = Character.Mails.Find(m => m.UID == (string)args[0]);
            if (mail == null || mail.Status != MailStatus.Unread) return;
            mail.Status = mail.PropRewards.Count + mail.ItemRewards.Count > 0 ? MailStatus.ReadButRewardsNotTaken : MailStatus.Read;
        }

        /// <summary>TakeMailRewards(uid): the rewards once; a second take, or a mail without rewards, fails.</summary>
        private void onTakeMailRewards(object[] args)
        {
            string uid = (string)args[0];
            MailState mail = Character.Mails.Find(m => m.UID == uid);
            bool result = mail != null && mail.Status != MailStatus.ReadAndRewardsTaken && mail.PropRewards.Count + mail.ItemRewards.Count > 0;
            if (result)
            {
                mail.Status = MailStatus.ReadAndRewardsTaken;
                give(mail.PropRewards);
            }
            Send(TakeMailRewardsResult.Build(uid, result, result ? mail.PropRewards : new Dictionary<RewardType, int>(), result ? mail.ItemRewards : new Dictionary<int, int>()));
            trace("TakeMailRewardsResult", uid + " " + result);
        }

        /// <summary>Puts a mail in the character's box and sends it when the character is online.</summary>
        public void SendMailTo(CharacterState to, string title, string content, Dictionary<RewardType, int> rewards)
        {
            MailState mail = new MailState { UID = Guid.NewGuid().ToString("N"), Title = title, Content = content, Time = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), PropRewards = rewards };
            to.Mails.Add(mail);
            foreach (GameSession session in world.Online.Where(s => s.Character == to)) session.sendMail(mail);
        }

        #endregion

        #region Main-line and story tasks

        /// <summary>A mission cleared for the first time: main-line task and achievements.</summary>
        private void onMissionCleared()
        {
            CheckMainlineTask();
            refreshAchievements();
        }

        /// <summary>
        /// The current main-line task is done when its rule "CompleteMission(n)" holds (mission n
        /// cleared, MaxMission above n): TaskCompleted with its Bonus and ItemBonus, then the next task; the last one
        /// stays current, completed (the client counts a task done once a later one is current).
        /// </summary>
        public void CheckMainlineTask()
        {
            List<JsonElement> tasks = world.Configs.Rows("Tasks").ToList();
            int index = tasks.FindIndex(r => GameConfigs.Int(r, "ID", -1) == Character.CurrentMainlineTask);
            while (index >= 0 && !Character.IsMainlineTaskCompleted)
            {
                Match rule = Regex.Match(GameConfigs.Str(tasks[index], "CompleteRule") ?? string.Empty, @"CompleteMission\((\d+)\)");
                if (!rule.Success || Character.MaxMission <= int.Parse(rule.Groups[1].Value)) return;
                Dictionary<RewardType, int> bonus = bonusOf(tasks[index]);
                Dictionary<int, int> items = itemBonusOf(tasks[index]);
                giveItems(items);
                give(bonus);
                Send(TaskCompleted.Build(Character.CurrentMainlineTask, bonus, items));
                Character.IsMainlineTaskCompleted = ++index >= tasks.Count;
                if (!Character.IsMainlineTaskCompleted) Character.CurrentMainlineTask = GameConfigs.Int(tasks[index], "ID", -1);
                Send(TaskInfoUpdated.Build(Character.CurrentMainlineTask, Character.IsMainlineTaskCompleted));
                trace("TaskCompleted, TaskInfoUpdated", Character.CurrentMainlineTask);
            }
        }

        private static Dictionary<RewardType, int> bonusOf(JsonElement row)
        {
            Dictionary<RewardType, int> bonus = new Dictionary<RewardType, int>();
            JsonElement b;
            if (row.TryGetProperty("Bonus", out b) && b.ValueKind == JsonValueKind.Object)
                foreach (JsonProperty p in b.EnumerateObject())
                    if (Enum.TryParse(p.Name, out RewardType type)) bonus[type] = p.Value.GetInt32();
            return bonus;
        }

        /// <summary>A row's ItemBonus ([{Id, Amount}]) as item id to count.</summary>
        private static Dictionary<int, int> itemBonusOf(JsonElement row)
        {
            Dictionary<int, int> items = new Dictionary<int, int>();
            JsonElement b;
            if (row.TryGetProperty("ItemBonus", out b) && b.ValueKind == JsonValueKind.Array)
                foreach (JsonElement item in b.EnumerateArray())
                    items[GameConfigs.Int(item, "Id", -1)] = items.GetValueOrDefault(GameConfigs.Int(item, "Id", -1)) + GameConfigs.Int(item, "Amount", 0);
            return items;
        }

        /// <summary>SubmitStoryTask: the current story task's Bonus and ItemBonus, then the next story task is active.</summary>
        private void onSubmitStoryTask(object[] args)
        {
            List<JsonElement> stories = world.Configs.Rows("StoryTasks").ToList();
            int index = stories.FindIndex(r => GameConfigs.Int(r, "ID", -1) == Character.CurrentStoryTask);
            if (index < 0) return;
            give(bonusOf(stories[index]));
            giveItems(itemBonusOf(stories[index]));
            Character.CurrentStoryTask = index + 1 < stories.Count ? GameConfigs.Int(stories[index + 1], "ID", -1) : -1;
            Send(ActivateStoryTask.Build(Character.CurrentStoryTask));
            trace("ActivateStoryTask", Character.CurrentStoryTask);
        }

        #endregion

        #region Achievements

        private IEnumerable<JsonElement> achievementRows()
        {
            return world.Configs.Rows("Achievements").OrderBy(r => GameConfigs.Int(r, "Priority", 0));
        }

        /// <summary>Progress of a task type from the character's state; types the stand-in does not count stay 0.</summary>
        private int achievementProgress(AchievementTaskType type)
        {
            switch (type)
            {
                case AchievementTaskType.UpLevelToValue: return Character.Level;
                case AchievementTaskType.UpHeroStarLevelToValue: return Character.StarLevel;
                case AchievementTaskType.HonorToValue: return Character.HonorLv;
                case AchievementTaskType.MissionCompleteId: return Character.MaxMission - 1;
                default: return 0;
            }
        }

        private void refreshAchievements()
        {
            foreach (int type in achievementRows().Select(r => GameConfigs.Int(r, "AchievementTaskType", -1)).Distinct()) sendAchievement(type);
        }

        /// <summary>AchievementInfo of the type's first achievement not taken (the chain's last when all are).</summary>
        private void sendAchievement(int type)
        {
            List<JsonElement> chain = achievementRows().Where(r => GameConfigs.Int(r, "AchievementTaskType", -1) == type).ToList();
            if (chain.Count == 0) return;
            JsonElement row = chain.FirstOrDefault(r => !Character.TakenAchievements.Contains(GameConfigs.Int(r, "Id", -1)), chain[chain.Count - 1]);
            int id = GameConfigs.Int(row, "Id", -1);
            int progress = achievementProgress((AchievementTaskType)type);
            AchievementCompleteType complete = Character.TakenAchievements.Contains(id) ? AchievementCompleteType.Finish
                : progress >= GameConfigs.Int(row, "CompleteValue", 0) ? AchievementCompleteType.CanRecieve : AchievementCompleteType.Progress;
            Send(SolriVio.Message.AchievementInfo.Build(type, id, progress, (int)complete));
        }

        /// <summary>TakeAchievementReward(type): the reward of its reached achievement, then the next of the chain.</summary>
        private void onTakeAchievementReward(object[] args)
        {
            int type = (int)args[0];
            JsonElement row = achievementRows().FirstOrDefault(r => GameConfigs.Int(r, "AchievementTaskType", -1) == type
                && !Character.TakenAchievements.Contains(GameConfigs.Int(r, "Id", -1)));
            if (row.ValueKind != JsonValueKind.Object || achievementProgress((AchievementTaskType)type) < GameConfigs.Int(row, "CompleteValue", 0)) return;
            int id = GameConfigs.Int(row, "Id", -1);
            Character.TakenAchievements.Add(id);
            give(new Dictionary<RewardType, int> { { (RewardType)GameConfigs.Int(row, "RewardType", 0), GameConfigs.Int(row, "Amount", 0) } });
            sendAchievement(type);
            Send(TakeAchievementRewardReturn.Build(id));
            trace("AchievementInfo, TakeAchievementRewardReturn", id);
        }

        #endregion

        #region Daily tasks and daily reward

        /// <summary>Counts one more of a daily task's action (the mission clear counts CompleteMissionTimes).</summary>
        public void CountDailyTask(DailyTaskType type)
        {
            int progress = Character.DailyTaskProgress[(int)type] = Character.DailyTaskProgress.GetValueOrDefault((int)type) + 1;
            Send(SolriVio.Message.DailyTaskInfo.Build((int)type, progress, Character.DailyTasksRecieved.Contains((int)type)));
        }

        /// <summary>RecieveDailyTaskReward(type): once its Times are reached, its Rewards once.</summary>
        private void onRecieveDailyTaskReward(object[] args)
        {
            int type = (int)args[0];
            JsonElement row = world.Configs.Rows("DailyTasks").FirstOrDefault(r => GameConfigs.Int(r, "DailyTaskType", -1) == type);
            int progress = Character.DailyTaskProgress.GetValueOrDefault(type);
            if (row.ValueKind != JsonValueKind.Object || Character.DailyTasksRecieved.Contains(type) || progress < GameConfigs.Int(row, "Times", 0)) return;
            Character.DailyTasksRecieved.Add(type);
            Dictionary<RewardType, int> rewards = new Dictionary<RewardType, int>();
            JsonElement list;
            if (row.TryGetProperty("Rewards", out list) && list.ValueKind == JsonValueKind.Array)
                foreach (JsonElement r in list.EnumerateArray())
                    rewards[(RewardType)GameConfigs.Int(r, "RewardType", 0)] = rewards.GetValueOrDefault((RewardType)GameConfigs.Int(r, "RewardType", 0)) + GameConfigs.Int(r, "Amount", 0);
            give(rewards);
            Send(SolriVio.Message.DailyTaskInfo.Build(type, progress, true));
            Send(SolriVio.Message.RecieveDailyTaskReward.Build(type));
            trace("DailyTaskInfo, RecieveDailyTaskReward", type);
        }

        /// <summary>The next DailyReward row: its Minute and the seconds of online time still to wait (minute 0 when all are taken).</summary>
        private void sendDailyRewardInfo()
        {
            JsonElement row = world.Configs.Rows("DailyReward").Skip(Character.DailyRewardsTaken).FirstOrDefault();
            int minute = row.ValueKind == JsonValueKind.Object ? GameConfigs.Int(row, "Minute", 0) : 0;
            int wait = Math.Max(0, minute * 60 - (int)(DateTime.Now - Character.LoginTime).TotalSeconds);
            Send(SolriVio.Message.DailyRewardInfo.Build(minute, wait));
        }

        /// <summary>TakeDailyReward: the next row's Gem once its minutes online have passed.</summary>
        private void onTakeDailyReward(object[] args)
        {
            JsonElement row = world.Configs.Rows("DailyReward").Skip(Character.DailyRewardsTaken).FirstOrDefault();
            if (row.ValueKind != JsonValueKind.Object || (DateTime.Now - Character.LoginTime).TotalMinutes < GameConfigs.Int(row, "Minute", 0)) return;
            int gem = GameConfigs.Int(row, "Gem", 0);
            Character.DailyRewardsTaken++;
            Character.LoginTime = DateTime.Now;
            give(new Dictionary<RewardType, int> { { RewardType.Gem, gem } });
            Send(TakeDailyRewardReturn.Build(gem));
            sendDailyRewardInfo();
            trace("TakeDailyRewardReturn, DailyRewardInfo", gem);
        }

        #endregion

        #region Sign-in

        /// <summary>Seven slots, money on even ones and gems on odd ones, growing with the slot and the level.</summary>
        private void sendSignIn()
        {
            int[] types = Enumerable.Range(0, SignInSlots).Select(i => i % 2 == 0 ? 3 : 4).ToArray();
            int[] amounts = Enumerable.Range(0, SignInSlots).Select(i => i % 2 == 0 ? 100 * (i + 1) * Character.Level : 5 * (i + 1)).ToArray();
            Send(RefreshSignInOutputs.Build(types, Enumerable.Repeat(-1, SignInSlots).ToArray(), amounts, new int[SignInSlots]));
            Send(RefreshRecieveSignInIndexes.Build(Character.SignInIndexes.ToArray()));
            Send(RefreshHasRecieveSignIn.Build(Character.LastSignInDay == DateTime.Today));
        }

        /// <summary>TakeSignInReward: once a day, a slot drawn among those not yet received (all seven again after a full round).</summary>
        private void onTakeSignInReward(object[] args)
        {
            if (Character.LastSignInDay == DateTime.Today) return;
            if (Character.SignInIndexes.Count >= SignInSlots) Character.SignInIndexes.Clear();
            int[] open = Enumerable.Range(0, SignInSlots).Where(i => !Character.SignInIndexes.Contains(i)).ToArray();
            int index = open[random.Next(open.Length)];
            Character.SignInIndexes.Add(index);
            Character.LastSignInDay = DateTime.Today;
            give(new Dictionary<RewardType, int> { { index % 2 == 0 ? RewardType.Money : RewardType.Gem, index % 2 == 0 ? 100 * (index + 1) * Character.Level : 5 * (index + 1) } });
            Send(ReturnSignInRewardIndex.Build(index));
            trace("ReturnSignInRewardIndex", index);
        }

        #endregion

        #region GM commands and notices

        /// <summary>
        /// GMCommand(text), answered with GMCommand(reply) for the GM panel:
        /// money N, gem N, level N, mail TITLE|CONTENT|MONEY|GEM (to oneself), notice TEXT (to everyone online),
        /// combat N (GMCombatResult: ends the client's fight with CombatResult N, 0-2; the client answers itself), help.
        /// </summary>
        private void onGMCommand(object[] args)
        {
            string[] words = ((string)args[0]).Trim().Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1] : string.Empty;
            int n;
            string reply;
            switch (words[0].ToLowerInvariant())
            {
                case "money":
                case "gem":
                    reply = int.TryParse(rest, out n) ? null : "usage: " + words[0] + " N";
                    if (reply == null) give(new Dictionary<RewardType, int> { { words[0].ToLowerInvariant() == "money" ? RewardType.Money : RewardType.Gem, n } });
                    reply = reply ?? string.Format("money {0}, gem {1}", Character.Money, Character.Gem);
                    break;
                case "level":
                    if (!int.TryParse(rest, out n) || n < 1 || n > world.Configs.Value("Common", "MaxCharacterLevel", n)) { reply = "usage: level N"; break; }
                    setLevel(n, true);
                    reply = "level " + n;
                    break;
                case "mail":
                    string[] parts = rest.Split('|');
                    Dictionary<RewardType, int> rewards = new Dictionary<RewardType, int>();
                    if (parts.Length > 2 && int.TryParse(parts[2], out n) && n > 0) rewards[RewardType.Money] = n;
                    if (parts.Length > 3 && int.TryParse(parts[3], out n) && n > 0) rewards[RewardType.Gem] = n;
                    SendMailTo(Character, parts[0], parts.Length > 1 ? parts[1] : string.Empty, rewards);
                    reply = "mail sent: " + parts[0];
                    break;
                case "notice":
                    foreach (GameSession session in world.Online) session.Send(BackGroundNotice.Build((int)NoticeType.Background, rest, 1));
                    reply = "notice sent to " + world.Online.Count() + " online";
                    break;
                case "combat":
                    if (!int.TryParse(rest, out n) || n < 0 || n > 2) { reply = "usage: combat N"; break; }
                    Send(GMCombatResult.Build(n));
                    reply = string.Empty;
                    break;
                default:
                    reply = "commands: money N, gem N, level N, mail TITLE|CONTENT|MONEY|GEM, notice TEXT, combat N, cls";
                    break;
            }
            Send(GMCommand.Build(reply));
            trace("GMCommand", reply);
        }

        #endregion
    }
}
