/*
 * Each class here forwards one rob-slave message to the current character, which must already
 * exist. ResetRobSlaves takes no arguments, and the other handlers address a slot by slave index.
 */
namespace SolriVio.Client.Command
{
    public class RobSlaveAttribute
    {
        public static void Execute(int slaveIndex, string uid, string name
            , int level, int force, uint surface, int robMoney)
        {
            GameWorld.Instance.CurrentCharacter.RefreshRobSlave(slaveIndex, uid, name, level, force, surface, robMoney);
        }
    }
    public class ResetRobSlaves
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.ResetRobSlaves();
        }
    }
    public class RobSlaveOwnerAttribute
    {
        public static void Execute(int slaveIndex, int ownerType, string ownerName, int ownerLevel, int ownerForce)
        {
            // ownerType is cast to SlaveOwnerType without a check, so a number with no named
            // member is passed on as it is.
            GameWorld.Instance.CurrentCharacter.RefreshRobSlaveOwner(slaveIndex, (Base.SlaveOwnerType)ownerType,ownerName, ownerLevel, ownerForce);
        }
    }

    public class SlaveRecordInfo
    {
        public static void Execute(string UID, int slaveIndex, int producedMoney
            , int robbedMoney, int totalForce, int deltaTime, int lv, int servicePeriod)
        {
            // The order changes here: Execute takes UID first and slaveIndex second, but
            // RefreshSlaveRecord takes slaveIndex first. Any change to either signature must keep
            // this mapping.
            GameWorld.Instance.CurrentCharacter.RefreshSlaveRecord(slaveIndex, UID, producedMoney
                , robbedMoney, totalForce, deltaTime, lv, servicePeriod);
        }
    }

    public class RobSlaveInvalid
    {
        public static void Execute(int robSlaveIndex)
        {
            // RobSlaveInvalid and RobSlaveIsUnderProtection receive only the slot index, and it is
            // the character that decides how the slot reacts.
            GameWorld.Instance.CurrentCharacter.RobSlaveInvalid(robSlaveIndex);
        }
    }

    public class RobSlaveIsUnderProtection
    {
        public static void Execute(int robSlaveIndex)
        {
            GameWorld.Instance.CurrentCharacter.RobSlaveIsUnderProtection(robSlaveIndex);
        }
    }
}
