/*
 * Drives the summoning panel: it checks the player's money or gems, sends a single or ten-fold
 * summon request, and then shows what the character's output events report. Click handlers go
 * through startConjure, which raises conjureCount and sets conjureLocked. Output handlers raise
 * conjureOutputCount, and the single-summon display path drops results whose count no longer
 * matches. Each result is revealed behind the intermission effect, whose end event runs the one
 * stored callback. Models and the effect template load asynchronously, are tracked in lists and
 * are released in Dispose; Init subscribes the character events that Dispose removes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Client.Config;
using SolriVio.Message;
using Color = UnityEngine.Color;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// The panel keeps one summon pending at a time: conjureLocked is set when a request starts and
    /// is cleared by Init or by the display callbacks that run once the result is on screen.
    /// </summary>
    [ShowCharacterName, ShowCharacter, ShowOtherCharacters]
    public class ConjurePanelGUIBehaviour : ModalGUIBehaviour
    {
        #region 组件

        /// <summary>
        /// Currency icons beside the single-summon cost labels, switched by redrawCommonConjureCost
        /// and redrawGemConjureCost.
        /// </summary>
        private GameObject spriteCostGem;
        private GameObject spriteCostMoney;

        // 播放动画使用的实体对象
        private GameObject goAnim;
        // 召唤1次时候的物品模型节点
        private GameObject goOneConjure;
        // 召唤10次时候的物品模型节点
        private GameObject goHeroes;
        // 召唤的红色花瓣特效
        private GameObject effectSoulOfHero;
        // 召唤的过渡式特效
        private GameObject effectIntermission;

        // 当前输出的物品模型对象
        private GameObject currentOutputObject;
        // 抽中物品来播放特效的位置
        private GameObject goDropItemPos;
        // 召唤10次，动画出来以后的界面
        private GameObject goTen;
        // 召唤10次右侧滚动物品动画模版
        private GameObject goItemTemplete;
        // 召唤10次中间转动，结束后变成宝箱
        private GameObject goPosCenter;
        // 召唤10次右侧中间节点
        private GameObject goTenConjure;
        // 召唤10次右侧中间节点下面的预览英雄节点-10个
        private GameObject goTenHeros;
        // 关闭按钮
        private GameObject goButtonClose;
        // 召唤产出物的介绍节点
        private GameObject goOutput;

        /// <summary>
        /// Text labels filled by the redraw methods from the current character and the summon
        /// config.
        /// </summary>
        private UILabel labelGem;
        private UILabel labelMoney;
        private UILabel labelCommonConjureInfo;
        private UILabel labelGemConjureInfo;
        private UILabel labelCommonConjureCost;
        private UILabel labelCommonConjureTenTimesCost;
        private UILabel labelGemConjureCost;
        private UILabel labelGemConjureTenTimesCost;
        // 最终物品产出默认显示（第一个格子，物品&英雄通用）
        private UILabel labelOutput;
        private UILabel labelChangeTips;
        // 钻石召唤还需多少次必得2-3星英雄
        private UILabel labelGemOutputTimes;
        // 金币召唤还需多少次必得蓝色物品
        private UILabel labelCommonOutputTimes;

        /// <summary>
        /// Template scale tween on goHeroes; displayOutputModel copies its from, to, curve, style
        /// and duration onto each output model.
        /// </summary>
        private TweenScale tweenScale;
        /// <summary>
        /// Only the position tweens in tween group 1, collected in Awake and rewound in Dispose.
        /// </summary>
        private TweenPosition[] tweenPositions;
        /// <summary>
        /// All children-alpha tweens under the panel, inactive ones included, also rewound in
        /// Dispose.
        /// </summary>
        private TweenAllChildrenAlpha[] tweenAllChildrenAlphas;
        /// <summary>
        /// Played forward when a summon starts and in reverse once the result display has finished.
        /// </summary>
        private UIPlayTween playTween;
        /// <summary>
        /// Star row under the output text; redrawStarLv passes it the star level to display.
        /// </summary>
        private ChildNodeSpawn childNodeSpawn;

        /// <summary>
        /// Loader for the effect template; it is non-null while loading or loaded, which is how
        /// ensureEffect avoids starting a second load.
        /// </summary>
        private EffectResource effectSoulOfHeroResource;
        /// <summary>
        /// Shader put on a model's SkinnedMeshRenderer material when it is shown as a soul of a
        /// hero or as the player character.
        /// </summary>
        private Shader soulOfHeroShader;
        /// <summary>
        /// The tweeners that playTween drives, so Dispose can force them back to factor 0.
        /// </summary>
        private UITweener[] playTweenMembers;

        #endregion

        #region 数据

        /// <summary>
        /// Raised by startConjure for every request; compared with conjureOutputCount to tell
        /// whether an arriving result belongs to the latest request.
        /// </summary>
        private int conjureCount;
        /// <summary>
        /// Raised once per output event (hero, item, soul, faith, money or ten-summon finish). E.g.
        /// after the first single summon both counts are 1, so its result is shown.
        /// </summary>
        private int conjureOutputCount;
        /// <summary>
        /// Next entry of tenHeroResources to display during the ten-summon reveal.
        /// </summary>
        private int currentHeroIndex;
        /// <summary>
        /// Position in the ten-summon result list that redrawItemAnimation is working on; it also
        /// indexes goPoses, which holds ten slots.
        /// </summary>
        private int currentIndex;
        /// <summary>
        /// True while a ten-summon hero model is on screen and waiting for onCloseHero; the next
        /// redrawItemAnimation call then places that hero's tile instead of showing the model
        /// again.
        /// </summary>
        private bool isShow;
        /// <summary>
        /// Set by startConjure; when true, the intermission end event leaves the close button
        /// hidden, because redrawItemAnimation shows it after the last tile.
        /// </summary>
        private bool isTen;
        /// <summary>
        /// Checked first by every click handler and by startConjure, which return at once while it
        /// is set.
        /// </summary>
        private bool conjureLocked;

        /// <summary>
        /// Text for the press-and-hold tooltip; Init sets it empty and nothing in this class
        /// assigns another value.
        /// </summary>
        private string toolTipDescribe;
        /// <summary>
        /// Every model resource this panel loads, ten-summon heroes included, kept so Dispose can
        /// release them.
        /// </summary>
        private List<CharacterResource> heroResources;
        /// <summary>
        /// Actions queued by ensureEffect until the effect template finishes loading; loadEffect
        /// runs and clears them.
        /// </summary>
        private List<Action> effectLoadedCallbacks;
        /// <summary>
        /// Tile copies made by redrawItemAnimation; destroyed before a new ten-summon and in
        /// Dispose.
        /// </summary>
        private List<GameObject> goTenItems;
        /// <summary>
        /// End positions Pos1 to Pos10 for the ten result tiles, in display order.
        /// </summary>
        private List<GameObject> goPoses;
        /// <summary>
        /// Ten-summon hero models in the order the heroes appear in the result list, read by
        /// currentHeroIndex.
        /// </summary>
        private List<CharacterResource> tenHeroResources;
        /// <summary>
        /// Number of ten-summon hero models that have finished loading; the completion that brings
        /// it up to the hero count starts the reveal.
        /// </summary>
        private int completeIndex;
        /// <summary>
        /// Last ten-summon result list, kept so onCloseHero can resume the tile sequence.
        /// </summary>
        private List<ConjureOutputBase> conjureBases;

        /// <summary>
        /// Single pending action for the end of the intermission effect; displayIntermissionEffect
        /// overwrites it, so only the latest request runs.
        /// </summary>
        private Action callback;

        #endregion

        /// <summary>
        /// Empty; the component lookups and list setup are done in Awake.
        /// </summary>
        public ConjurePanelGUIBehaviour()
        {

        }

        /// <summary>
        /// Resolves every named child through GameObjectRef, builds the DropItem widgets used for
        /// single results and as the tile template, and collects the tweens that Dispose later
        /// rewinds. The lists created here are reused for the panel's lifetime and only cleared
        /// afterwards.
        /// </summary>
        private void Awake()
        {
            GameObjectRef go = GetComponent<GameObjectRef>();
            spriteCostGem = go["Sprite_CostGem"];
            spriteCostMoney = go["Sprite_CostMoney"];
            goOneConjure = go["OneConjure"];
            goHeroes = go["Heroes"];
            goPosCenter = go["Center"];
            goItemTemplete = go["Result_Anim"];
            goTen = go["Result_10"];
            goTenConjure = go["TenConjure"];
            goTenHeros = go["TenHeroes"];
            goAnim = go["Anim"];
            effectIntermission = go["Effect_Intermission"];
            goDropItemPos = go["DropItem_Pos"];
            goButtonClose = go["Button_Close"];
            goOutput = go["Output"];

            labelGem = go["Label_Gem"].GetComponent<UILabel>();
            labelMoney = go["Label_Money"].GetComponent<UILabel>();
            labelCommonConjureInfo = go["Label_CommonConjureInfo"].GetComponent<UILabel>();
            labelGemConjureInfo = go["Label_GemConjureInfo"].GetComponent<UILabel>();
            labelCommonConjureCost = go["Label_CommonConjureCost"].GetComponent<UILabel>();
            labelCommonConjureTenTimesCost = go["Label_CommonConjureTenTimesCost"].GetComponent<UILabel>();
            labelGemConjureCost = go["Label_GemConjureCost"].GetComponent<UILabel>();
            labelGemConjureTenTimesCost = go["Label_GemConjureTenTimesCost"].GetComponent<UILabel>();
            labelOutput = go["Label_Output"].GetComponent<UILabel>();
            labelChangeTips = go["Label_ChangeTips"].GetComponent<UILabel>();
            childNodeSpawn = go["Stars"].GetComponent<ChildNodeSpawn>();
            labelGemOutputTimes = go["GemOutputTimes"].GetComponent<UILabel>();
            labelCommonOutputTimes = go["CommonOutputTimes"].GetComponent<UILabel>();

            // Single-summon item results are drawn into this DropItem; handleOnConjureOutputItem
            // looks it up by the child name DropItem under goDropItemPos.
            GameObject dropItem = MainGameGUIBehaviour.Instance.InstantiateGUIElement("DropItem");
            CommonUtils.SetParent(dropItem, goDropItemPos.transform);

            GameObject pos1 = go["Pos1"];
            GameObject pos2 = go["Pos2"];
            GameObject pos3 = go["Pos3"];
            GameObject pos4 = go["Pos4"];
            GameObject pos5 = go["Pos5"];
            GameObject pos6 = go["Pos6"];
            GameObject pos7 = go["Pos7"];
            GameObject pos8 = go["Pos8"];
            GameObject pos9 = go["Pos9"];
            GameObject pos10 = go["Pos10"];
            // Order matters: tile i of a ten-summon flies to goPoses[i].
            goPoses = new List<GameObject> { pos1, pos2, pos3, pos4, pos5, pos6, pos7, pos8, pos9, pos10 };
            // The tile template stays inactive; redrawItemAnimation activates each copy instead.
            goTen.SetActive(false);
            goItemTemplete.SetActive(false);
            // Gives the tile template its own DropItem, which every Instantiate copy inherits and
            // redrawItemAnimation finds by name.
            GameObject itemTempleteCopy = MainGameGUIBehaviour.Instance.InstantiateGUIElement("DropItem");
            CommonUtils.SetParent(itemTempleteCopy, goItemTemplete.transform);
            goTenItems = new List<GameObject>();
            // Passing true includes inactive children, so tweens on hidden parts of the panel are
            // found too.
            TweenPosition[] tweenPositions = base.GetComponentsInChildren<TweenPosition>(true);
            List<TweenPosition> tweenPositionList = new List<TweenPosition>();
            foreach (TweenPosition tweenPosition in tweenPositions)
            {
                if (tweenPosition.tweenGroup == 1)
                {
                    tweenPositionList.Add(tweenPosition);
                }
            }
            this.tweenPositions = tweenPositionList.ToArray();
            this.tweenAllChildrenAlphas = base.GetComponentsInChildren<TweenAllChildrenAlpha>(true);

            playTween = goAnim.GetComponent<UIPlayTween>();
            // Picks targets the way UIPlayTween does: its own object when tweenTarget is unset,
            // with or without children, then filtered by its tween group.
            GameObject playTweenObject = playTween.tweenTarget == null ? playTween.gameObject : playTween.tweenTarget;
            UITweener[] playTweenMembers = playTween.includeChildren ? playTweenObject.GetComponentsInChildren<UITweener>(true) : playTweenObject.GetComponents<UITweener>();
            List<UITweener> playTweenMemberList = new List<UITweener>();
            foreach (UITweener tweener in playTweenMembers)
            {
                if (tweener.tweenGroup == playTween.tweenGroup)
                {
                    playTweenMemberList.Add(tweener);
                }
            }
            this.playTweenMembers = playTweenMemberList.ToArray();

            heroResources = new List<CharacterResource>();
            tweenScale = goHeroes.GetComponent<TweenScale>();
            effectLoadedCallbacks = new List<Action>();
            // Loaded once in Awake and reused by the single-summon display paths.
            soulOfHeroShader = ShadersLoader.GetShader("GreyOutline");
            tenHeroResources = new List<CharacterResource>();
        }

        /// <summary>
        /// Resets the panel each time it opens: clears both counters and the lock, hides the result
        /// widgets, redraws costs and labels, hooks the intermission events, plays the open
        /// animation and subscribes to character events. Without a current character it returns
        /// before any of this, subscription included.
        /// </summary>
        public override void Init()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }

            conjureCount = 0;
            conjureOutputCount = 0;
            goOutput.SetActive(false);
            labelChangeTips.gameObject.SetActive(false);
            childNodeSpawn.gameObject.SetActive(false);
            conjureLocked = false;
            isShow = false;
            isTen = false;
            goOneConjure.SetActive(false);
            goTenConjure.SetActive(false);
            redraw();
            UIEffectDisplayer displayer = effectIntermission.GetComponent<UIEffectDisplayer>();
            // Intermission end and last-frame events arrive through this delegate;
            // handleIntermissionAnimEventTriggered turns them into callback runs and hides the
            // effect.
            displayer.RegisterAnimationTriggerDelegate(this.handleIntermissionAnimEventTriggered);
            effectIntermission.SetActive(true);
            goDropItemPos.SetActive(false);
            toolTipDescribe = string.Empty;
            playPanelOpenAnim();
            // A freshly opened panel counts as finished, so CanShowGuideClickGemConjure reports
            // true until a summon starts.
            isMoneyConjureFinished = true;
            RegisterEventHandlers();
        }

        /// <summary>
        /// Only redraws numbers and labels; a result that is being shown is left as it is.
        /// </summary>
        public override void Refresh()
        {
            redraw();
        }

        /// <summary>
        /// Undoes Init and the display state: unsubscribes, rewinds the tweens, releases every
        /// loaded model and the effect, and destroys the ten-summon tiles. The effect template is
        /// dropped, so the next ensureEffect loads it again. With no current character, everything
        /// after base.Dispose is skipped.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }

            DeregisterEventHandlers();

            foreach (TweenPosition tweenPosition in tweenPositions)
            {
                tweenPosition.ResetToBeginning();
            }

            foreach (TweenAllChildrenAlpha tweenAllChildrenAlpha in tweenAllChildrenAlphas)
            {
                tweenAllChildrenAlpha.ResetToBeginning();
            }

            // Sampling at 0 and then disabling puts the open-tween members back at their start
            // pose without letting them run.
            foreach (UITweener tweener in playTweenMembers)
            {
                tweener.tweenFactor = 0;
                tweener.Sample(0, false);
                tweener.enabled = false;
            }

            foreach (CharacterResource heroResource in heroResources)
            {
                // Entries whose load never finished have no Resource and are skipped.
                if (heroResource == null || heroResource.Resource == null)
                    continue;

                heroResource.Release();
            }

            heroResources.Clear();

            if (effectSoulOfHeroResource != null)
            {
                effectSoulOfHeroResource.Release();
            }

            effectSoulOfHeroResource = null;
            effectSoulOfHero = null;

            effectLoadedCallbacks.Clear();

            goTen.SetActive(false);
            foreach (GameObject item in goTenItems)
            {
                Destroy(item);
            }
            goTenItems.Clear();
            currentIndex = 0;
            foreach (CharacterResource tenHeroResource in tenHeroResources)
            {
                if (tenHeroResource == null || tenHeroResource.Resource == null)
                    continue;

                tenHeroResource.Release();
            }
            tenHeroResources.Clear();
            goTenConjure.SetActive(false);
        }

        /// <summary>
        /// Subscriptions must be paired with DeregisterEventHandlers on the same character; adding
        /// a handler twice makes it run twice per event.
        /// </summary>
        public void RegisterEventHandlers()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }

            character.OnMoneyChanged += handleOnMoneyChanged;
            character.OnGemChanged += handleOnGemChanged;
            character.OnCommonConjureCoolingDurationSet += handleOnCommonConjureCoolingDurationSet;
            character.OnIsInCommonConjureCoolingChanged += handleOnIsInCommonConjureCoolingChanged;
            character.OnGemConjureCoolingDurationSet += handleOnGemConjureCoolingDurationSet;
            character.OnIsInGemConjureCoolingChanged += handleOnIsInGemConjureCoolingChanged;

            character.OnIsCommonConjureFreeSet += handleOnIsCommonConjureFreeSet;
            character.OnIsGemConjureFreeSet += handleOnIsGemConjureFreeSet;

            character.OnConjureOutputSoulOfHero += handleOnConjureOutputSoulOfHero;
            character.OnConjureOutputHero += handleOnConjureOutputHero;
            character.OnConjureOutputFaith += handleOnConjureOutputFaith;
            character.OnConjureOutputItem += handleOnConjureOutputItem;
            character.OnConjureOutputMoney += handleOnConjureOutputMoney;
            character.OnTenConjureFinished += handleOnTenConjureFinished;
            character.OnCommonConjureTimesChanged += handleOnCommonConjureTimesChanged;
            character.OnGemConjureTimesChanged += handleOnGemConjureTimesChanged;
        }

        public void DeregisterEventHandlers()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }

            character.OnMoneyChanged -= handleOnMoneyChanged;
            character.OnGemChanged -= handleOnGemChanged;
            character.OnCommonConjureCoolingDurationSet -= handleOnCommonConjureCoolingDurationSet;
            character.OnIsInCommonConjureCoolingChanged -= handleOnIsInCommonConjureCoolingChanged;
            character.OnGemConjureCoolingDurationSet -= handleOnGemConjureCoolingDurationSet;
            character.OnIsInGemConjureCoolingChanged -= handleOnIsInGemConjureCoolingChanged;

            character.OnIsCommonConjureFreeSet -= handleOnIsCommonConjureFreeSet;
            character.OnIsGemConjureFreeSet -= handleOnIsGemConjureFreeSet;

            character.OnConjureOutputSoulOfHero -= handleOnConjureOutputSoulOfHero;
            character.OnConjureOutputHero -= handleOnConjureOutputHero;
            character.OnConjureOutputFaith -= handleOnConjureOutputFaith;
            character.OnConjureOutputItem -= handleOnConjureOutputItem;
            character.OnConjureOutputMoney -= handleOnConjureOutputMoney;
            character.OnTenConjureFinished -= handleOnTenConjureFinished;
            character.OnCommonConjureTimesChanged -= handleOnCommonConjureTimesChanged;
            character.OnGemConjureTimesChanged -= handleOnGemConjureTimesChanged;
        }

        #region 界面事件

        /// <summary>
        /// Read through CanShowGuideClickGemConjure; startConjure sets it to false, and Init or
        /// onClickOneHeroes sets it back to true.
        /// </summary>
        bool isMoneyConjureFinished = true;
        public bool CanShowGuideClickGemConjure()
        {
            return isMoneyConjureFinished;
        }

        /// <summary>
        /// 点击召唤按钮的回调方法
        /// </summary>
        private void onClickCommonConjureButton()
        {
            if (conjureLocked)
            {
                return;
            }

            Conjure conjureConfig = ConjureCore.Instance.ConjureConfig;
            Character character = GameWorld.Instance.CurrentCharacter;

            // Blocks only when the summon is not free and money is below the single cost; e.g. a
            // cost of 1000 with 800 money and no free use opens the money acquisition prompt
            // instead.
            if (!character.IsCommonConjureFree
                && character.Money < conjureConfig.CommonConjureCost)
            {
                GUIHelper.ResourceAcquireAppear(Base.Resource.Money);
                return;
            }

            // Hides any earlier ten-summon result before the single summon starts.
            goTen.SetActive(false);
            // startConjure runs before the request is sent, so the lock and conjureCount are
            // already raised whenever the output event comes back.
            startConjure(false);
            OperationCore.Instance.DoOnlineOperation(OperationType.Conjure, CommonConjure.Build(), false);
        }

        /// <summary>
        /// 点击神石召唤按钮的回调方法
        /// </summary>
        private void onClickGemConjureButton()
        {
            if (conjureLocked)
            {
                return;
            }

            Conjure conjureConfig = ConjureCore.Instance.ConjureConfig;
            Character character = GameWorld.Instance.CurrentCharacter;

            // Same rule with gems: a free gem summon bypasses the cost check.
            if (!character.IsGemConjureFree
                && character.Gem < conjureConfig.GemConjureCost)
            {
                GUIHelper.ResourceAcquireAppear(Base.Resource.Gem);
                return;
            }

            goTen.SetActive(false);
            startConjure(false);
            OperationCore.Instance.DoOnlineOperation(OperationType.Conjure, GemConjure.Build(), false);
        }

        /// <summary>
        /// 10连召唤普通积分
        /// </summary>
        private void onTenCommonConjure()
        {
            if (conjureLocked) return;

            Conjure conjureConfig = ConjureCore.Instance.ConjureConfig;
            Character character = GameWorld.Instance.CurrentCharacter;

            // Ten-summons have no free use; only money against TenCommonConjureCost is checked.
            if (character.Money < conjureConfig.TenCommonConjureCost)
            {
                GUIHelper.ResourceAcquireAppear(Base.Resource.Money);
                return;
            }
            startConjure(true);
            OperationCore.Instance.DoOnlineOperation(OperationType.TenConjure, TenCommonConjure.Build(), false);
        }

        private void onTenGemConjure()
        {
            if (conjureLocked) return;

            Conjure conjureConfig = ConjureCore.Instance.ConjureConfig;
            Character character = GameWorld.Instance.CurrentCharacter;

            // Gem version of the ten-summon check, against TenGemConjureCost.
            if (character.Gem < conjureConfig.TenGemConjureCost)
            {
                GUIHelper.ResourceAcquireAppear(Base.Resource.Gem);
                return;
            }

            startConjure(true);
            OperationCore.Instance.DoOnlineOperation(OperationType.TenConjure, TenGemConjure.Build(), false);
        }

        private void startConjure(bool isten)
        {
            // startConjure is the one place that sets the lock and raises conjureCount, so it
            // returns early while a result is pending.
            if (conjureLocked)
            {
                return;
            }
            goDropItemPos.SetActive(false);
            goButtonClose.SetActive(false);
            // Each start makes earlier pending display callbacks stale, because they compare the
            // count they captured with this value.
            conjureCount++;
            Destroy(currentOutputObject);
            goOutput.SetActive(false);
            labelChangeTips.gameObject.SetActive(false);
            childNodeSpawn.gameObject.SetActive(false);
            conjureLocked = true;
            goButtonClose.SetActive(false);
            // Forward play runs the summon-in-progress tweens; they are reversed after the result
            // has been shown.
            playTween.Play(true);
            isMoneyConjureFinished = false;
            this.isTen = isten;
            Character character = GameWorld.Instance.CurrentCharacter;
            character.StartConjure(isten);
        }

        private void onClickCloseButton()
        {
            GUIManager.Instance.CloseGUI(GUIPanel.Conjure, true, false);
        }

        /// <summary>
        /// 点击关闭时展现英雄神力特效的回调方法
        /// </summary>
        private void onCloseHero()
        {
            // Called when the player dismisses a ten-summon hero model; isShow is still true, so
            // redrawItemAnimation now places that hero's tile and continues the sequence.
            goTenConjure.SetActive(false);
            goOutput.SetActive(false);
            labelChangeTips.gameObject.SetActive(false);
            childNodeSpawn.gameObject.SetActive(false);
            redrawItemAnimation(conjureBases);
        }

        /// <summary>
        /// 点击英雄界面回调方法
        /// </summary>
        private void onClickOneHeroes()
        {
            // Dismisses a single-summon model and plays the other intermission clip. The stored
            // callback has normally been run and cleared by now, so the end event only shows the
            // close button and reverses playTween when isTen is false.
            isMoneyConjureFinished = true;

            goOneConjure.SetActive(false);
            goOutput.SetActive(false);
            labelChangeTips.gameObject.SetActive(false);
            childNodeSpawn.gameObject.SetActive(false);

            effectIntermission.SetActive(true);
            UIEffectDisplayer displayer = effectIntermission.GetComponent<UIEffectDisplayer>();
            displayer.PlayAnimation("Effect_UI_020_01");
        }

        #endregion

        #region 界面绘制

        /// <summary>
        /// 重绘召唤界面
        /// </summary>
        private void redraw()
        {
            // Each call reads the current character and config on its own, so the order of these
            // calls has no effect.
            redrawMoney();
            redrawGem();
            redrawCommonConjureInfo();
            redrawGemConjureInfo();
            redrawCommonConjureCost();
            redrawCommonConjureTenTimesCost();
            redrawGemConjureCost();
            redrawGemConjureTenTimesCost();
            redrawCommonOutputTime();
            redrawGemOutputTime();
        }

        /// <summary>
        /// 重绘玩家金钱信息
        /// </summary>
        private void redrawMoney()
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            // Money goes through Utils.FormatMoneyStr; gems are printed as a plain integer.
            this.labelMoney.text = "当前金钱：" + Utils.FormatMoneyStr(character.Money);
        }

        /// <summary>
        /// 重绘玩家神石信息
        /// </summary>
        private void redrawGem()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            this.labelGem.text = "当前钻石：" + character.Gem.ToString();
        }

        /// <summary>
        /// 重绘普通召唤信息
        /// </summary>
        private void redrawCommonConjureInfo()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            int freeTimes = ConjureCore.Instance.ConjureConfig.CommonConjureFreeTimesPerDay;
            // Three states, checked in order: daily free uses spent, a free use ready now, or
            // cooling down. E.g. with 5 free uses a day and 5 used, the label shows the used-up
            // text with (0/5); with 2 used and IsCommonConjureFree set, the free text with (3/5).
            if (character.CommonConjureFreeTimes >= freeTimes)
            {
                labelCommonConjureInfo.gameObject.SetActive(true);
                labelCommonConjureInfo.text = "今日免费次数已用完 " + string.Format("({0}/{1})", 0, freeTimes);
            }
            else if (character.IsCommonConjureFree)
            {
                redrawCommonConjureFreeInfo();
            }
            else
            {
                redrawCommonConjureCoolingDuration();
            }
        }

        /// <summary>
        /// 重绘普通召唤倒计时信息
        /// </summary>
        private void redrawCommonConjureCoolingDuration()
        {
            TimeSpan coolingDuration = GameWorld.Instance.CurrentCharacter.CommonConjureCoolingDuration;
            // Only minutes and seconds are printed, so the cooldown is asserted to be at most one
            // hour; e.g. 12 min 5 s prints 12:05.
            OlympusDebug.Assert(coolingDuration <= TimeSpan.FromHours(1));

            string info = string.Format("{0:00}:{1:00}", coolingDuration.Minutes,
                coolingDuration.Seconds);

            int freeTimes = ConjureCore.Instance.ConjureConfig.CommonConjureFreeTimesPerDay;
            Character character = GameWorld.Instance.CurrentCharacter;
            labelCommonConjureInfo.gameObject.SetActive(true);
            // The bracket shows the remaining free uses over the daily total.
            this.labelCommonConjureInfo.text =
                string.Format("{0} 后免费", info) + "召唤一次 " + string.Format("({0}/{1})", freeTimes - character.CommonConjureFreeTimes, freeTimes);
        }

        /// <summary>
        /// 重绘普通召唤免费信息
        /// </summary>
        private void redrawCommonConjureFreeInfo()
        {
            int freeTimes = ConjureCore.Instance.ConjureConfig.CommonConjureFreeTimesPerDay;
            Character character = GameWorld.Instance.CurrentCharacter;
            labelCommonConjureInfo.gameObject.SetActive(true);
            this.labelCommonConjureInfo.text =
                "免费 " + string.Format("({0}/{1})", freeTimes - character.CommonConjureFreeTimes, freeTimes);
        }

        /// <summary>
        /// 重绘神石召唤信息
        /// </summary>
        private void redrawGemConjureInfo()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character.IsGemConjureFree)
            {
                redrawGemConjureFreeInfo();
            }
            else
            {
                redrawGemConjureCoolingDuration();
            }
        }

        /// <summary>
        /// 重绘神石召唤倒计时信息
        /// </summary>
        private void redrawGemConjureCoolingDuration()
        {
            TimeSpan coolingDuration = GameWorld.Instance.CurrentCharacter.GemConjureCoolingDuration;

            // Days are folded into hours so that long cooldowns read correctly, e.g. 1 day 2 h 3
            // min 4 s prints 26:03:04.
            string info = string.Format("{0:00}:{1:00}:{2:00}", (coolingDuration.Days * 24 + coolingDuration.Hours),
                coolingDuration.Minutes, coolingDuration.Seconds);

            this.labelGemConjureInfo.text = string.Format("{0} 后免费", info) + "召唤一次";
        }

        /// <summary>
        /// 重绘神石召唤免费信息
        /// </summary>
        private void redrawGemConjureFreeInfo()
        {
            this.labelGemConjureInfo.text = "免费 ";
        }

        private void redrawCommonConjureCost()
        {
            Conjure conjureConfig = ConjureCore.Instance.ConjureConfig;
            Character character = GameWorld.Instance.CurrentCharacter;
            // Shows the free text instead of the price while a free single summon is available.
            if (character.IsCommonConjureFree)
            {
                spriteCostMoney.SetActive(true);
                labelCommonConjureCost.text = "免费";
            }
            else
            {
                spriteCostMoney.SetActive(true);
                labelCommonConjureCost.text = conjureConfig.CommonConjureCost.ToString();
            }
        }

        private void redrawCommonConjureTenTimesCost()
        {
            // The ten-summon price does not depend on free uses.
            labelCommonConjureTenTimesCost.text = ConjureCore.Instance.ConjureConfig.TenCommonConjureCost.ToString();
        }

        private void redrawGemConjureCost()
        {
            Conjure conjureConfig = ConjureCore.Instance.ConjureConfig;
            Character character = GameWorld.Instance.CurrentCharacter;

            if (character.IsGemConjureFree)
            {
                spriteCostGem.SetActive(true);
                labelGemConjureCost.text = "免费";
            }
            else
            {
                spriteCostGem.SetActive(true);
                labelGemConjureCost.text = conjureConfig.GemConjureCost.ToString();
            }
        }

        private void redrawGemConjureTenTimesCost()
        {
            labelGemConjureTenTimesCost.text = ConjureCore.Instance.ConjureConfig.TenGemConjureCost.ToString();
        }

        /// <summary>
        /// 重绘英雄星级
        /// </summary>
        /// <param name="starLevel"></param>
        private void redrawStarLv(int starLevel)
        {
            // Activates the star row and passes starLevel to ChildNodeSpawn as its display number.
            childNodeSpawn.gameObject.SetActive(true);
            childNodeSpawn.SetDisplayNumber(starLevel);
        }

        private void redrawCommonOutputTime()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // times counts the summon that triggers the guaranteed blue item. E.g. if
            // CalcConjureOutOfTime returns 10 and 7 common summons are done, times is 3 and the
            // label says 2 more summons; at times 1 the next summon is the guaranteed one.
            int times = Base.Formulas.CalcConjureOutOfTime() - character.CommonConjureTimes;
            if (times == 1)
            {
                labelCommonOutputTimes.text = "本次召唤必得蓝色物品";
            }
            else
            {
                labelCommonOutputTimes.text = string.Format("召唤{0}次后必得蓝色物品", times - 1);
            }

        }

        private void redrawGemOutputTime()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // Same arithmetic with GemConjureTimes, for the guaranteed 2-3 star hero.
            int times = Base.Formulas.CalcConjureOutOfTime() - character.GemConjureTimes;
            if (times == 1)
            {
                labelGemOutputTimes.text = "本次召唤必得2-3星英雄";
            }
            else
            {
                labelGemOutputTimes.text = string.Format("召唤{0}次后必得2-3星英雄", times - 1);
            }
        }

        /// <summary>
        /// 10次滚动动画
        /// </summary>
        private void redrawItemAnimation(List<ConjureOutputBase> conjures)
        {
            // One step of the ten-summon reveal, handling one result per call. At the end of the
            // list it shows the close button and reverses playTween.
            if (currentIndex >= conjures.Count)
            {
                goButtonClose.SetActive(true);
                playTween.Play(false);
                return;
            }
            // A hero result first shows its model and stops; the sequence waits for onCloseHero,
            // whose call lands in the else branch with isShow true and places that hero's tile.
            // E.g. with a hero at index 3, tiles 0-2 appear on the timer, then the hero model, and
            // after the click tiles 3-9 follow.
            if (conjures[currentIndex].Type == ConjureOutputType.Hero && isShow == false)
            {
                goTenConjure.SetActive(true);
                goOutput.SetActive(true);
                //展现神力特效
                ConjureOutputHero outputHero = conjures[currentIndex] as ConjureOutputHero;
                var starLv = MonsterCore.Instance.GetInitStarLevel(outputHero.Id);
                redrawStarLv(starLv);
                //绘制最终召唤出来的物品
                string monsterName = MonsterCore.Instance.GetMonsterNameByID(outputHero.Id);
                labelOutput.text = string.Format("{0}", monsterName);
                // A positive Amount means the hero was already owned and was converted into that
                // many soul items; the tips label explains this.
                if (outputHero.Amount > 0)
                {
                    //下面的文字显示
                    labelChangeTips.gameObject.SetActive(true);
                    string monsterfirstname = MonsterCore.Instance.GetMonsterFirstNameByID(outputHero.Id);
                    labelChangeTips.text = string.Format("已拥有此英雄啦，将转换为{0}个【星魂 · {1}】\n【星魂 · {1}】可用于英雄升星", outputHero.Amount.ToString(), monsterfirstname);
                }

                // 绘制英雄模型
                if (currentHeroIndex > 0 && tenHeroResources[currentHeroIndex - 1] != null)
                {
                    tenHeroResources[currentHeroIndex - 1].Release();
                }

                // Before this, the previous hero's model is released, and the first hero has none
                // to release. The lookup relies on tenHeroResources holding the heroes in list
                // order and on every load having completed, which the loading step waits for
                // before the reveal starts.
                currentOutputObject = tenHeroResources[currentHeroIndex].Resource;
                displayOutputModel(goTenHeros.transform);
                currentHeroIndex++;
                isShow = true;
                UIDropItem.OnReleaseItem();
            }
            else
            {
                // Non-hero results, and hero results whose model was dismissed, become a tile
                // copied from the template that tweens from the center to goPoses[currentIndex].
                isShow = false;
                GameObject itemTempleteInstance = Instantiate(goItemTemplete) as GameObject;
                itemTempleteInstance.transform.parent = goItemTemplete.transform.parent;
                itemTempleteInstance.SetActive(true);
                itemTempleteInstance.name = string.Format("Item{0}", currentIndex);
                goTenItems.Add(itemTempleteInstance);
                TweenTransform tweenTOP = itemTempleteInstance.GetComponent<TweenTransform>();
                tweenTOP.from = goPosCenter.transform;
                tweenTOP.to = goPoses[currentIndex].transform;//使用上面的界面坐标对应的tween
                GameObject template_drop = itemTempleteInstance.transform.Find("DropItem").gameObject;
                // saveItemId picks the quality frame: the soul item ID for souls and converted
                // heroes, the monster ID for new heroes, and the item ID for items.
                int saveItemId = 0;
                switch (conjures[currentIndex].Type)
                {
                    case ConjureOutputType.SoulOfHero:
                        ConjureOutputNotAttr soulofHeroOutput = conjures[currentIndex] as ConjureOutputNotAttr;
                        int soulofHeroId = soulofHeroOutput.Id;
                        int soulofHeroAmount = soulofHeroOutput.Amount;
                        UIDropItem.RedrawDropItem(template_drop, ItemCore.Instance.GetSoulOfHeroItemID(soulofHeroId), soulofHeroAmount);
                        saveItemId = ItemCore.Instance.GetSoulOfHeroItemID(soulofHeroId);
                        break;
                    case ConjureOutputType.Hero:
                        ConjureOutputHero outputHero = conjures[currentIndex] as ConjureOutputHero;
                        int monsterId = outputHero.Id;
                        if (outputHero.Amount > 0)
                        {
                            UIDropItem.RedrawDropItem(template_drop, ItemCore.Instance.GetSoulOfHeroItemID(monsterId), outputHero.Amount);
                            saveItemId = ItemCore.Instance.GetSoulOfHeroItemID(monsterId);
                        }
                        else
                        {
                            UIDropItem.RedrawMonsterItem(template_drop, monsterId);
                            saveItemId = monsterId;
                        }
                        break;
                    case ConjureOutputType.Item:
                        ConjureOutputNotAttr outputItem = conjures[currentIndex] as ConjureOutputNotAttr;
                        int itemId = outputItem.Id;
                        int itemAmount = outputItem.Amount;
                        UIDropItem.RedrawDropItem(template_drop, itemId, itemAmount);
                        saveItemId = itemId;
                        break;
                }
                showConjureQualityFrame(template_drop, saveItemId);
                tweenTOP.PlayForward();
                currentIndex++;
                // The tween duration is converted to milliseconds, so the next step starts when
                // this tile's tween ends; e.g. a 0.3 s tween schedules the next call after 300 ms.
                Base.Timer.SetTimer(tweenTOP.duration * 1000, (sender, e) =>
                {
                    redrawItemAnimation(conjures);
                }, false);
            }
        }

        #endregion

        #region 加载
        private void loadCharacterResource(Character character, Action<GameObject> todo)
        {
            int modelIndex = Character.GetModelIndexBySurface(character.Surface);

            string modelPrefabName = EquipmentCore.Instance.GetEquipmentModelByModelIndex(character.Role, Base.EquipmentType.Armour, modelIndex);
            CharacterResource heroResource = new CharacterResource(modelPrefabName);
            heroResource.AddAnimationClip("Combat_Idle", false);
            heroResources.Add(heroResource);
            heroResource.OnComplete += () =>
            {
                if (todo != null)
                {
                    todo(heroResource.Resource);
                }
            };
        }

        /// <summary>
        /// Same as loadCharacterResource, but the model is chosen by monster ID.
        /// </summary>
        private void loadHeroResource(int monsterID, Action<GameObject> todo)
        {
            string modelPrefabName = MonsterCore.Instance.GetMonsterModelByID(monsterID);
            CharacterResource heroResource = new CharacterResource(modelPrefabName);
            heroResource.AddAnimationClip("Combat_Idle", false);
            heroResources.Add(heroResource);
            heroResource.OnComplete += () =>
            {
                if (todo != null)
                {
                    todo(heroResource.Resource);
                }
            };
        }

        private void loadTenHeroResource(int count, int monsterID, Action todo)
        {
            string modelPrefabName = MonsterCore.Instance.GetMonsterModelByID(monsterID);
            CharacterResource heroResource = new CharacterResource(modelPrefabName);
            heroResource.AddAnimationClip("Combat_Idle", false);
            heroResources.Add(heroResource);
            tenHeroResources.Add(heroResource);
            heroResource.OnComplete += () =>
            {
                completeIndex++;
                if (completeIndex < count)
                {
                    return;
                }
                if (todo != null)
                {
                    todo();
                }
            };
        }

        /// <summary>
        /// Starts loading the effect template; on completion it parents the template next to
        /// goHeroes, keeps it inactive for cloning, then runs and clears every queued callback.
        /// </summary>
        private void loadEffect(string effectName)
        {
            if (string.IsNullOrEmpty(effectName))
                return;

            effectSoulOfHeroResource = new EffectResource(effectName);
            effectSoulOfHeroResource.OnComplete += () =>
            {
                effectSoulOfHero = effectSoulOfHeroResource.Resource;
                effectSoulOfHero.transform.parent = this.goHeroes.transform.parent;
                effectSoulOfHero.SetActive(false);
                foreach (Action todo in effectLoadedCallbacks)
                {
                    if (todo != null)
                    {
                        todo();
                    }
                }
                effectLoadedCallbacks.Clear();
            };
        }

        private void ensureEffect(Action todo)
        {
            if (effectSoulOfHero != null)
            {
                if (todo != null)
                {
                    todo();
                }

                return;
            }

            registerEffectLoadedCallback(todo);
            if (effectSoulOfHeroResource != null)
            {
                return;
            }

            loadEffect("Effect_UI_018_01");
        }

        private void registerEffectLoadedCallback(Action callback)
        {
            effectLoadedCallbacks.Add(callback);
        }
        #endregion

        #region 绘制角色模型

        /// <summary>
        /// 尝试绘制角色模型
        /// </summary>
        /// <param name="outputCount"></param>
        /// <param name="character"></param>
        /// <param name="todo"></param>
        private void tryDisplayCharacterModel(int outputCount, Character character, Action todo)
        {
            // The count check runs twice, before loading and again when the model arrives, so a
            // result from an older summon is dropped, and its model destroyed, if a newer summon
            // has started in the meantime.
            Action loadResourceAndExecute = () =>
            {
                if (outputCount != conjureCount)
                {
                    return;
                }

                loadCharacterResource(character, hero =>
                {
                    if (outputCount != conjureCount)
                    {
                        Destroy(hero);
                        return;
                    }

                    currentOutputObject = hero;

                    displayIntermissionEffect(() =>
                    {
                        this.goOneConjure.SetActive(true);
                        displayOutputModel(goHeroes.transform);
                        SkinnedMeshRenderer renderer = hero.GetComponentInChildren<SkinnedMeshRenderer>();
                        if (renderer != null)
                        {
                            renderer.material.shader = soulOfHeroShader;
                        }
                        displayEffect();
                        // The lock is released only after the model is on screen, inside the
                        // intermission callback.
                        conjureLocked = false;
                        if (todo != null)
                        {
                            todo();
                        }
                    });

                });
            };

            ensureEffect(loadResourceAndExecute);
        }

        /// <summary>
        /// 尝试绘制英雄模型
        /// </summary>
        /// <param name="outputCount"></param>
        /// <param name="monsterID"></param>
        /// <param name="isSoulOfHero"></param>
        /// <param name="todo"></param>
        private void tryDisplayHeroModel(int outputCount, int monsterID, bool isSoulOfHero, Action todo)
        {
            // Same two-stage count check as tryDisplayCharacterModel.
            Action loadResourceAndExecute = () =>
            {
                if (outputCount != conjureCount)
                {
                    return;
                }

                loadHeroResource(monsterID, hero =>
                {
                    if (outputCount != conjureCount)
                    {
                        Destroy(hero);
                        return;
                    }

                    currentOutputObject = hero;

                    displayIntermissionEffect(() =>
                    {
                        this.goOneConjure.SetActive(true);
                        displayOutputModel(goHeroes.transform);
                        if (isSoulOfHero)
                        {
                            SkinnedMeshRenderer renderer = hero.GetComponentInChildren<SkinnedMeshRenderer>();
                            if (renderer != null)
                            {
                                renderer.material.shader = soulOfHeroShader;
                            }
                        }
                        if (isSoulOfHero)
                        {
                            displayEffect();
                        }
                        conjureLocked = false;
                        if (todo != null)
                        {
                            todo();
                        }
                    });

                });
            };

            // The effect template is needed only for soul-of-hero display, so a plain hero loads
            // without waiting for it.
            if (isSoulOfHero)
            {
                ensureEffect(loadResourceAndExecute);
            }
            else
            {
                loadResourceAndExecute();
            }
        }

        //尝试显示10次召唤的武将模型
        private void tryDisplayHeroModel(List<ConjureOutputBase> conjures)
        {
            // Collects the hero results in list order; their models must load before the reveal so
            // that redrawItemAnimation can index tenHeroResources.
            List<ConjureOutputHero> heros = new List<ConjureOutputHero>();
            foreach (ConjureOutputBase conjure in conjures)
            {
                if (conjure.Type == ConjureOutputType.Hero)
                {
                    heros.Add(conjure as ConjureOutputHero);
                }
            }
            // With no heroes, the reveal starts right after the intermission effect.
            if (heros.Count <= 0)
            {
                displayIntermissionEffect(() =>
                {
                    redrawItemAnimation(conjures);
                    goDropItemPos.SetActive(false);
                    childNodeSpawn.gameObject.SetActive(false);
                    conjureLocked = false;
                });
            }
            else
            {
                for (int i = 0; i < heros.Count; ++i)
                {
                    loadTenHeroResource(heros.Count, heros[i].Id, () =>
                    {
                        displayIntermissionEffect(() =>
                        {
                            redrawItemAnimation(conjures);
                            goDropItemPos.SetActive(false);
                            conjureLocked = false;
                        });
                    });
                }
            }
        }


        /// <summary>
        /// Moves currentOutputObject under parent in the CustomUI layer, lowers it by the height of
        /// its Bip01 child and plays Combat_Idle if the clip exists. E.g. Bip01 at local y 1.2 with
        /// the model at y 0 gives a local position of (0, -1.2, 0). A model without a Bip01 child
        /// throws here.
        /// </summary>
        private void displayOutputModel(Transform parent)
        {
            CommonUtils.SetParent(currentOutputObject, parent);
            CommonUtils.SetLayer(currentOutputObject, "CustomUI");
            currentOutputObject.SetActive(true);

            float deltaHeight = currentOutputObject.transform.Find("Bip01").localPosition.y -
                                    currentOutputObject.transform.localPosition.y;

            currentOutputObject.transform.localPosition = new Vector3(0f, -deltaHeight, 0f);

            Animation animation = currentOutputObject.animation;
            OlympusDebug.Assert(animation != null);

            string clipName = "Combat_Idle";
            if (animation[clipName] != null && !animation.IsPlaying(clipName))
            {
                animation.Play(clipName);
            }

            // Reuses a TweenScale already on the model or adds one, then copies the goHeroes
            // template so every model scales in the same way.
            TweenScale tweenScale = currentOutputObject.GetComponent<TweenScale>();
            if (tweenScale == null)
            {
                tweenScale = currentOutputObject.AddComponent<TweenScale>();
            }

            tweenScale.from = this.tweenScale.from;
            tweenScale.to = this.tweenScale.to;
            tweenScale.animationCurve = this.tweenScale.animationCurve;
            tweenScale.style = this.tweenScale.style;
            tweenScale.duration = this.tweenScale.duration;
            tweenScale.PlayForward();
        }

        /// <summary>
        /// Clones the inactive template so it stays available for later results, attaches the clone
        /// 0.5 units above the current model's origin with identity rotation and unit scale, and
        /// plays its animation; currentOutputObject must already be set.
        /// </summary>
        private void displayEffect()
        {
            OlympusDebug.Assert(effectSoulOfHero != null);
            GameObject effectInstance = Instantiate(effectSoulOfHero) as GameObject;
            effectInstance.SetActive(true);
            CommonUtils.SetLayer(effectInstance, "CustomUI");
            effectInstance.transform.parent = currentOutputObject.transform;
            effectInstance.transform.localPosition = new Vector3(0, 0.5f, 0);
            effectInstance.transform.localRotation = Quaternion.identity;
            effectInstance.transform.localScale = Vector3.one;
            OlympusDebug.Assert(effectInstance.animation != null);
            effectInstance.animation.Play();
        }

        /// <summary>
        /// Stopping before Play makes a reopened panel start the open clip from its beginning.
        /// </summary>
        private void playPanelOpenAnim()
        {
            string clipName = "Conjure_Open";

            OlympusDebug.Assert(goAnim.animation != null && goAnim.animation[clipName] != null);
            goAnim.animation.Stop();
            goAnim.animation.Play(clipName);
        }
        #endregion

        #region 事件响应

        private void handleOnMoneyChanged()
        {
            redrawMoney();
        }

        private void handleOnGemChanged()
        {
            redrawGem();
        }

        private void handleOnCommonConjureCoolingDurationSet()
        {
            redrawCommonConjureInfo();
        }

        private void handleOnIsInCommonConjureCoolingChanged()
        {
            redrawCommonConjureInfo();
        }

        private void handleOnGemConjureCoolingDurationSet()
        {
            redrawGemConjureInfo();
        }

        private void handleOnIsInGemConjureCoolingChanged()
        {
            redrawGemConjureInfo();
        }

        /// <summary>
        /// 响应普通召唤是否免费的变化
        /// </summary>
        private void handleOnIsCommonConjureFreeSet(bool old)
        {
            // old is the previous free flag; the cost label is redrawn only when the flag actually
            // changed.
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character.IsCommonConjureFree != old)
            {
                redrawCommonConjureCost();
            }
        }

        /// <summary>
        /// 响应神石召唤是否免费的变化
        /// </summary>
        private void handleOnIsGemConjureFreeSet(bool old)
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character.IsGemConjureFree != old)
            {
                redrawGemConjureCost();
            }
        }
        #region 响应召唤输出
        /// <summary>
        /// Soul results are shown as their item through the item path, so they count as one output.
        /// </summary>
        private void handleOnConjureOutputSoulOfHero(int monsterID, int amount)
        {
            int soulOfHeroItemID = ItemCore.Instance.GetSoulOfHeroItemID(monsterID);

            handleOnConjureOutputItem(soulOfHeroItemID, amount);
        }

        /// <summary>
        /// Completes the pending Conjure operation and shows the hero model; the captured
        /// conjureOutputCount lets tryDisplayHeroModel drop the result if another summon has
        /// started first.
        /// </summary>
        private void handleOnConjureOutputHero(int monsterID, int convertedAmount)
        {
            conjureOutputCount++;
            OperationCore.Instance.CompleteOnlineOperation(OperationType.Conjure);

            tryDisplayHeroModel(conjureOutputCount, monsterID, false, () =>
            {
                string monsterName = MonsterCore.Instance.GetMonsterNameByID(monsterID);
                labelOutput.text = string.Format("{0}", monsterName);
                goOutput.SetActive(true);
                if (convertedAmount > 0)
                {
                    //显示文字
                    labelChangeTips.gameObject.SetActive(true);
                    string monsterfirstname = MonsterCore.Instance.GetMonsterFirstNameByID(monsterID);
                    labelChangeTips.text = string.Format("已拥有此英雄啦，将转换为{0}个【星魂 · {1}】\n【星魂 · {1}】可用于英雄升星", convertedAmount.ToString(), monsterfirstname);
                }
                int starLv = MonsterCore.Instance.GetInitStarLevel(monsterID);
                redrawStarLv(starLv);
            });
        }

        /// <summary>
        /// Clears the previous ten-summon state (tiles, indices, load counter, hero models) before
        /// loading the new heroes; the list is kept in conjureBases for onCloseHero.
        /// </summary>
        private void handleOnTenConjureFinished(List<ConjureOutputBase> conjures)
        {
            OperationCore.Instance.CompleteOnlineOperation(OperationType.TenConjure);
            conjureBases = conjures;
            conjureOutputCount++;
            goTen.SetActive(true);
            foreach (GameObject item in goTenItems)
            {
                Destroy(item);
            }
            goTenItems.Clear();
            currentIndex = 0;
            currentHeroIndex = 0;
            completeIndex = 0;
            foreach (CharacterResource tenHeroResource in tenHeroResources)
            {
                if (tenHeroResource == null || tenHeroResource.Resource == null)
                    continue;

                tenHeroResource.Release();
            }
            tenHeroResources.Clear();
            tryDisplayHeroModel(conjures);
        }

        private void handleOnConjureOutputFaith(int amount)
        {
            outputResource(string.Format("星石", amount));
        }

        private void handleOnConjureOutputItem(int itemID, int amount)
        {
            // Fills both the text output and the DropItem under goDropItemPos, including its
            // quality frame.
            string itemName = ItemCore.Instance.GetItemName(itemID);

            outputResource(string.Format("【{0}】", itemName, amount));
            goDropItemPos.SetActive(true);
            GameObject dropItem = goDropItemPos.transform.Find("DropItem").gameObject;
            showConjureQualityFrame(dropItem, itemID);
            UIDropItem.RedrawDropItem(dropItem, itemID, amount);
        }

        private void handleOnConjureOutputMoney(int amount)
        {
            outputResource(string.Format("金钱", amount));
            // Money results also refresh the money label.
            redrawMoney();
        }

        private void outputResource(string outputInfo)
        {
            // Shared ending of the non-hero single results: it completes the operation, then shows
            // the text only if this output matches the latest start; e.g. conjureCount 2 with
            // conjureOutputCount now 2 shows it, while a mismatch shows nothing.
            conjureOutputCount++;
            OperationCore.Instance.CompleteOnlineOperation(OperationType.Conjure);

            if (conjureOutputCount != conjureCount)
            {
                return;
            }

            displayIntermissionEffect(() =>
            {
                labelOutput.text = outputInfo;
                goOutput.SetActive(true);
                conjureLocked = false;
            });
        }
        #endregion
        private void displayIntermissionEffect(Action todo)
        {
            effectIntermission.SetActive(true);
            UIEffectDisplayer displayer = effectIntermission.GetComponent<UIEffectDisplayer>();
            displayer.PlayAnimation("Effect_UI_020_03");
            callback = todo;
        }

        private void handleIntermissionAnimEventTriggered(AnimationEventBase e)
        {
            // At the intermission end event, the stored callback runs once and is cleared. Single
            // summons then show the close button and reverse playTween, while ten-summons leave
            // that to the end of redrawItemAnimation. The last-frame event hides the effect
            // object.
            if (AnimationEventHelper.TriggerIntermissionEndEvent(e))
            {
                if (callback != null)
                {
                    callback();
                    callback = null;
                }

                if (isTen)
                {
                    return;
                }

                goButtonClose.SetActive(true);
                playTween.Play(false);
            }
            else if (AnimationEventHelper.TriggerLastFrameEvent(e))
            {
                effectIntermission.SetActive(false);
            }
        }

        private void handleOnCommonConjureTimesChanged()
        {
            redrawCommonOutputTime();
        }

        private void handleOnGemConjureTimesChanged()
        {
            redrawGemOutputTime();
        }

        private void showConjureQualityFrame(GameObject item, int itemId)
        {
            // Qualities of 2 and up get a tinted frame and lower ones hide it; the frame is found
            // by the child name Frame_Quality.
            int itemQuality = ItemCore.Instance.GetItemQuality(itemId);
            Transform frame = item.transform.Find("Frame_Quality");

            bool showFrame = itemQuality >= 2;
            if (showFrame && frame != null)
            {
                this.setItemQualityFrame(frame.gameObject, itemQuality);
            }

            frame.gameObject.SetActive(showFrame);
        }

        private void setItemQualityFrame(GameObject item, int quality)
        {
            // Maps the quality to a color index, then to a color, and tints every UITexture under
            // the frame, inactive ones included.
            int colorIndex = ItemCore.Instance.GetQualityColor(quality);
            Color color = GlobalColorInfo.Instance.GetColorByIndex(colorIndex);
            if (item != null)
            {
                UITexture[] textures = item.GetComponentsInChildren<UITexture>(true);
                if (textures.Length > 0)
                {
                    for (int i = 0; i < textures.Length; i++)
                        textures[i].color = color;
                }
            }
        }
        #endregion

        #region 技能显示
        /// <summary>
        /// Shows toolTipDescribe while pressed; releasing clears it with an empty string.
        /// </summary>
        private void onPressToolTip(GameObject sender)
        {
            UITooltipEx.ShowText(toolTipDescribe, null, null);
        }
        private void onReleaseToolTip(GameObject sender)
        {
            UITooltipEx.ShowText(string.Empty, null, null);
        }
        #endregion
    }
}
