/*
 * Declares the contract for a per-player notification: an assignable ID, a type, save flags, a
 * shown state, and save and load through a Serializer.
 */
namespace LanleVo.Simulation.NotificationMgr
{
    public interface NotificationEntry
    {
        int ID { get; set; }
        int PlayerIndex { get; }
        NotificationType NotificationType { get; }
        bool IncludeInSave { get; }
        bool HasBeenShown { get; }

        void MarkAsShown();
        void Save(Serializer serializer);
        void Load(Serializer serializer);
    }

    public enum NotificationType
    {
        GroupGoalRewarded
    }
}
