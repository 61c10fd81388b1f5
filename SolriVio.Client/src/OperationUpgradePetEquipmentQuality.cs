/*
 * Offline operation that upgrades a pet equipment item's quality: message encodes the stored pet
 * and equipment UIDs on each read, and doExecute applies the same upgrade to the given character.
 */
namespace SolriVio.Client
{
    public class OperationUpgradePetEquipmentQuality : OfflineOperation
    {
        private string petUID;
        private string equipmentUID;

        protected override byte[] message
        {
            get { return SolriVio.Message.UpgradePetEquipmentQuality.Build(petUID, equipmentUID); }
        }

        public OperationUpgradePetEquipmentQuality(string petUID, string equipmentUID)
        {
            this.petUID = petUID;
            this.equipmentUID = equipmentUID;
        }

        protected override void doExecute(Character theChar)
        {
            theChar.UpgradePetEquipmentQuality(petUID,equipmentUID);
        }
    }
}
