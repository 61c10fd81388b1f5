/*
 * Offline operation for one-key strengthening of a pet's equipment item: message encodes the
 * stored pet and equipment UIDs on each read, and doExecute applies the same change to the given
 * character.
 */
namespace SolriVio.Client
{
    public class OperationStrengthenPetEquipmentByOneKey : OfflineOperation
    {
        private string petUID;
        private string equipmentUID;

        protected override byte[] message
        {
            get { return SolriVio.Message.StrengthenPetEquipmentByOneKey.Build(petUID, equipmentUID); }
        }

        public OperationStrengthenPetEquipmentByOneKey(string petUID, string equipmentUID)
        {
            this.petUID = petUID;
            this.equipmentUID = equipmentUID;
        }

        protected override void doExecute(Character theChar)
        {
            theChar.StrengthenPetEquipmentByOneKey(petUID,equipmentUID);
        }
    }
}
