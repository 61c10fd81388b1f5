/*
 * Boss version of the actor panel that adds a portrait, a name label and a star-level row to the
 * base parts. Init calls base.Init first and then resolves the extra parts. SetBossInfo repeats
 * FollowTarget's setup and fills in the extras. It does not assign target, so LateUpdate follows
 * an actor only when target is set some other way.
 */
using SolriVio.Client.Olympus;
using SolriVio.Base;

using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace SolriVio.Client.Olympus
{
    public class BossInfo : ActorInfo
    {
        public override void Init()
        {
            base.Init();
            GameObjectRef refs = base.GetComponent<GameObjectRef>();

            this.spritePortrait = refs["Sprite_Portrait"].GetComponent<UISprite>();
            this.labelName = refs["Label_Name"].GetComponent<UILabel>();
            this.childNodeSpawn = refs["StarLv"].GetComponent<ChildNodeSpawn>();
        }

        private UISprite spritePortrait;
        private UILabel labelName;
        private ChildNodeSpawn childNodeSpawn;
        
        public void SetBossInfo(CombatActor target , string spritePortraitName)
        {
            if (target == null)
            {
                return;
            }

            this.gameObject.transform.localScale = Vector3.one;
            this.gameObject.name = string.Format("BossBar({0}/{1})", target.UID, target.Name);
            this.gameObject.SetActive(true);

            // Same separator choice as FollowTarget: MaxRage 400 with ragePerCell 100 shows
            // 3Separaters.
            foreach (int key in this.maxRageToSeparaters.Keys)
            {
                this.maxRageToSeparaters[key].SetActive(key == (target.MaxRage / this.ragePerCell));
            }

            this.spritePortrait.spriteName = spritePortraitName;
            this.labelName.text = target.Name;
            // The star count becomes the number of active clones in the StarLv row.
            this.childNodeSpawn.SetDisplayNumber(target.StarLevel);
        }
    }
}
