/*
 * Builds a force comparison between two teams. It creates one list item per ConsumeWay other than
 * None, cloned from a normal template when that way's module is unlocked or from a grey template
 * when it is locked, and each item has two sliders showing each side's share of that category.
 * Callers pass the two TeamForce values through SetComparisonForceValue before Init, because
 * Init's redraw reads them and leaves the totals and sliders untouched while either one is null.
 * Unlocked items are laid out before locked ones. Every clone is recorded in consumeWay2ForceItem,
 * which maps clicks back to a ConsumeWay and is destroyed and emptied on Dispose. Clicking an
 * item's upgrade button checks the module lock again and opens the matching GUI tab.
 */
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
    [ShowCharacter]
    [ShowOtherCharacters]
    [ShowCharacterName]
    public class ForceComparisonPanelGUIBehaviour : ModalGUIBehaviour
    {
        // GUI组件
        GameObject goForceTemplate;
        /// <summary>
        /// Used for items whose module is locked. Both templates are hidden in Awake, and only
        /// active clones appear in the grid.
        /// </summary>
        GameObject goForceGreyTemplate;
        /// <summary>
        /// Scrolled back to the top by resetScrollViewList after each rebuild.
        /// </summary>
        GameObject goScrollViewList;
        UILabel labelEnemyForceNum;                     // GUI对象Label_Enemy_ForceNum
        UILabel labelOurForceNuml;                      // GUI对象Label_Our_ForceNum
        /// <summary>
        /// Lays out the clones; Reposition is called once after all of them have been added.
        /// </summary>
        UIGridEx gridForceItems;

        // 其他
        TeamForce ourForce;
        TeamForce enemyForce;
        /// <summary>
        /// One clone per ConsumeWay. redrawGridForceItems adds every way again, so it relies on
        /// Dispose having cleared this map; a second redraw without that clear would make
        /// Dictionary.Add throw on the duplicate key.
        /// </summary>
        Dictionary<ConsumeWay, GameObject> consumeWay2ForceItem;
        /// <summary>
        /// Filled in Awake with every ConsumeWay except None, in the order Enum.GetValues returns
        /// them, which is by underlying value.
        /// </summary>
        List<ConsumeWay> consumeWayList;        // 存储部分ConsumeWay枚举值,这些值和消耗途径,系统锁定设定一一对应.


        // 启动
        void Awake()
        {
            GameObjectRef goRef = base.GetComponent<GameObjectRef>();
            goForceTemplate = goRef["ForceTemplate"];
            goForceGreyTemplate = goRef["ForceGreyTemplate"];
            goScrollViewList = goRef["ScrollViewList"];
            labelEnemyForceNum = goRef["Label_Enemy_ForceNum"].GetComponent<UILabel>();
            labelOurForceNuml = goRef["Label_Our_ForceNum"].GetComponent<UILabel>();
            gridForceItems = goRef["ForceItems"].GetComponent<UIGridEx>();
            // Templates are hidden so they never show as list entries themselves;
            // redrawGridForceItem activates each clone.
            goForceTemplate.SetActive(false);
            goForceGreyTemplate.SetActive(false);

            // 各强化途径 一一映射到 战力条目
            consumeWay2ForceItem = new Dictionary<ConsumeWay, GameObject>();
            consumeWayList = new List<ConsumeWay>();
            foreach (var value in System.Enum.GetValues(typeof(ConsumeWay)))
            {
                ConsumeWay consumeWay = (ConsumeWay)value;
                if (consumeWay == ConsumeWay.None)
                {
                    continue;
                }
                consumeWayList.Add(consumeWay);
            }
        }

        // 初始化
        public override void Init()
        {
            // With no current character, nothing is built and the list stays empty.
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }

            // 刷新界面
            redraw();
        }

        // 释放
        public override void Dispose()
        {
            // Destroys every clone and clears the map so the next Init can rebuild the list from
            // scratch.
            base.Dispose();

            // 清空资源
            foreach (KeyValuePair<ConsumeWay, GameObject> pair in consumeWay2ForceItem)
            {
                GameObject.Destroy(pair.Value);
            }
            consumeWay2ForceItem.Clear();
        }

        // 设置两边的战力值
        public void SetComparisonForceValue(TeamForce attackerForce, TeamForce defenderForce)
        {
            // Only stores the references; they are displayed on the next redraw, which happens in
            // Init.
            ourForce = attackerForce;
            enemyForce = defenderForce;
        }

        // OnClickXXX====================================================================
        // 点击关闭按钮
        void onClickCloseButton()
        {
            GUIManager.Instance.CloseGUI(GUIPanel.ForceComparison, true, false);
        }

        // 点击培养
        void onClickUpgrade(GameObject sender)
        {
            // The upgrade button sits two levels below the item root, so
            // sender.transform.parent.parent is compared with each clone. A click that matches no
            // clone is ignored.
            ConsumeWay consumeWay = ConsumeWay.None;
            foreach (KeyValuePair<ConsumeWay, GameObject> pair in consumeWay2ForceItem)
            {
                if (pair.Value.Equals(sender.transform.parent.parent.gameObject) == false)
                {
                    continue;
                }
                consumeWay = pair.Key;
                break;
            }
            if (consumeWay == ConsumeWay.None)
            {
                return;
            }

            trySwitchToConsumeWay(consumeWay);
        }

        // 尝试转换界面至强化途径
        void trySwitchToConsumeWay(ConsumeWay consumeWay)
        {
            // 模块是否锁定
            string moduleName = getModuleNameByConsumeWay(consumeWay);
            // Every way except None maps to a non-empty module name, so this assertion only fails
            // for None.
            OlympusDebug.Assert(moduleName != string.Empty);
            // A locked module shows its lock tip and opens nothing.
            if (ModuleUnlockCore.Instance.IsModuleUnlocked(moduleName) == false)
            {
                NotifyCore.DisplayTextNotify(Utils.GetModuleLockedTips(moduleName));
                return;
            }

            // Skill, HallowPower and StarLevel open tabs that also take the player character and
            // its position, while the other ways open by tab alone. None or any unlisted way falls
            // to default and opens nothing.
            switch (consumeWay)
            {
                case ConsumeWay.Equipment:
                    GUIManager.Instance.OpenGUI(GUITab.StrengthenEquipment, true);
                    break;
                case ConsumeWay.Skill:
                    GUIManager.Instance.OpenGUI(GUITab.Skill, CharacterManager.Instance.MyCharacter.transform.position, CharacterManager.Instance.MyCharacter, true);
                    break;
                case ConsumeWay.Goddess:
                    GUIManager.Instance.OpenGUI(GUITab.Goddess, true);
                    break;
                case ConsumeWay.HallowPower:
                    GUIManager.Instance.OpenGUI(GUITab.Quality, CharacterManager.Instance.MyCharacter.transform.position, CharacterManager.Instance.MyCharacter, true);
                    break;
                case ConsumeWay.Divinity:
                    GUIManager.Instance.OpenGUI(GUITab.Divinity, true);
                    break;
                case ConsumeWay.Honor:
                    GUIManager.Instance.OpenGUI(GUITab.Honor, true);
                    break;
                case ConsumeWay.StarLevel:
                    GUIManager.Instance.OpenGUI(GUITab.Character, CharacterManager.Instance.MyCharacter.transform.position, CharacterManager.Instance.MyCharacter, true);
                    break;
                default:
                    break;
            }
            return;
        }

        // Private===================================================================
        string getModuleNameByConsumeWay(ConsumeWay consumeWay)
        {
            // Equipment, Skill and StarLevel map to fixed names, and every other way uses its enum
            // name; for example, Goddess gives "Goddess". None yields the empty string.
            string moduleName = string.Empty;
            switch (consumeWay)
            {
                case ConsumeWay.None:
                    break;
                case ConsumeWay.Equipment:
                    moduleName = "StrengthenEquipment";
                    break;
                case ConsumeWay.Skill:
                    moduleName = "PetSkill";
                    break;
                case ConsumeWay.StarLevel:
                    moduleName = "Pet";
                    break;
                default:
                    moduleName = consumeWay.ToString();
                    break;
            }
            return moduleName;
        }

        // 重新绘制
        void redraw()
        {
            // 重新绘制条目
            redrawGridForceItems();

            // 重绘总战力值
            redrawTotalForceNum();

            // 重绘各项条目对应的战力
            redrawForceItems();
        }

        // 重绘条目
        void redrawGridForceItems()
        {
            // The first pass collects the unlocked ways and keeps their consumeWayList order.
            List<ConsumeWay> unlockedConsumeWayList = new List<ConsumeWay>();
            foreach (ConsumeWay consumeWay in consumeWayList)
            {
                if (consumeWay == ConsumeWay.None)
                {
                    continue;
                }

                // 判断是否已经解锁
                string moduleName = getModuleNameByConsumeWay(consumeWay);
                if (ModuleUnlockCore.Instance.IsModuleUnlocked(moduleName) == false)
                {
                    continue;
                }

                unlockedConsumeWayList.Add(consumeWay);
            }

            // 先排列已解锁对应的条目
            int i = 0;
            // i is declared outside the loop so locked items continue the numbering. For example,
            // with 7 ways of which 4 are unlocked, the unlocked items get indexes 0 to 3 and the
            // locked ones 4 to 6.
            for (i = 0; i < unlockedConsumeWayList.Count; ++i)
            {
                redrawGridForceItem(i, unlockedConsumeWayList[i]);
            }

            // 再排列未解锁对应的条目
            for (int j = 0; j < consumeWayList.Count; ++j)
            {
                // Any way not collected in the first pass is locked and gets the grey template.
                if (unlockedConsumeWayList.Contains(consumeWayList[j]))
                {
                    continue;
                }
                redrawGridForceItem(i++, consumeWayList[j]);
            }

            // 重新排列子节点
            gridForceItems.Reposition();

            // 重置滑动列表
            resetScrollViewList();
        }

        // 重绘单个条目
        void redrawGridForceItem(int index, ConsumeWay consumeWay)
        {
            // 模块是否锁定
            string moduleName = getModuleNameByConsumeWay(consumeWay);
            bool isModuleUnlocked = ModuleUnlockCore.Instance.IsModuleUnlocked(moduleName);
            // The lock state is read again here, so an item's look matches the module state at the
            // moment it is built.
            GameObject prototype = isModuleUnlocked ? goForceTemplate : goForceGreyTemplate;

            // 复制一份
            GameObject copyForceItem = UnityEngine.Object.Instantiate(prototype) as GameObject;
            // The clone's name is its index followed by the enum name, e.g. "4Honor".
            copyForceItem.name = string.Format("{0}{1}", index, consumeWay.ToString());
            copyForceItem.SetActive(true);
            // Placed under the templates' parent, which is the same container the grid lays out.
            CommonUtils.SetParent(copyForceItem, goForceTemplate.transform.parent);

            // 设置配置信息
            GameObjectRef objRef = copyForceItem.GetComponent<GameObjectRef>();
            UILabel labelIcon = objRef["Label_Icon"].GetComponent<UILabel>();
            UISprite spriteIcon = objRef["Sprite_Icon"].GetComponent<UISprite>();
            labelIcon.text = getConsumeWayAliasName(consumeWay);
            spriteIcon.spriteName = getConsumeWaySpriteName(consumeWay);

            // 设置映射关系
            consumeWay2ForceItem.Add(consumeWay, copyForceItem);
        }

        // 重绘总战力值
        void redrawTotalForceNum()
        {
            // If either side is unset, the labels keep whatever text they already had.
            if (ourForce == null || enemyForce == null)
            {
                return;
            }

            labelOurForceNuml.text = ourForce.TotalForce.ToString();
            labelEnemyForceNum.text = enemyForce.TotalForce.ToString();
        }

        void redrawForceItems()
        {
            if (ourForce == null || enemyForce == null)
            {
                return;
            }

            // Each item's sliders are set from its ConsumeWay's value in the two TeamForce
            // objects.
            foreach (KeyValuePair<ConsumeWay, GameObject> pair in consumeWay2ForceItem)
            {
                redrawForceItem(pair.Key, pair.Value);
            }
        }

        void redrawForceItem(ConsumeWay consumeWay, GameObject forceItem)
        {
            // 取得UI引用
            GameObjectRef goRef = forceItem.GetComponent<GameObjectRef>();
            UISlider sliderOur = goRef["OurSide"].GetComponent<UISlider>();
            UISlider sliderEnemy = goRef["EnemySide"].GetComponent<UISlider>();

            float ourForceValue = getSpecificForceByConsumeWay(consumeWay, ourForce);
            float enemyForceValue = getSpecificForceByConsumeWay(consumeWay, enemyForce);
            float totalForceValue = ourForceValue + enemyForceValue;
            // If the two values sum to less than 1e-05 (e.g. both 0), the raw values are assigned
            // instead of dividing by a near-zero sum. Otherwise each slider shows its side's
            // share; for example, 300 against 100 gives 0.75 and 0.25.
            if (totalForceValue < 1e-05)
            {
                sliderOur.value = ourForceValue;
                sliderEnemy.value = enemyForceValue;
                return;
            }
            sliderOur.value = ourForceValue / totalForceValue;
            sliderEnemy.value = enemyForceValue / totalForceValue;
        }


        // 重置滑动列表
        void resetScrollViewList()
        {
            // 当位置发生变化时候,内部布局信息并没有改变,只能通过重置实现.大概通过改变offset中心点然后在改回来这样就能实现.

            Vector3 scrollViewListPosition = goScrollViewList.transform.localPosition;
            // Returns the list to its top by zeroing three values: the local y position, the
            // panel's clip offset y and, when a SpringPanel is present, its target y. Zeroing the
            // target keeps an existing spring from moving the list back toward its old target.
            scrollViewListPosition.y = 0.0f;
            goScrollViewList.transform.localPosition = scrollViewListPosition;
            UIPanel scrollViewListPanel = goScrollViewList.GetComponent<UIPanel>();
            UnityEngine.Vector2 clipOffsetCache = scrollViewListPanel.clipOffset;
            clipOffsetCache.y = -0.0f;
            scrollViewListPanel.clipOffset = clipOffsetCache;
            SpringPanel scrollViewListSpring = goScrollViewList.GetComponent<SpringPanel>();
            if (scrollViewListSpring != null)
            {
                scrollViewListSpring.target.y = 0.0f;
            }
        }

        // 根据ConsumeWay获得TeamForce中对应的Force
        float getSpecificForceByConsumeWay(ConsumeWay consumeWay, TeamForce teamForce)
        {
            // None and unlisted ways contribute 0.
            float force = 0.0f;
            switch (consumeWay)
            {
                case ConsumeWay.Equipment:
                    force = teamForce.EquipmentForce;
                    break;
                case ConsumeWay.Skill:
                    force = teamForce.SkillForce;
                    break;
                case ConsumeWay.Goddess:
                    force = teamForce.GoddessForce;
                    break;
                case ConsumeWay.HallowPower:
                    force = teamForce.HallowPowerForce;
                    break;
                case ConsumeWay.Divinity:
                    force = teamForce.DivinityForce;
                    break;
                case ConsumeWay.Honor:
                    force = teamForce.HonorForce;
                    break;
                case ConsumeWay.StarLevel:
                    force = teamForce.StarLevelForce;
                    break;
                default:
                    break;
            }
            return force;
        }

        // 根据ConsumeWay获得强化方式别称
        string getConsumeWayAliasName(ConsumeWay consumeWay)
        {
            // None and unlisted ways get an empty label.
            string aliasName = string.Empty;
            switch (consumeWay)
            {
                case ConsumeWay.Equipment:
                    aliasName = "装备";
                    break;
                case ConsumeWay.Skill:
                    aliasName = "技能";
                    break;
                case ConsumeWay.Goddess:
                    aliasName = "女神";
                    break;
                case ConsumeWay.HallowPower:
                    aliasName = "神力";
                    break;
                case ConsumeWay.Divinity:
                    aliasName = "星座";
                    break;
                case ConsumeWay.Honor:
                    aliasName = "荣誉";
                    break;
                case ConsumeWay.StarLevel:
                    aliasName = "星级";
                    break;
                default:
                    break;
            }
            return aliasName;
        }

        /// 与图通过相匹配(MainButton_XXX)
        string getConsumeWaySpriteName(ConsumeWay consumeWay)
        {
            // Despite its name, postfix holds the full sprite name. Skill and StarLevel share
            // "MainButton_Pet", and every other way uses its enum name, e.g. "MainButton_Goddess".
            string prefix = "MainButton_";
            string postfix = string.Empty;
            postfix += prefix;
            switch (consumeWay)
            {
                case ConsumeWay.Skill:
                case ConsumeWay.StarLevel:
                    postfix += "Pet";
                    break;
                default:
                    postfix += consumeWay.ToString();
                    break;
            }
            return postfix;
        }
    }
}
