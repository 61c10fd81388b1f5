/*
 * Holds one received mail: its id, title, body, send time, two reward maps and a status. The
 * constructor fills every value through private setters. After that, SetStatus is the only way to
 * change the mail, and IsFinished reads the status it sets.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client {
    /// <summary>
    /// A received mail. Its fields are fixed at creation except Status, which SetStatus changes.
    /// </summary>
    public class Mail {

		private string uID;

		private string title;

		private string content;

        private DateTime sendTime;

		/// <summary>
		/// Maps each RewardType to an int value for that reward.
		/// </summary>
		private Dictionary<SolriVio.Base.RewardType, int> propRewards;

		/// <summary>
		/// Keyed by an int item id, with an int value for each entry.
		/// </summary>
		private Dictionary<int, int> itemRewards;

		private MailStatus status;

		public string UID
		{
			get {
				return uID;
			}
            private set {
				uID = value;
			}
		}

		public string Title {
			get {
				return title;
			}
            private set {
				title = value;
			}
		}

		public string Content {
			get {
				return content;
			}
            private set {
				content = value;
			}
		}

        public DateTime SendTime {
			get {
				return sendTime;
			}
            private set {
				sendTime = value;
			}
		}

		public Dictionary<SolriVio.Base.RewardType, int> PropRewards {
			get {
				return propRewards;
			}
            private set {
				propRewards = value;
			}
		}

		public Dictionary<int, int> ItemRewards {
			get {
				return itemRewards;
			}
            private set {
				itemRewards = value;
			}
		}

		public MailStatus Status {
			get {
				return status;
			}
            private set {
				status = value;
			}
		}

        public Mail(string uid, string title, string content, DateTime sendTime,
            Dictionary<SolriVio.Base.RewardType, int> propRewards, Dictionary<int, int> itemRewards, MailStatus status) {

            this.UID = uid;
            this.Title = title;
            this.Content = content;
            this.SendTime = sendTime;
            // Both reward dictionaries are stored by reference and are not null-checked, so later
            // changes by the caller show through the getters.
            this.PropRewards = propRewards;
            this.ItemRewards = itemRewards;
            this.Status = status;
        }

        /// <summary>
        /// A mail counts as finished once it has been read with no rewards or its rewards are taken; any other status is
        /// still open.
        /// </summary>
        public bool IsFinished {
            get {
                // Any other MailStatus value gives false, so the mail still counts as open.
                return this.Status == MailStatus.ReadAndRewardsTaken || this.Status == MailStatus.Read;
            }
        }

        public void SetStatus(MailStatus status) {
            // No transition is checked, so any status can replace any other, including moving back
            // to an open one.
            this.Status = status;
        }
    }
}
