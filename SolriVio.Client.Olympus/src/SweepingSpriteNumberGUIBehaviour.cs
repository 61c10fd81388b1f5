/*
 * Shows a reward type and a signed amount for each reward passed to Redraw, using clones of a
 * hidden template object. The scene's single instance registers itself in Awake. Redraw reuses any
 * clone that is currently inactive before making a new one, and OnDisable destroys every clone so
 * the pool starts empty the next time.
 */
using UnityEngine;
using System.Collections.Generic;

using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Pairs a reward type with a change amount; a negative Num means a loss.
    /// </summary>
    public class SweepingSpriteInfo
    {
        public RewardType RewardType;
        public int Num;

        public SweepingSpriteInfo(RewardType rewardType, int num)
        {
            RewardType = rewardType;
            Num = num;
        }
    }

    public class SweepingSpriteNumberGUIBehaviour : GUIBehaviour
    {

        GameObject goAnimTemplate;
        /// <summary>
        /// Pool of clones made from goAnimTemplate; inactive entries are free for reuse.
        /// </summary>
        List<GameObject> animList;

        private static SweepingSpriteNumberGUIBehaviour _instance = null;

        public SweepingSpriteNumberGUIBehaviour()
            : base()
        { }

        public static SweepingSpriteNumberGUIBehaviour Instance
        {
            get { return _instance; }
        }

        private void Awake()
        {
            // Only one instance may run Awake, since Instance holds the first one.
            OlympusDebug.Assert(_instance == null);
            _instance = this;

            var goRef = base.GetComponent<GameObjectRef>();
            goAnimTemplate = goRef["Anim"];
            // The template stays hidden and serves only as the source for clones.
            goAnimTemplate.SetActive(false);

            animList = new List<GameObject>();
        }

        void OnDisable()
        {
            foreach (var item in animList)
            {
                Destroy(item);
            }
            animList.Clear();
        }

        public void Redraw(List<SweepingSpriteInfo> infos)
        {
            // A null or empty list draws nothing.
            if (infos == null || infos.Count <= 0)
            {
                return;
            }

            foreach (var item in infos)
            {
                redrawSweepingSprite(item);
            }
        }


        void redrawSweepingSprite(SweepingSpriteInfo info)
        {
            var type = info.RewardType;
            var num = info.Num;

            GameObject goAnim = null;
            // Takes the first inactive clone in the pool, so shown entries are never overwritten.
            foreach (var item in animList)
            {
                if (item.activeSelf == false)
                {
                    goAnim = item;
                    break;
                }
            }

            if (goAnim == null)
            {
                // No free clone exists, so a new one is placed under the template's parent and
                // added to the pool.
                var goClone = Instantiate(goAnimTemplate) as GameObject;
                goClone.name = "AnimCloned";
                CommonUtils.SetParent(goClone, goAnimTemplate.transform.parent);

                animList.Add(goClone);

                goAnim = goClone;
            }

            var goAnimRef = goAnim.GetComponent<GameObjectRef>();

            var labelType = goAnimRef["Label_RewardType"].GetComponent<UILabel>();
            var labelNum = goAnimRef["Label_Number"].GetComponent<UILabel>();

            labelType.text = Utils.GetRewardTypeAlias(type);
            // The sign is always written explicitly: 7 gives " +7", 0 gives " +0", and -5 gives "
            // -5".
            if (num >= 0)
            {
                labelNum.text = " +" + num.ToString();
            }
            else
            {
                labelNum.text = " -" + (-num).ToString();
            }

            //设置动画

            goAnim.SetActive(true);
        }
    }
}
