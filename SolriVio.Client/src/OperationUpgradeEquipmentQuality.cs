/*
 * Offline operation that upgrades an equipment item's quality: message builds the request from the
 * stored uid on every read, and doExecute applies the upgrade to the given character.
 */
namespace SolriVio.Client
{
    public class OperationUpgradeEquipmentQuality : OfflineOperation
    {
        private string uid;

        protected override byte[] message
        {
            get { return SolriVio.Message.UpgradeEquipmentQuality.Build(uid); }
        }

        public OperationUpgradeEquipmentQuality(string uid)
        {
            this.uid = uid;
        }

        protected override void doExecute(Character theChar)
        {
            theChar.UpgradeEquipmentQuality(uid);
        }
    }
}
