/*
 * Holds text templates for game notices and sends finished notices to the current character. Init
 * groups the configured notices by notice type, then by completion value, and keeps the first
 * template found for each pair. AddArenaWinningStreakNotice looks up the template for the
 * character's current winning streak. RecieveNotice passes a notice to the character and then
 * raises OnNewNoticeRecieved.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client.Config;
namespace SolriVio.Client
{
    public class NoticeCore
    {
        public delegate void NewNoticeRecieved();
        /// <summary>
        /// Subscribers are notified only after a character has received the notice, never when no
        /// character is loaded.
        /// </summary>
        public event NewNoticeRecieved OnNewNoticeRecieved;
        private Dictionary<GameNoticeType, Dictionary<int, string>> allGameNotices;

        private static readonly NoticeCore instance = new NoticeCore();
        public static NoticeCore Instance
        {
            get { return instance; }
        }

        private NoticeCore()
        {
            allGameNotices = new Dictionary<GameNoticeType, Dictionary<int, string>>();
        }

        public void Init()
        {
            Config.GameNotice[] allNotice =
                Base.ConfigManager.Instance.GetConfig<GameNotice[]>();
            foreach (GameNotice notice in allNotice)
            {
                if (!allGameNotices.ContainsKey(notice.Type))
                {
                    allGameNotices.Add(notice.Type, new Dictionary<int, string>());
                }
                if (!allGameNotices[notice.Type].ContainsKey(notice.CompleteValue))
                {
                    allGameNotices[notice.Type].Add(notice.CompleteValue, notice.Notice);
                }
            }
        }

        public void AddArenaWinningStreakNotice()
        {
            // The character is used below without a null check, so a current character must exist
            // when a streak template matches.
            Character ch = GameWorld.Instance.CurrentCharacter;
            if (!allGameNotices.ContainsKey(GameNoticeType.ArenaWinningStreak))
            {
                return;
            }
            if (!allGameNotices[GameNoticeType.ArenaWinningStreak].ContainsKey(ch.ArenaWinningStreak))
            {
                return;
            }
            // {0} takes the character name and {1} the streak. For example, with a streak of 5, a
            // notice is sent only if a template exists for the value 5; a streak of 6 with no
            // template sends nothing.
            string notice = string.Format(allGameNotices[GameNoticeType.ArenaWinningStreak][ch.ArenaWinningStreak], ch.Name, ch.ArenaWinningStreak);
            // This is sent as a Game notice with times set to 0.
            RecieveNotice(Base.NoticeType.Game, notice, 0);
        }

        public void RecieveNotice(SolriVio.Base.NoticeType type, string msg, int times)
        {
            Character ch = GameWorld.Instance.CurrentCharacter;
            if (ch == null)
            {
                return;
            }
            ch.RecieveNotice(type, msg, times);
            if (OnNewNoticeRecieved != null)
            {
                OnNewNoticeRecieved();
            }
        }
    }
}
