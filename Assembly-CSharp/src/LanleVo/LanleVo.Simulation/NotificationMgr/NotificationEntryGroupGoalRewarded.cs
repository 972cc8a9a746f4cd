/*
 * Notification telling one player that a group goal was rewarded, with up to three reward keys.
 * NotificationMgr assigns its ID, and MarkAsShown flags it so the manager's Process removes it.
 * IncludeInSave is false, so the manager leaves it out of saves, although Save and Load still form
 * a matching pair. Null keys are written as empty strings and Load turns empty strings back into
 * null, so an empty key comes back as null. HasBeenShown is not saved, so a loaded entry starts
 * unshown.
 */
namespace LanleVo.Simulation.NotificationMgr {
    public class NotificationEntryGroupGoalRewarded : NotificationEntry {

        public NotificationEntryGroupGoalRewarded() {
            // for Load
        }

        /// <summary>
        /// Player and goal key are asserted non-null; reward keys may be null for unused slots.
        /// </summary>
        public NotificationEntryGroupGoalRewarded(Player player, string groupGoalKey, string rewardKey1, string rewardKey2,
            string rewardKey3) {
            Assert.Test(player != null);
            Assert.Test(groupGoalKey != null);
            PlayerIndex = player.PlayerIndex;
            GroupGoalKey = groupGoalKey;

            RewardKey1 = rewardKey1;
            RewardKey2 = rewardKey2;
            RewardKey3 = rewardKey3;
        }

        /// <summary>
        /// Public setter because NotificationMgr.AddNotification overwrites it when the entry is
        /// added.
        /// </summary>
        public int ID { get; set; }
        public int PlayerIndex { get; private set; }
        public bool HasBeenShown { get; private set; }
        public NotificationType NotificationType {
            get { return NotificationType.GroupGoalRewarded; }
        }
        /// <summary>
        /// Keeps this entry type out of NotificationMgr.Save, so it lasts only for the current
        /// session.
        /// </summary>
        public bool IncludeInSave {
            get { return false; }
        }

        public string GroupGoalKey { get; private set; }
        public string RewardKey1 { get; private set; }
        public string RewardKey2 { get; private set; }
        public string RewardKey3 { get; private set; }

        public void MarkAsShown() {
            HasBeenShown = true;
        }

        /// <summary>
        /// Field order here must match Load exactly.
        /// </summary>
        public void Save(Serializer serializer) {
            serializer.Add(ID);
            serializer.Add(PlayerIndex);

            serializer.Add(GroupGoalKey ?? string.Empty);

            serializer.Add(RewardKey1 ?? string.Empty);
            serializer.Add(RewardKey2 ?? string.Empty);
            serializer.Add(RewardKey3 ?? string.Empty);
        }

        public void Load(Serializer serializer) {
            ID = serializer.GetInt();
            PlayerIndex = serializer.GetInt();

            GroupGoalKey = serializer.GetString();
            if (string.IsNullOrEmpty(GroupGoalKey)) {
                GroupGoalKey = null;
            }

            RewardKey1 = serializer.GetString();
            if (string.IsNullOrEmpty(RewardKey1)) {
                RewardKey1 = null;
            }

            RewardKey2 = serializer.GetString();
            if (string.IsNullOrEmpty(RewardKey2)) {
                RewardKey2 = null;
            }

            RewardKey3 = serializer.GetString();
            if (string.IsNullOrEmpty(RewardKey3)) {
                RewardKey3 = null;
            }
        }
    }
}
