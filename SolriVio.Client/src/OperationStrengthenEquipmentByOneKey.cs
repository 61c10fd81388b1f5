/*
 * Offline operation for one-key equipment strengthening: message builds the request from the
 * stored uid on every read, and doExecute applies the same strengthening to the given character.
 */
namespace SolriVio.Client
{
    public class OperationStrengthenEquipmentByOneKey : OfflineOperation
    {
        private string uid;

        protected override byte[] message
        {
            get { return SolriVio.Message.StrengthenEquipmentByOneKey.Build(uid); }
        }

        public OperationStrengthenEquipmentByOneKey(string uid)
        {
            this.uid = uid;
        }

        protected override void doExecute(Character theChar)
        {
            theChar.StrengthenEquipmentByOneKey(uid);
        }
    }
}
