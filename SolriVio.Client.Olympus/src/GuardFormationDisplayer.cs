/*
 * Base for guard formation views: the player's character always counts as placed, and the
 * formation is centred on the attacker root's position reflected through the world origin.
 */
using SolriVio.Client;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class GuardFormationDisplayer : FormationDisplayer
    {
        #region Framework
        public override bool IsCharacterInFormationBefore()
        {
            return true;
        }
        #endregion
        
        protected override Vector3 formationCenter {
            get {
                // Negating mirrors the point through the origin, e.g. a root at (2, 0, 5) gives a
                // centre of (-2, 0, -5).
                return -attackerFormationRoot.transform.position;
            }
        }
        
        #region Core
        /// <summary>
        /// Unity calls this Awake; it only runs the base initialization.
        /// </summary>
        protected void Awake()
        {
            base.Awake();
        }

        #endregion
    }
}
