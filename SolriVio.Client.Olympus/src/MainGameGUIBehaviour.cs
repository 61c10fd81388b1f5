/*
 * Keeps the single global instance of the main game UI root, keeps template UI objects by name so
 * they can be cloned, and fades a background overlay in and out. Awake registers the instance and
 * fills the template map, so any panel that calls InstantiateGUIElement from its own Awake needs
 * this Awake to have run first. Both background methods share one TweenAlpha, and a smooth disable
 * hides the background through a one-shot finish callback.
 */
using UnityEngine;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    /***
     * 主线游戏界面（书亭和战斗之间)的游戏总体UI
     * 用以管理和协调总体界面
     * ***/
    public class MainGameGUIBehaviour : GUIBehaviour
    {
        private static MainGameGUIBehaviour instance = null;
        public static MainGameGUIBehaviour Instance
        {
            get { return instance; }
        }

        public GameObject UpgradeTips { get; private set; }

        // 单例，唯一

        //实例引用以加强可编辑性
        GameObject background;
        GameObject mainButton;
        /// <summary>
        /// Template objects keyed by the names that callers pass to InstantiateGUIElement.
        /// </summary>
        Dictionary<string, GameObject> nameToGUIElements;

        void Awake()
        {
            // A second instance fails this assert before it replaces the registered one.
            OlympusDebug.Assert(instance == null);
            instance = this;

            //变量初始化
            background = transform.Find("Background").gameObject;

            Transform guiElements = transform.Find("GUIElements");
            GameObjectRef guiRef = guiElements.GetComponent<GameObjectRef>();

            GameObjectRef commonRef = base.gameObject.GetComponent<GameObjectRef>();
            UpgradeTips = commonRef["Upgrade_Tips"];

            // 物品提示窗口
            GameObject dropItem = guiRef["DropItem"];
            GameObject skillItem = guiRef["SkillItem"];
            GameObject rewardItem = guiRef["RewardItem"];

            // 模板仅仅用来实例化, 隐藏
            dropItem.SetActive(false);

            nameToGUIElements = new Dictionary<string, GameObject>();
            nameToGUIElements.Add("DropItem", dropItem);
            nameToGUIElements.Add("SkillItem", skillItem);
            nameToGUIElements.Add("RewardItem", rewardItem);
        }

        /// <summary>
        /// Clones the named template and shows the clone. It is named after the template, and
        /// callers may rename it.
        /// </summary>
        public GameObject InstantiateGUIElement(string templateName)
        {
            OlympusDebug.Assert(nameToGUIElements.ContainsKey(templateName));

            GameObject element = Instantiate(nameToGUIElements[templateName]) as GameObject;
            element.SetActive(true);
            element.name = templateName;
            return element;
        }

        public void EnableBackground(bool smooth = true)
        {
            TweenAlpha tweener = background.GetComponent<TweenAlpha>();
            // An active background whose tweener is stopped is treated as already shown, so
            // nothing is replayed.
            if (background.activeSelf && !tweener.enabled)
            {
                //播放中
                return;
            }

            background.SetActive(true);
            if (smooth)
            {
                // Removes a pending hide callback left by a smooth disable, so a fade-out that is
                // reversed midway does not hide the background once the fade-in finishes.
                EventDelegate.Remove(tweener.onFinished, disableBackground);
                tweener.PlayForward();
            }
            else
            {
                // Jumps straight to full alpha and stops the tweener, which makes a later enable
                // return early.
                tweener.Sample(1f, true);
                tweener.enabled = false;
                EventDelegate.Remove(tweener.onFinished, disableBackground);
            }
        }

        public void DisableBackground(bool smooth = true)
        {
            if (!background.activeSelf)
            {
                return;
            }

            TweenAlpha tweener = background.GetComponent<TweenAlpha>();
            if (smooth)
            {
                // The final true makes the callback fire once, then remove itself.
                EventDelegate.Add(tweener.onFinished, disableBackground, true);
                tweener.PlayReverse();
            }
            else
            {
                tweener.Sample(0f, true);
                tweener.enabled = false;
                disableBackground();
            }
        }

        void disableBackground()
        {
            background.SetActive(false);
        }
    }
}
