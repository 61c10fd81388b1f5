/*
 * Daily sign-in lottery panel with seven reward slots. Awake puts a drop-item widget in each
 * slot's Normal child and routes its press and release here for tooltips. Init reads the
 * character's sign-in outputs and received indexes and subscribes to its events. When a sign-in
 * index is reported, the panel locks, runs the highlight animation to that slot, waits, plays an
 * effect, then opens the common reward panel and marks the slot as taken. Closing the reward panel
 * unlocks this panel; once the remaining count reaches zero, the counts are reread and everything
 * is redrawn.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Vector3 = UnityEngine.Vector3;

using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Client.Olympus;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class SignInPanelGUIBehaviour : ModalGUIBehaviour
    {
        // Use this for initialization
        void Awake()
        {
            GameObjectRef reference = gameObject.GetComponent<GameObjectRef>();
            labelRemainTime = reference[ "Info_Num" ].GetComponent<UILabel>();
            lotteryAnim = reference[ "Hilight_Anim" ].GetComponent<LotteryAnim>();
            buttonSignIn = reference[ "Button_Upgrade" ];
            buttonSignInGrey = reference[ "Button_Upgrade_Grey" ];
            effectAnim = reference[ "EffectTemplet" ];
            GameObject goAnchor_1 = reference[ "Anchor_1" ];
            GameObject goAnchor_2 = reference[ "Anchor_2" ];
            GameObject goAnchor_3 = reference[ "Anchor_3" ];
            GameObject goAnchor_4 = reference[ "Anchor_4" ];
            GameObject goAnchor_5 = reference[ "Anchor_5" ];
            GameObject goAnchor_6 = reference[ "Anchor_6" ];
            GameObject goAnchor_7 = reference[ "Anchor_7" ];

            // List order is the reward index: slot i shows SignInOutputs[i] and shows as taken
            // when RecievedSignInIndexes contains i.
            goSignInRewards = new List<GameObject>() {
                goAnchor_1,goAnchor_2,goAnchor_3,goAnchor_4,goAnchor_5,goAnchor_6,goAnchor_7
            };

            foreach( var go in goSignInRewards ) {
                Transform parent = go.transform.Find( "Normal" );
                // The instance is named DropItem so that redrawReward can find it again under
                // Normal.
                GameObject goItem = MainGameGUIBehaviour.Instance.InstantiateGUIElement( "DropItem" );
                goItem.name = string.Format( "DropItem" );
                goItem.transform.parent = parent;
                goItem.transform.localPosition = Vector3.zero;
                goItem.transform.localScale = Vector3.one;
                // One item gets two message components: one calls onPressItem on press, the other
                // calls onReleaseItem on release, both on this panel.
                UIButtonMessage buttonMessage = goItem.AddComponent<UIButtonMessage>();
                buttonMessage.functionName = "onPressItem";
                buttonMessage.target = gameObject;
                buttonMessage.trigger = UIButtonMessage.Trigger.OnPress;
                UIButtonMessage buttonMessage1 = goItem.AddComponent<UIButtonMessage>();
                buttonMessage1.functionName = "onReleaseItem";
                buttonMessage1.target = gameObject;
                buttonMessage1.trigger = UIButtonMessage.Trigger.OnRelease;
                goItem.SetActive( true );
            }

            // When the highlight animation stops, handleOnLotteryFinished starts the delayed
            // effect.
            lotteryAnim.onFinish = handleOnLotteryFinished;
        }

        private void LateUpdate() {
            // Runs once after each Init, since Init clears the flag; seven slots give six
            // connecting lines.
            if( isLineRedraw ) {
                return;
            }
            for( int i = 0; i < goSignInRewards.Count - 1; i++ ) {
                redrawLine( goSignInRewards[ i ], goSignInRewards[ i + 1 ] );
            }
            isLineRedraw = true;
        }

        public override void Init() {
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;

            effectAnim.SetActive( false );
            lotteryIndex = -1;
            isLock = false;
            isLineRedraw = false;
            // Sign-ins still to come: with 7 outputs and 2 received this is 5.
            // handleOnSignInFinished counts it down, and handleOnRewardClosed reloads it at zero.
            signInCount = currentCharacter.SignInOutputs.Count - currentCharacter.RecievedSignInIndexes.Count;
            redraw();

            // Each handler added here is removed in Dispose, so Init and Dispose have to come in
            // pairs.
            currentCharacter.OnSignInSuccessed += handleOnSignInFinished;
            currentCharacter.OnRecieveSignInChanged += handleOnHasSignInChanged;

            CommonRewardPanelGUIBehaviour commonRewardPanel = GUIResource.GetGUIBehaviour( GUIPanel.CommonReward ) as CommonRewardPanelGUIBehaviour;
            commonRewardPanel.OnClosed += handleOnRewardClosed;
        }

        public override void Dispose() {
            base.Dispose();
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;

            currentCharacter.OnSignInSuccessed -= handleOnSignInFinished;
            currentCharacter.OnRecieveSignInChanged -= handleOnHasSignInChanged;

            CommonRewardPanelGUIBehaviour commonRewardPanel = GUIResource.GetGUIBehaviour( GUIPanel.CommonReward ) as CommonRewardPanelGUIBehaviour;
            commonRewardPanel.OnClosed -= handleOnRewardClosed;
        }

        /// <summary>
        /// 刷新界面
        /// </summary>
        void redraw() {
            redrawButton();
            redrawPrompt();
            redrawReward();
            lotteryAnim.Refresh();
        }

        /// <summary>
        /// 签到
        /// </summary>
        void onClickSignIn() {
            // Ignored while a lottery is running, so no new request is sent over the animation.
            if( isLock ) {
                return;
            }

            Character currentCharacter = GameWorld.Instance.CurrentCharacter;
            if( currentCharacter.HasRecieveTodaySignInReward ) {
                NotifyCore.DisplayTextNotify( "■ 今日签到奖励已经领走啦 ■" );
            }

            NetworkCore.Instance.Send( TakeSignInReward.Build() );
        }

        /// <summary>
        /// 关闭
        /// </summary>
        void onClickCloseButton() {
            if( !isLock ) {
                GUIManager.Instance.CloseGUI( GUIPanel.SignIn );
            }
        }

        //hover物品显示
        void onPressItem( GameObject button ) {
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;
            SignInOutput outPut = null;
            // During a lottery, every slot shows the tooltip of the won reward. Otherwise the slot
            // is found from the item's grandparent, the anchor above Normal, and it must have an
            // output.
            if( lotteryIndex != -1 ) {
                outPut = this.output;
            } else {
                int index = goSignInRewards.IndexOf( (button.transform.parent.parent).gameObject );
                if( (index == -1) || (index >= currentCharacter.SignInOutputs.Count) ) {
                    return;
                }
                outPut = currentCharacter.SignInOutputs[ index ];
            }

            string textHint = string.Empty;
            // Money and gem get a fixed text tooltip; any other type goes to the drop item's own
            // press handling.
            switch( outPut.Type ) {
            case SignInRewardType.Money: {
                textHint = "[6699FF]※金钱※\n变成白富美包养高富帅的必备物品[-]";
                UITooltipEx.ShowText( textHint, null, null );
                break;
            }
            case SignInRewardType.Gem: {
                textHint = "[6699FF]※钻石※\n变成高富帅赢取白富美的必备物品[-]";
                UITooltipEx.ShowText( textHint, null, null );
                break;
            }
            default: {
                UIDropItem dropItem = button.GetComponent<UIDropItem>();
                dropItem.OnPressbutton( button );
                break;
            }
            }
        }

        //释放时无物品显示
        void onReleaseItem( GameObject sender ) {
            // An empty text clears the tooltip.
            UITooltipEx.ShowText( string.Empty, null, null );
        }

        #region GUI redraw method
        void redrawPrompt() {
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;

            // At most one sign-in a day: 0 once today's reward is taken, otherwise 1.
            int leftCount = currentCharacter.HasRecieveTodaySignInReward ? 0 : 1;
            labelRemainTime.text = string.Format( "■ 今日可占星{0}次 ■", leftCount );
        }
        void redrawButton() {
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;
            // Exactly one of the two buttons is visible, the grey one after today's sign-in.
            buttonSignIn.SetActive( !currentCharacter.HasRecieveTodaySignInReward );
            buttonSignInGrey.SetActive( currentCharacter.HasRecieveTodaySignInReward );
        }
        void redrawReward() {
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;

            for( int i = 0; i < goSignInRewards.Count; i++ ) {
                // Taken slots show Got. Other slots show Normal and are filled only when an output
                // exists for that index.
                if( currentCharacter.RecievedSignInIndexes.Contains( i ) ) {
                    setRewardActive( goSignInRewards[ i ], false );
                    continue;
                }

                setRewardActive( goSignInRewards[ i ], true );
                if( currentCharacter.SignInOutputs.Count > i ) {
                    SignInOutput output = currentCharacter.SignInOutputs[ i ];
                    GameObject goNormal = goSignInRewards[ i ].transform.Find( "Normal" ).gameObject;
                    GameObject itemReward = goNormal.transform.Find( "DropItem" ).gameObject;
                    setReward( itemReward, output );
                }
            }
        }

        //刷新整个panel时，刷新连接物品之间线的长度与角度
        void redrawLine( GameObject startGo, GameObject endGo ) {
            // Moves the slot's line effect to the start slot, turns it toward the end slot, then
            // turns it a further 90 degrees about its own Y axis. Its X scale is distance × 0.37 ×
            // 320, so a distance of 1 gives 118.4; Y and Z stay at 100.
            Transform line = startGo.transform.Find( "Effect_UI_003_03" );
            line.transform.position = startGo.transform.position;
            Vector3 lookAt = endGo.transform.position - startGo.transform.position;
            line.rotation = Quaternion.LookRotation( lookAt, Vector3.up );
            line.Rotate( new Vector3( 0, 90, 0 ), Space.Self );
            float dis = Vector3.Distance( startGo.transform.position, endGo.transform.position );
            float scaleY = 320;
            float multi = scaleY;
            float disMulti = 0.37f;
            line.localScale = new Vector3( dis * disMulti * multi, 100, 100 );
        }
        void setRewardActive( GameObject go, bool isActive ) {
            // Active shows the Normal child and hides Got; inactive does the opposite.
            go.transform.Find( "Got" ).gameObject.SetActive( !isActive );
            go.transform.Find( "Normal" ).gameObject.SetActive( isActive );
        }
        #endregion
        #region callback method
        /// <summary>
        /// Refreshes only the button and prompt; the slots keep their current state.
        /// </summary>
        void handleOnHasSignInChanged() {
            redrawButton();
            redrawPrompt();
        }

        void handleOnSignInFinished( int index ) {
            // Indexes outside the seven slots are ignored. A valid index locks the panel and keeps
            // the output for the tooltip and reward handlers. It also aims the animation at that
            // slot and counts one sign-in off.
            if( (index >= 0) && (index < goSignInRewards.Count) ) {
                isLock = true;

                Character currentCharacter = GameWorld.Instance.CurrentCharacter;
                output = currentCharacter.SignInOutputs[ index ];
                redrawButton();
                redrawPrompt();

                lotteryAnim.StopGo = goSignInRewards[ index ];
                lotteryIndex = index;
                lotteryAnim.OnPlay();
                signInCount--;
            }
        }
        void handleOnEffectFinished( AnimationEventBase e ) {
            Dictionary<RewardType, int> propRewards = new Dictionary<RewardType, int>();
            Dictionary<int, int> itemRewards = new Dictionary<int, int>();
            // Gem and money become property rewards; anything else becomes an item reward keyed by
            // ItemId.
            if( output.Type == SignInRewardType.Gem ) {
                propRewards.Add( RewardType.Gem, output.Amount );
            } else if( output.Type == SignInRewardType.Money ) {
                propRewards.Add( RewardType.Money, output.Amount );
            } else {
                itemRewards.Add( output.ItemId, output.Amount );
            }

            CommonRewardPanelGUIBehaviour commonRewardPanel = GUIResource.GetGUIBehaviour( GUIPanel.CommonReward ) as CommonRewardPanelGUIBehaviour;
            commonRewardPanel.SetRewardInfo( "■ 获得奖励 ■", propRewards, itemRewards );

            lotteryAnim.Refresh();
            effectAnim.SetActive( false );
            // lotteryIndex still holds the won slot here; it is cleared only when the reward panel
            // closes.
            GameObject target = goSignInRewards[ lotteryIndex ];
            setRewardActive( target, false );
        }
        void handleOnLotteryFinished() {
            // Waits MinSpeed × 2000 (100 for a MinSpeed of 0.05). It then places the effect over
            // the won slot, registers handleOnEffectFinished as its trigger and shows it.
            Timer.SetTimer( lotteryAnim.MinSpeed * 2000, ( sender, e ) => {
                GameObject target = goSignInRewards[ lotteryIndex ];
                effectAnim.transform.localPosition = target.transform.localPosition;
                var temporaryRef = effectAnim.GetComponent<GameObjectRef>();
                UIEffectDisplayer effect = temporaryRef[ "EffectAni" ].GetComponent<UIEffectDisplayer>();
                effect.RegisterAnimationTriggerDelegate( handleOnEffectFinished );
                effectAnim.SetActive( true );

            }, false );
        }
        void handleOnRewardClosed() {
            // Unlocks the panel. Only after the last counted sign-in are the counts reread and the
            // whole panel redrawn; with one sign-in left, that sign-in drops the count to 0 and
            // triggers the reload.
            lotteryIndex = -1;
            isLock = false;

            if( signInCount <= 0 ) {
                Character currentCharacter = GameWorld.Instance.CurrentCharacter;
                signInCount = currentCharacter.SignInOutputs.Count - currentCharacter.RecievedSignInIndexes.Count;
                redraw();
            }
        }
        #endregion

        #region help method
        void setReward( GameObject dropItem, SignInOutput output ) {
            if( output.Type == SignInRewardType.Money ) {
                GameObjectRef reference = dropItem.GetComponent<GameObjectRef>();
                UILabel labelAmount = reference[ "Label_Num" ].GetComponent<UILabel>();
                UISprite icon = reference[ "Sprite_Item" ].GetComponent<UISprite>();
                GameObject goBorderNormal = reference[ "Frame_Normal" ];
                GameObject goBorderHP = reference[ "Frame_HallowPower" ];
                GameObject goBorderSoul = reference[ "Frame_Soul" ];
                GameObject goBorderEM = reference[ "Frame_EquipMat" ];

                labelAmount.text = output.Amount.ToString();
                icon.spriteName = "Reward_Money";
                goBorderNormal.SetActive( true );
                goBorderHP.SetActive( false );
                goBorderSoul.SetActive( false );
                goBorderEM.SetActive( false );

                // Any HallowPower child under the icon is hidden and detached from it.
                Transform tsfHP = icon.transform.Find( "HallowPower" );
                if( tsfHP != null ) {
                    tsfHP.gameObject.SetActive( false );
                    tsfHP.parent = null;
                }

            } else if( output.Type == SignInRewardType.Gem ) {
                GameObjectRef reference = dropItem.GetComponent<GameObjectRef>();
                UILabel labelAmount = reference[ "Label_Num" ].GetComponent<UILabel>();
                UISprite icon = reference[ "Sprite_Item" ].GetComponent<UISprite>();
                GameObject goBorderNormal = reference[ "Frame_Normal" ];
                GameObject goBorderHP = reference[ "Frame_HallowPower" ];
                GameObject goBorderSoul = reference[ "Frame_Soul" ];
                GameObject goBorderEM = reference[ "Frame_EquipMat" ];

                labelAmount.text = output.Amount.ToString();
                icon.spriteName = "Reward_Gem";
                goBorderNormal.SetActive( true );
                goBorderHP.SetActive( false );
                goBorderSoul.SetActive( false );
                goBorderEM.SetActive( false );

                Transform tsfHP = icon.transform.Find( "HallowPower" );
                if( tsfHP != null ) {
                    tsfHP.gameObject.SetActive( false );
                    tsfHP.parent = null;
                }
            } else {
                // Every other type is drawn by the shared drop-item code from its item id and
                // amount.
                UIDropItem.RedrawDropItem( dropItem, output.ItemId, output.Amount );
            }
        }
        #endregion

        #region gui object members
        UILabel labelRemainTime;
        List<GameObject> goSignInRewards;
        GameObject lastSelect;
        GameObject buttonSignIn;
        GameObject buttonSignInGrey;
        LotteryAnim lotteryAnim;
        /// <summary>
        /// -1 when no lottery is running, otherwise the index of the won slot.
        /// </summary>
        int lotteryIndex;
        GameObject effectAnim;
        #endregion

        #region
        SignInOutput output; //从服务器返回的本次奖励数值
        int signInCount; //签到次数
        /// <summary>
        /// True from a reported sign-in until the reward panel closes; while true, it blocks both
        /// signing in and closing.
        /// </summary>
        bool isLock;
        bool isLineRedraw;
        #endregion
    }
}
