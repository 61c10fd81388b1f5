/*
 * Relays a character's appearance to the game world itself rather than to the current character,
 * passing UID, name, surface, honor level, position and rotation quaternion unchanged.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    /// <summary> A character appear. </summary>
    public class CharacterAppear
    {
        public static void Execute (
            string UID,
            string name, uint surface, uint honorLv,
            float posX, float posY, float posZ,          
            float rotX, float rotY, float rotZ, float rotW)
        {
            GameWorld.Instance.CharacterAppear (
                UID,
                name, surface, honorLv, 
                posX, posY, posZ,                      
                rotX, rotY, rotZ, rotW);
        }
    }
}
