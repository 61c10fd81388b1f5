/*
 * Shows a list of dialog lines one at a time, each with a speaker portrait, a name and typewriter
 * text. On the last line it also shows a row of reward icons cloned from a hidden template.
 * StartDialogue stores the data and draws line zero. Each background click either finishes the
 * typing, moves to the next line, or on the last line closes the panel, raises OnDialogFinished
 * once and marks the story task done. redraw reads the speaker from a "Type:id" source and places
 * the portrait on the left or mirrors it to the right. redrawBonus chains clone positions using
 * the widths that redrawBonusItem returns by ref. OnDisable destroys the clones so the next dialog
 * starts empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Client.Config;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// （说明GUI的修改需要注意）GUI中的BonusRoot与对话面板是分离的，这样做的原因是为了修改对话面板的UIPlayTween组件时
    /// 不影响到对话面板的显示（如果把BonusRoot设置为Parent以复用UIPlayTween组件，修改对话面板的UIPlayTween组件后，
    /// 会导致BonusRoot的UIPlayTween组件重置，导致Bonus不能正常显示）。
    /// </summary>
    public class DialogPanelGUIBehaviour : GUIBehaviour
    {
        // 对话结束后的通知
        public event Action OnDialogFinished;

        // 固有属性成长（bonus）的容器
        private GameObject bonusRoot;
        /// <summary>
        /// Hidden template cloned once per bonus entry, under the same parent.
        /// </summary>
        private GameObject bonusTemplete;
        /// <summary>
        /// Marker whose x offset from the template, minus the template's widths, gives the gap
        /// between bonus items.
        /// </summary>
        private GameObject bonusTempleteGetWidth;

        private UILabelEx labelContent;
        private UILabel labelSpeaker;
        private TypewriterEx typewriter;

        // 发言者头像	
        private GameObject goPortraitRoot;
        private UISprite spritePortrait;

        // 对话数据
        private List<Dictionary<string, string>> dialogs;

        // 对话进度索引
        private int dialogIndex;

        // 属性成长字典
        private Dictionary<string, int> propBonus;

        // 道具成长字典
        private List<ItemBonusInfo> itemBonus;

        // 当前的发言者类型
        private string prevSpeakerType = string.Empty;

        // 屏幕宽度（不包含刘海）
        private float screenWidth;

        /// <summary>
        /// Gap between one bonus item's right side and the next item's left side.
        /// </summary>
        private float defaultBonusDistance = 0;
        private int defaultLabelWidth = 0;
        private int defaultSpriteWidth = 0;

        /// <summary>
        /// Speaker label position from the prefab; left speakers restore it and right speakers
        /// mirror it.
        /// </summary>
        private Vector3 originSpeakerPos = Vector3.zero;

        private void Awake()
        {
            GameObjectRef gor = GetComponent<GameObjectRef>();
            labelContent = gor["Content"].GetComponent<UILabelEx>();
            typewriter = gor["Content"].GetComponent<TypewriterEx>();
            labelSpeaker = gor["Speaker"].GetComponent<UILabel>();
            goPortraitRoot = gor["PortraitRoot"];
            spritePortrait = gor["Portrait"].GetComponent<UISprite>();
            bonusRoot = gor["BonusRoot"];
            bonusTemplete = gor["BonusTemplete"];
            bonusTempleteGetWidth = gor["BonusTempleteGetWidth"];

            // Activated briefly because GetComponentInChildren without includeInactive skips
            // inactive objects, so the widths would not be found.
            bonusTemplete.SetActive(true);
            UILabel labelTempleValue = bonusTemplete.GetComponentInChildren<UILabel>();
            UISprite iconTemple = bonusTemplete.GetComponentInChildren<UISprite>();
            defaultLabelWidth = labelTempleValue.width;
            defaultSpriteWidth = iconTemple.width;
            // Example: marker x 200, template x 0, label 60 and sprite 40 give a gap of 200 - 0 -
            // 60 - 40 = 100.
            defaultBonusDistance = bonusTempleteGetWidth.transform.localPosition.x - bonusTemplete.transform.localPosition.x - defaultLabelWidth - defaultSpriteWidth;
            bonusTemplete.SetActive(false);

            bonusTempleteGetWidth.SetActive(false);

            originSpeakerPos = labelSpeaker.transform.localPosition;

            // 计算屏幕宽度（不包含刘海），将取整以避免浮点数计算误差
            UIRoot uiRoot = FindObjectOfType<UIRoot>();
            // Converts the pixel width into UI units by the ratio of UIRoot.activeHeight to pixel
            // height, e.g. 1920x1080 with activeHeight 720 gives 1280.
            screenWidth = Mathf.CeilToInt(Screen.width * uiRoot.activeHeight / Screen.height);
        }

        protected void OnEnable()
        {

        }

        protected void OnDisable()
        {
            // http://docs.unity3d.com/ScriptReference/Transform-parent.html
            // If the parent is changed, the Transform stays the same but is relative to the new parent. （既如果父对象改变了，那么Transform不会变化，但会保持相对于新父对象的位置、角度和缩放）
            // 因此直接修改parent会产生混乱，需要手动管理从属关系
            foreach (Transform child in bonusTemplete.transform.parent)
            {
                if (child.gameObject == bonusTemplete)
                {
                    continue;   // bonusTemplete是GUI的一部分，不能删除
                }

                Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// 设置对话面板数据，并开始对话
        /// </summary>
        public void StartDialogue(List<Dictionary<string, string>> dialogs, Dictionary<string, int> propBonus, List<ItemBonusInfo> itemBonus)
        {
            this.dialogs = dialogs;
            this.propBonus = propBonus;
            this.itemBonus = itemBonus;

            // Restarts at the first line; redraw returns early if the list is empty.
            dialogIndex = 0;
            redraw();
        }

        #region OnClick处理接口

        private void onClickBackground()
        {
            // 还没有收到对话数据，则不响应
            if (dialogs == null)
            {
                return;
            }

            // 当前对话还有文字没有显示出来
            if (typewriter.getIsFinished() == false)
            {
				typewriter.Finish();	// 立即显示完全对话内容
				return;
			}

            if (dialogIndex >= dialogs.Count - 1)
            {
                GUIManager.Instance.CloseGUI(GUIPanel.Dialog, false, false);

                // 激活对话结束事件
                if (OnDialogFinished != null)
                {
                    OnDialogFinished();
                    // Cleared after firing, so each listener runs at most once and callers must
                    // subscribe again for the next dialog.
                    OnDialogFinished = null;
                }

                MessageMonitor.Instance.SetStoryTaskCompleted();
                return;
            }

			++dialogIndex;
			redraw();
		}

		#endregion

		private void redraw()
		{
			if (dialogs == null)
			{
				return;
			}
			
			if (dialogIndex >= dialogs.Count)
			{
				return;
			}
			
			Dictionary<string, string> dlg = dialogs[dialogIndex];
			// Every entry needs both "Source" and "Content" keys. Source is "Character" or
			// "Type:id", e.g. "Monster:12" splits so that ss[1] is "12".
			string source = dlg["Source"];
			string content = dlg["Content"];
			
			string[] ss = source.Split(':');
			OlympusDebug.Assert(ss.Length > 0);

			bool speakerIsLeft = false;
            string speakerType = ss[0];
            string portraitName = string.Empty;
			string speakerName = string.Empty;

			// Only "Character" speaks from the left. Monster, Goddess and NPC need a numeric id;
			// any other type gets an empty portrait and name and is placed on the right.
			if (speakerType.Equals("Character"))
			{
				speakerIsLeft = true;
				portraitName = Utils.GetCharacterPortraitName(GameWorld.Instance.CurrentCharacter.Role);
				speakerName = GameWorld.Instance.CurrentCharacter.Name;
			}
			else if (speakerType.Equals("Monster"))
			{
				int monsterId = int.Parse(ss[1]);
				portraitName = Utils.GetMonsterPortraitName(monsterId);
				speakerName = MonsterCore.Instance.GetMonsterNameByID(monsterId);
			}
            else if (speakerType.Equals("Goddess"))
            {
                int goddessId = int.Parse(ss[1]);
                portraitName = Utils.GetGoddessPortraitName(goddessId);
                speakerName = GoddessCore.Instance.GetGoddessName(goddessId);
            }
			else if (speakerType.Equals("NPC"))
			{
				int npcId = int.Parse(ss[1]);
				portraitName = Utils.GetNpcPortraitName(npcId);
				speakerName = NpcCore.Instance.GetNpcNameByID(npcId);
			}
			
			// 发言者改变则设置对话框的动画效果
			if (!speakerType.Equals(prevSpeakerType))
			{
				prevSpeakerType = speakerType;
				
				UIPlayTweenEx[] tweens = gameObject.GetComponentsInChildren<UIPlayTweenEx>(true);
				foreach (UIPlayTweenEx tween in tweens)
				{
					// 激活正向面板动画
					tween.Play(true);
				}
			}
			
			spritePortrait.spriteName = portraitName;
			labelSpeaker.text = speakerName;
			labelContent.text = content;
			typewriter.ResetToBeginning();

            Vector3 originPortraitPos = goPortraitRoot.transform.localPosition;		// 避免生成新向量

            // 左（主角）不反转对象，右（其他发言者）反转对象
            if (speakerIsLeft)
			{
				goPortraitRoot.transform.localScale = Vector3.one;
                goPortraitRoot.transform.localPosition = new Vector3(0f, originPortraitPos.y, originPortraitPos.z);
                labelSpeaker.transform.localPosition = originSpeakerPos;
            }
			else
			{
				// A negative x scale mirrors the portrait, and moving it to screenWidth puts it
				// against the right edge.
				goPortraitRoot.transform.localScale = new Vector3(-1, 1, 1);
                goPortraitRoot.transform.localPosition = new Vector3(screenWidth, originPortraitPos.y, originPortraitPos.z);

                // Needs the text set above so printedSize matches it. Example: screenWidth 1280,
                // origin x 40, printed width 200 gives 1040, keeping the right edge 40 units from
                // the screen edge.
                float speakerX = screenWidth - originSpeakerPos.x - labelSpeaker.printedSize.x;
                labelSpeaker.transform.localPosition = new Vector3(speakerX, originSpeakerPos.y, originSpeakerPos.z);
            }

			redrawBonus();
		}

        private void redrawBonus()
		{
            // propBonus（属性成长Bonus）与itemBonus（道具成长Bonus）为空，或者当前不是最后的对话则不显示Bonus
			if ((dialogIndex < dialogs.Count - 1) || (propBonus == null && itemBonus == null))
            {
                bonusRoot.SetActive(false);
                return;
            }

            bonusRoot.SetActive(true);

            // The first clone sits at the template position. Each later clone sits after the
            // previous one by that clone's label and sprite widths plus the gap, e.g. x 0 with
            // widths 60 and 40 and gap 100 puts the next at 200.
            int index = 0;
            Vector3 v = bonusTemplete.transform.localPosition;
            int labelWidth = defaultLabelWidth;
            int spriteWidth = defaultSpriteWidth;

            if (propBonus != null)
            {
                foreach (KeyValuePair<string, int> propValuePair in propBonus)
                {
                    GameObject bonusGO = Instantiate(bonusTemplete) as GameObject;
                    bonusGO.name = string.Format("Bonus_{0}", propValuePair.Key);

                    bonusGO.SetActive(true);
                    // Changing the parent keeps the world transform, so the local scale is reset
                    // to one right after.
                    bonusGO.transform.parent = bonusTemplete.transform.parent;
                    bonusGO.transform.localScale = Vector3.one;

                    if (index == 0)
                    {
                        bonusGO.transform.localPosition = v;
                    }
                    else
                    {
                        bonusGO.transform.localPosition = v + new Vector3(labelWidth + spriteWidth + defaultBonusDistance, 0, 0);
                    }

                    v = bonusGO.transform.localPosition;

                    redrawBonusItem(bonusGO, propValuePair.Key, propValuePair.Value, ref labelWidth, ref spriteWidth);
                    ++index;
                }
            }

            // Item bonuses continue the same row after the property bonuses because index, v and
            // the widths carry over.
            if (itemBonus != null)
            {
                foreach (ItemBonusInfo tempItemBonus in itemBonus)
                {
                    GameObject bonusGO = Instantiate(bonusTemplete) as GameObject;
                    bonusGO.name = string.Format("Bonus_{0}", tempItemBonus.Id);

                    bonusGO.SetActive(true);
                    bonusGO.transform.parent = bonusTemplete.transform.parent;
                    bonusGO.transform.localScale = Vector3.one;
                    if (index == 0)
                    {
                        bonusGO.transform.localPosition = v;
                    }
                    else
                    {
                        bonusGO.transform.localPosition = v + new Vector3(labelWidth + spriteWidth + defaultBonusDistance, 0, 0);
                    }

                    v = bonusGO.transform.localPosition;

                    redrawBonusItem(bonusGO, tempItemBonus.Id, tempItemBonus.Amount, ref labelWidth, ref spriteWidth);
                    ++index;
                }
            }
        }

        /// <summary>
        /// 设置属性成长bonus信息
        /// </summary>
        private void redrawBonusItem(GameObject item, string bonusType, int bonusValue, ref int labelWidth, ref int spriteWidth)
        {
            RewardType rewardType = RewardType.None;
            try
            {
                // The key must match a RewardType member name; an unknown name throws
                // ArgumentException, which is caught, leaving None so the clone is hidden.
                rewardType = (RewardType)Enum.Parse(typeof(RewardType), bonusType);
            }
            catch (ArgumentException)
            {
            }
            
            if (rewardType == RewardType.None)
            {
                item.SetActive(false);
                return;
            }

            BonusDisplayInfo bonusDisplayInfo = Utils.GetBonusDisplayInfo(rewardType, bonusValue);

            // Includes inactive children and takes the first sprite and label found in the clone.
            UISprite icon = item.GetComponentsInChildren<UISprite>(true)[0];
            icon.spriteName = bonusDisplayInfo.IconName;

            UILabel label = item.GetComponentsInChildren<UILabel>(true)[0];
            label.text = bonusDisplayInfo.ShortDesc;

            labelWidth = label.width;
            spriteWidth = icon.width;
        }

        /// <summary>
        /// 设置道具成长bonus信息
        /// </summary>
        private void redrawBonusItem(GameObject item, int itemID, int itemAmount, ref int labelWidth, ref int spriteWidth)
        {
            ItemType itemType = ItemCore.Instance.GetItemType(itemID);
            // Only SoulOfHero items are filled in; other items keep the template's icon and text,
            // and the widths stay unchanged.
            if (itemType != ItemType.SoulOfHero)
            {
                return;
            }
            
            int monsterId = ItemCore.Instance.GetMonsterId(itemID);
            // The icon is the portrait of the monster linked to the item.
            string iconName = Utils.GetMonsterPortraitName(monsterId);
            
            UISprite icon = item.GetComponentInChildren<UISprite>();
            icon.spriteName = iconName;
            
            UILabel label = item.GetComponentInChildren<UILabel>();
            label.text = itemAmount.ToString();

            labelWidth = label.width;
            spriteWidth = icon.width;
        }
    }
}
