/*
 * Shows one system reward as a sprite chosen by reward type and a label with the amount. Child
 * references are fetched on first need. The press handler shows the type's tooltip text and the
 * release handler sets that text to empty.
 */
using UnityEngine;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// 奖励元素，显示铜钱、经验等
    /// </summary>
    public class UIRewardItem : MonoBehaviour
    {
        // 仅展示铜钱等系统奖励，其他暂不处理

        private UILabel labelNum;
        private UISprite spriteReward;

        // data
        private RewardType rewardType;
        private int amount;

        private bool isInited = false;

        void Awake()
        {
            if (!isInited)
            {
                initConfig();
            }
        }

        void initConfig()
        {
            // Child objects are looked up by key in the GameObjectRef on this object.
            var refs = gameObject.GetComponent<GameObjectRef>();

            labelNum = refs["Label_Num"].GetComponent<UILabel>();
            spriteReward = refs["Sprite_Reward"].GetComponent<UISprite>();

            isInited = true;
        }

        public void SetRewardInfo(RewardType rewardType, int amount)
        {
            this.rewardType = rewardType;
            this.amount = amount;

            // Covers a call made before Awake has run, so the references exist before redraw.
            if (!isInited)
            {
                initConfig();
            }

            redraw();
        }

        private void redraw()
        {
            // Uses the enum member name, so each RewardType member needs a sprite named "Reward_"
            // plus that name.
            spriteReward.spriteName = string.Format("Reward_{0}", rewardType.ToString());
            labelNum.text = amount.ToString();
        }

        private void onPressItem(GameObject item)
        {
            string rewardTooltip = Utils.GetRewardTooltip(rewardType);

            UITooltipEx.ShowText(rewardTooltip);
        }

        private void onReleaseItem()
        {
            UITooltipEx.ShowText(string.Empty);
        }
    }
}
