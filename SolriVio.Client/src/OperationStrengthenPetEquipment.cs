/*
 * Offline operation that strengthens one pet equipment item: message builds the request from the
 * stored pet and equipment UIDs on each read, and doExecute applies the same change to the given
 * character.
 */
namespace SolriVio.Client
{
    public class OperationStrengthenPetEquipment : OfflineOperation
    {
        private string petUID;
        private string equipmentUID;

        protected override byte[] message
        {
            get { return SolriVio.Message.StrengthenPetEquipment.Build(petUID,equipmentUID); }
        }

        public OperationStrengthenPetEquipment(string petUID, string equipmentUID)
        {
            this.petUID = petUID;
            this.equipmentUID = equipmentUID;
        }

        protected override void doExecute(Character theChar)
        {
            theChar.StrengthenPetEquipment(petUID,equipmentUID);
        }
    }
}
