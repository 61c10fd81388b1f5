/*
 * Applies a broadcast position and rotation quaternion to the SimpleCharacter found by UID. Does
 * nothing when no character with that UID is registered.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class BroadcastTransform
    {
        public static void Execute (
        float posX, float posY, float posZ, 
        float rotX, float rotY, float rotZ, float rotW,
            string UID)
        {
            var character = UIDUTIL.Instance.GetObjectByUID<SimpleCharacter>(UID);
            if (character != null) {
                character.UpdateTransform (posX, posY, posZ, rotX, rotY, rotZ, rotW);
            }
        }
    }
}
