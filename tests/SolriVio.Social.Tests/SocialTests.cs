/*
 * These tests take each feature from a server request all the way to the client's view of it. A
 * Phone creates a character in a World of its own and lets a seed change the server's
 * CharacterState before logging it in. It then passes every request to the session's private
 * dispatch and pumps whatever the session wrote into the client's CommandCore. Assertions read the
 * client Character (Me) that this login made current. The tests subscribe to singleton or static
 * client events only for the request they watch and always remove them in finally. Changing
 * phone.State and sending LoginCharacter again runs the login processing once more on the same
 * character.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.GameServer;
using SolriVio.Message;
using Xunit;

namespace SolriVio.Tests
{
    /// <summary>
    /// Mail, tasks, achievements, daily tasks and reward, sign-in, GM commands, notices, chat, newbie
    /// guide and redeem code: each request goes to a server stand-in session of its own World (the
    /// shipped config tables), and the frames it sends go through the client's CommandCore.
    /// </summary>
    public class SocialTests
    {
        /// <summary>
        /// Folder of the shipped config tables, read both by the static constructor and by every
        /// Phone's World.
        /// </summary>
        private static readonly string configDir = TestConfig.Dir;

        // The login tests' start (configs, LevelCore, message registries), then the cores these features read.
        static SocialTests()
        {
            TestStart.Login();
            // The two tables come from the shipped JSON and are registered ahead of the Init calls
            // of the two cores just below.
            foreach (string table in new[] { "Achievements", "DailyTasks" })
                TestConfig.Use(table, File.ReadAllText(Path.Combine(configDir, table + ".json")));
            AchievementCore.Instance.Init();
            DailyTaskCore.Instance.Init();
        }

        /// <summary>One phone: a session on an in-memory wire; what the session writes reaches the client's executors.</summary>
        private sealed class Phone
        {
            /// <summary>
            /// Found by reflection because the method is not public; if GameSession loses or
            /// renames it, this is null and the first Request of every Phone fails.
            /// </summary>
            private static readonly MethodInfo dispatch = typeof(GameSession).GetMethod("dispatch", BindingFlags.NonPublic | BindingFlags.Instance);
            /// <summary>
            /// Outgoing bytes of the session; Deliver empties it after each request, so it only
            /// ever holds unread frames.
            /// </summary>
            private readonly MemoryStream wire = new MemoryStream();
            /// <summary>
            /// A World per phone, so characters, mails and counters never carry over between tests.
            /// </summary>
            public readonly World World = new World(new GameConfigs(configDir));
            public readonly GameSession Session;
            public readonly CharacterState State;

            public Phone(Action<CharacterState> seed = null)
            {
                Session = new GameSession(World, wire);
                // Uses the same "social" as the LoginCharacter requests that follow.
                World.Create("social", "Ysolde", (int)RoleType.Warrior, out State);
                // Each World numbers its characters from one; the client keeps every UID of the process.
                State.UID = "social-" + Guid.NewGuid().ToString("N");
                // The seed runs before the login request, so what login does (completing tasks,
                // restoring vitality) already sees the seeded values.
                if (seed != null) seed(State);
                // The client world is set up again before this phone's login, so Me is the
                // character this login reports.
                GameWorld.Instance.Init();
                Request(LoginCharacter.Build("social", string.Empty, "mac", "desktop", "os"));
            }

            public void Request(byte[] built)
            {
                // Dispatch runs synchronously on a framed request, and Deliver then passes on
                // everything it wrote, so the client has seen every reply by the time Request
                // returns.
                dispatch.Invoke(Session, new object[] { TestMessages.Frame(built) });
                Deliver();
            }

            /// <summary>
            /// Also called on its own after a server call made outside a request, whose frames
            /// would otherwise wait on the wire.
            /// </summary>
            public void Deliver()
            {
                byte[] sent;
                // The copy and the reset happen under one lock, so the next Deliver starts from an
                // empty wire and never runs a frame twice.
                lock (wire)
                {
                    sent = wire.ToArray();
                    wire.SetLength(0);
                }
                // Frames sit back to back, and the 16-bit value at offset 2 of each (BitConverter,
                // machine byte order) is that frame's whole length. With frames of 12 and 20
                // bytes, at goes 0, 12, 32 and the loop stops.
                for (int at = 0; at < sent.Length; at += BitConverter.ToInt16(sent, at + 2))
                    CommandCore.Instance.ExecuteCommandFromMessage(sent.Skip(at).Take(BitConverter.ToInt16(sent, at + 2)).ToArray());
            }
        }

        /// <summary>
        /// Client side of the latest login; each Phone's constructor makes its own character
        /// current.
        /// </summary>
        private static Client.Character Me { get { return GameWorld.Instance.CurrentCharacter; } }

        /// <summary>What the GM panel's console shows last after the command is answered.</summary>
        private static string GMConsole(Phone phone, string command)
        {
            string console = null;
            GMCore.RefreshContent onContent = c => console = c;
            GMCore.Instance.OnRefreshContent += onContent;
            try
            {
                phone.Request(GMCommand.Build(command));
            }
            finally
            {
                GMCore.Instance.OnRefreshContent -= onContent;
            }
            return console;
        }

        [Fact]
        public void MailFromTheGMConsoleArrivesAndItsRewardsAreTakenOnce()
        {
            Phone phone = new Phone();
            // The reply text comes back through the client's GM core, and the mail arrives in the
            // client's mail list as unread.
            Assert.Equal("mail sent: Welcome", GMConsole(phone, "mail Welcome|Your supplies|500|0"));
            Mail mail = Assert.Single(Me.Mails.Values);
            Assert.Equal(MailStatus.Unread, mail.Status);
            Assert.True(Me.HasUnfinishedMails);

            List<bool> results = new List<bool>();
            Me.OnTakeMailRewardsResult += (uid, ok, props, items) => results.Add(ok);
            // The same mail is taken twice: the first answer is true and marks it
            // ReadAndRewardsTaken, the second is refused, so Money ends at 500, not 1000.
            phone.Request(TakeMailRewards.Build(mail.UID));
            phone.Request(TakeMailRewards.Build(mail.UID));

            Assert.Equal(new[] { true, false }, results);
            Assert.Equal(MailStatus.ReadAndRewardsTaken, mail.Status);
            Assert.Equal(500, Me.Money);
            Assert.False(Me.HasUnfinishedMails);
        }

        [Fact]
        public void LevelUpMakesTheLevelAchievementTakeableAndTakingItMovesToTheNextOfTheChain()
        {
            Phone phone = new Phone();
            List<int> taken = new List<int>();
            // The event is static, so the handler is removed in finally to keep other tests from
            // adding to this list.
            Client.Command.TakeAchievementRewardReturn.TakeAchievementRewardHandler onTaken = id => taken.Add(id);
            Client.Command.TakeAchievementRewardReturn.OnAchievementTaken += onTaken;
            try
            {
                // Below the first achievement's level the reward is refused.
                phone.Request(TakeAchievementReward.Build((int)AchievementTaskType.UpLevelToValue));
                Assert.Empty(taken);

                // A GM level change on the server reaches the client as level 5 and turns the
                // first level achievement to CanRecieve.
                phone.Request(GMCommand.Build("level 5"));
                Assert.Equal(5, Me.Level);
                Assert.Equal(AchievementCompleteType.CanRecieve, Me.Achievements[AchievementTaskType.UpLevelToValue].CompleteType);
                Assert.True(Me.CanRecieveAchievement);

                phone.Request(TakeAchievementReward.Build((int)AchievementTaskType.UpLevelToValue));
            }
            finally
            {
                Client.Command.TakeAchievementRewardReturn.OnAchievementTaken -= onTaken;
            }
            Assert.Equal(new[] { 1 }, taken);
            // The single take paid 1000 money and replaced the entry with achievement 2, whose
            // progress starts over.
            Assert.Equal(1000, Me.Money);
            Client.AchievementInfo next = Me.Achievements[AchievementTaskType.UpLevelToValue];
            Assert.Equal(2, next.Id);
            Assert.Equal(AchievementCompleteType.Progress, next.CompleteType);
        }

        [Fact]
        public void ClearedTaskMissionsCompleteTheMainlineTasksAndTheyAndTheStoryTaskPayOnce()
        {
            List<int> completed = new List<int>();
            Client.Command.TaskCompleted.TaskCompletedHandler onCompleted = (id, bonus, items) => completed.Add(id);
            // Subscribed before the Phone is built, because with MaxMission 1 task 1 is already
            // completed during the constructor's login.
            Client.Command.TaskCompleted.OnTaskCompleted += onCompleted;
            try
            {
                Phone phone = new Phone(state => state.MaxMission = 1);
                Assert.Equal(new[] { 1 }, completed);
                Assert.Equal(2, Me.CurrentMainlineTask);
                Assert.Equal(500, Me.Money);
                // Task 1 paid 500 money and two of item 101 and moved the mainline to task 2;
                // story task 1 became current.
                Assert.Equal(2, Me.GetItemCount(101));
                Assert.Equal(1, Me.CurrentStoryTask);

                // The story task pays 10 gems and one of item 1, then the client shows no story
                // task (-1).
                phone.Request(SubmitStoryTask.Build());
                Assert.Equal(-1, Me.CurrentStoryTask);
                Assert.Equal(10, Me.Gem);
                Assert.Equal(1, Me.GetItemCount(1));

                // The last task stays current, completed, so the one before it counts as done.
                phone.State.MaxMission = 3;
                // A new login with MaxMission 3 completes tasks 2 and 3 in order.
                phone.Request(LoginCharacter.Build("social", string.Empty, "mac", "desktop", "os"));
                Assert.Equal(new[] { 1, 2, 3 }, completed);
                Assert.Equal(3, Me.CurrentMainlineTask);
                Assert.True(Me.IsTaskCompleted);

                // A second login pays nothing again.
                phone.Request(LoginCharacter.Build("social", string.Empty, "mac", "desktop", "os"));
                Assert.Equal(new[] { 1, 2, 3 }, completed);
                Assert.Equal(-1, Me.CurrentStoryTask);
                Assert.Equal(10, Me.Gem);
                // 500 from task 1, 800 from task 2 and 1000 from task 3; the story task's gems
                // were not paid again.
                Assert.Equal(500 + 800 + 1000, Me.Money);
            }
            finally
            {
                Client.Command.TaskCompleted.OnTaskCompleted -= onCompleted;
            }
        }

        [Fact]
        public void VitalityComesBackOnItsClockWhileTheCharacterIsAway()
        {
            // Common.VitalityRecoverPeriod is 360 seconds: two points back, the third 350 seconds away.
            new Phone(state => { state.Vitality = 3; state.VitalityClock = DateTime.Now.AddSeconds(-2 * 360 - 10); });
            Assert.Equal(5, Me.Vitality);
            // Two periods of 360 s fit in the 730 s, so 3 + 2 = 5, and 350 s remain; the lower
            // bound leaves room for seconds that pass while the test runs.
            Assert.InRange(Me.VitalityRecoveringDuration.TotalSeconds, 345, 350);
        }

        [Fact]
        public void ADailyTaskPaysOnceItsTimesAreReached()
        {
            // Two counts already made, below the task's times, so the first reward request below
            // is refused.
            Phone phone = new Phone(state => state.DailyTaskProgress[(int)DailyTaskType.CompleteMissionTimes] = 2);
            List<DailyTaskType> recieved = new List<DailyTaskType>();
            Me.OnRecieveDailyTaskSuccessed += recieved.Add;

            phone.Request(RecieveDailyTaskReward.Build((int)DailyTaskType.CompleteMissionTimes));
            Assert.Empty(recieved);

            // Counted directly on the session, outside any request, so Deliver must pass the
            // resulting frames on by hand.
            phone.Session.CountDailyTask(DailyTaskType.CompleteMissionTimes);
            phone.Deliver();
            Assert.True(Me.CanTakeDailyTasks);
            // A second reward request after success is refused: the list holds one entry and Money
            // holds one reward of 500.
            phone.Request(RecieveDailyTaskReward.Build((int)DailyTaskType.CompleteMissionTimes));
            phone.Request(RecieveDailyTaskReward.Build((int)DailyTaskType.CompleteMissionTimes));

            Assert.Equal(new[] { DailyTaskType.CompleteMissionTimes }, recieved);
            Assert.True(Me.DailyTasks[DailyTaskType.CompleteMissionTimes].HasRecieveReward);
            Assert.Equal(500, Me.Money);
        }

        [Fact]
        public void TheOnlineTimeRewardWaitsForItsMinutes()
        {
            Phone phone = new Phone();
            // A new login waits 10 minutes for the first online reward.
            Assert.Equal(10, Me.CanTakeDailyRewardMinute);
            Assert.False(Me.CanTakeDailyReward);
            List<int> gems = new List<int>();
            Action<int> onTaken = gems.Add;
            Client.Command.TakeDailyRewardReturn.OnExecute += onTaken;
            try
            {
                phone.Request(TakeDailyReward.Build());
                Assert.Empty(gems);
                // Moving the server's login time 11 minutes back puts the character past the 10
                // minutes without waiting.
                phone.State.LoginTime -= TimeSpan.FromMinutes(11);
                phone.Request(TakeDailyReward.Build());
            }
            finally
            {
                Client.Command.TakeDailyRewardReturn.OnExecute -= onTaken;
            }
            Assert.Equal(new[] { 5 }, gems);
            Assert.Equal(5, Me.Gem);
            // Paying 5 gems moves the next threshold to 30 minutes.
            Assert.Equal(30, Me.CanTakeDailyRewardMinute);
        }

        [Fact]
        public void SignInDrawsOneOfTheSevenSlotsOnceADay()
        {
            Phone phone = new Phone();
            Assert.Equal(7, Me.SignInOutputs.Count);
            Assert.False(Me.HasRecieveTodaySignInReward);
            List<int> drawn = new List<int>();
            Me.OnSignInSuccessed += drawn.Add;

            phone.Request(TakeSignInReward.Build());
            // The second sign-in on the same day is refused, so only one slot index is drawn.
            phone.Request(TakeSignInReward.Build());

            int index = Assert.Single(drawn);
            Assert.Equal(new[] { index }, Me.RecievedSignInIndexes);
            Assert.True(Me.HasRecieveTodaySignInReward);
            SignInOutput output = Me.SignInOutputs[index];
            // A new character starts from 0 of both, so the paid currency equals the slot's
            // Amount.
            Assert.Equal(output.Amount, output.Type == SignInRewardType.Money ? Me.Money : Me.Gem);
        }

        [Fact]
        public void AGMNoticeIsQueuedForTheBroadcastBanner()
        {
            Phone phone = new Phone();
            phone.Request(GMCommand.Build("notice Servers restart at noon"));

            // The GM notice is queued on the client as a Background notice with the command's
            // text.
            NoticeInfo notice = Me.GetDisplayNotice();
            Assert.Equal("Servers restart at noon", notice.Msg);
            Assert.Equal(NoticeType.Background, notice.Type);
        }

        [Fact]
        public void TheGMCombatWordReachesTheClientWhichSaysNoFightIsOn()
        {
            // No combat is running, so the GM console shows the client's own no-fight text.
            Assert.Equal("当前不在战斗中", GMConsole(new Phone(), "combat 1"));
        }

        [Fact]
        public void ChatNewbieGuideAndRedeemCodeAreAnsweredForTheCharacter()
        {
            Phone phone = new Phone();
            phone.Request(PostWorldChatMessage.Build("hello town"));
            Assert.Equal("hello town", Assert.Single(Me.WorldChatMessages).Content);

            // Guide 3 is recorded as completed on the client.
            phone.Request(CompleteNewbieGuide.Build(3));
            Assert.Contains(3, Me.CompletedNewbieGuides);

            List<RedeemErrorCode> redeem = new List<RedeemErrorCode>();
            Action<RedeemErrorCode, Dictionary<RewardType, int>, Dictionary<int, int>> onRedeem = (r, p, i) => redeem.Add(r);
            Client.Command.RedeemCodeUseResult.OnExecute += onRedeem;
            try
            {
                // WELCOME (RedeemCodes.json) pays 50 gems and 1000 money.
                phone.Request(UseRedeemCode.Build("WELCOME"));
            }
            finally
            {
                Client.Command.RedeemCodeUseResult.OnExecute -= onRedeem;
            }
            Assert.Equal(RedeemErrorCode.Success, Assert.Single(redeem));
            // Gem starts at 0, so 50 is exactly the code's payment.
            Assert.Equal(50, Me.Gem);
        }
    }
}
