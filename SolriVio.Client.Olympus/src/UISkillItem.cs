/*
 * Draws one skill slot from a SkillItemInfo: an icon and its grey copy, a mask chosen by skill
 * type, a level label and a tooltip string. The icon, the type and the required level come from
 * SkillCore. Child references come from GameObjectRef in init, which runs from Awake or from the
 * first SetSkillItemInfo, whichever comes first. The tooltip is rebuilt on every redraw and kept
 * in skillTooltipDesc until a press shows it.
 */
using UnityEngine;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// 神力界面 - 技能道具
    /// </summary>
    public class UISkillItem : MonoBehaviour
    {
        // component
        private UISprite spriteSkillIcon;
        private UISprite spriteSkillIconGrey;
        private UILabel labelSkillLevel;

        // data
        private SkillItemInfo itemInfo;

        private string skillTooltipDesc;

        private bool inited = false;

        private GameObject goSkillMask;
        private GameObject goEndSkillMask;

        void Awake()
        {
            if (!inited)
            {
                init();
            }
        }

        public void SetSkillItemInfo(SkillItemInfo itemInfo)
        {
            if (!inited)
            {
                // init must run first because the redraw below needs the child references, and
                // this call may come before Awake.
                init();
            }

            this.itemInfo = itemInfo;

            redraw();
        }

        private void init()
        {
            var refs = gameObject.GetComponent<GameObjectRef>();

            goEndSkillMask = refs["Sprite_EndSkillMask"];
            goSkillMask = refs["Sprite_SkillMask"];
            spriteSkillIcon = refs["Sprite_SkillIcon"].GetComponent<UISprite>();
            spriteSkillIconGrey = refs["Sprite_SkillIcon_Grey"].GetComponent<UISprite>();
            labelSkillLevel = refs["Label_SkillLevel"].GetComponent<UILabel>();

            skillTooltipDesc = string.Empty;

            inited = true;
        }

        private void redraw()
        {
            redrawSkillIcon();

            redrawSkillLevel();

            redrawSkillTooltip();
        }

        private void redrawSkillIcon()
        {
            var iconName = SkillCore.Instance.GetSkillIconByID(itemInfo.SkillID);

            SkillType skillType = SkillCore.Instance.GetSkillType(itemInfo.SkillID);
            bool isEndSkill = skillType == SkillType.Unique;

            // Exactly one of the two masks is shown, picked by whether the skill is a Unique skill.
            goEndSkillMask.SetActive(isEndSkill);
            goSkillMask.SetActive(!isEndSkill);

            // Locked skills show the grey copy instead; both copies get the same sprite name, so
            // lock state only changes which one is visible.
            spriteSkillIcon.gameObject.SetActive(itemInfo.IsUnlocked);
            spriteSkillIconGrey.gameObject.SetActive(!itemInfo.IsUnlocked);

            spriteSkillIcon.spriteName = iconName;
            spriteSkillIconGrey.spriteName = iconName;
        }

        private void redrawSkillLevel()
        {
            // The label shows only for an unlocked skill with a level above 0, though its text is
            // set either way.
            labelSkillLevel.gameObject.SetActive((itemInfo.IsUnlocked) && (itemInfo.SkillLevel > 0));
            labelSkillLevel.text = string.Format("Lv.{0}", itemInfo.SkillLevel);
        }

        private void redrawSkillTooltip()
        {
            skillTooltipDesc = Utils.GenerateSkillTooltipDesc(itemInfo.SkillID, itemInfo.SkillLevel, itemInfo.AttackType, itemInfo.AttackValue);

            // Locked skills get an unlock line appended after a blank line, naming the required
            // level in the alias format noted below.
            if (!itemInfo.IsUnlocked)
            {
                // get role level requirements
                int requiredLevel = SkillCore.Instance.GetRequiredQualityLevel(itemInfo.SkillID);
                string aliasDesc = Utils.GetQualityColorAlias(requiredLevel);         // format: [ff0000]铜[-]级

                string message = string.Format("\n\n[ff0000]■ 神力达到{0}解锁此技能[-]", aliasDesc);

                skillTooltipDesc = string.Format("{0}{1}", skillTooltipDesc, message);
            }
        }

        private void onPressItem(GameObject button)
        {
            // When ShowTooltip is false, neither press nor release touches the tooltip.
            if (!itemInfo.ShowTooltip)
            {
                return;
            }

            UITooltipEx.ShowText(skillTooltipDesc);
        }

        private void onReleaseItem(GameObject sender)
        {
            if (!itemInfo.ShowTooltip)
            {
                return;
            }

            // Sets the tooltip text to empty on release, undoing the text set on press.
            UITooltipEx.ShowText(string.Empty);
        }
    }
}
