/*
 * Scene behaviour for character creation. It adds a UI camera on Awake and turns the three role
 * model UI callbacks into OnClickedRoleModel events carrying the matching RoleType.
 */
using System;

using UnityEngine;

using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    public class CreateCharacterSceneBehaviour : SceneBehaviour
    {
        public event Action<RoleType> OnClickedRoleModel;

        private void Awake()
        {
            this.addUICamera();
        }

        /// <summary>
        /// Empty override, so the base OnEnable does not run for this scene.
        /// </summary>
        protected override void OnEnable()
        {
        }

        // UI callback
        private void onClickAssassinModel()
        {
            this.onClickRoleModel(RoleType.Assassin);
        }

        // UI callback
        private void onClickSorceressModel()
        {
            this.onClickRoleModel(RoleType.Sorceress);
        }

        // UI callback
        private void onClickWarriorModel()
        {
            this.onClickRoleModel(RoleType.Warrior);
        }

        private void onClickRoleModel(RoleType role)
        {
            if (this.OnClickedRoleModel != null)
            {
                this.OnClickedRoleModel(role);
            }
        }
    }
}
