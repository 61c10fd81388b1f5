/*
 * Settings dialog with a music on/off switch and a redeem-code box. Init subscribes to the
 * redeem-result command, and Dispose unsubscribes, clears the input and saves the global settings,
 * so a change made here is saved on close. A redeem request goes out as an online operation; the
 * result handler completes that operation, then shows the reward panel or an error notice.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Client.Command;
using SolriVio.Client.Olympus;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class SettingPanelGUIBehaviour : ModalGUIBehaviour
    {
        // Use this for initialization
        void Awake()
        {
            GameObjectRef reference = gameObject.GetComponent<GameObjectRef>();
            goSwitchButton = reference[ "SwitchButton" ];
            inputRedeemCode = reference[ "InputRedeemCode" ].GetComponent<UIInput>();

            // Sets the switch's starting look from the stored volume once, when the object wakes.
            initSettingView();
        }

        public override void Init()
        {
            base.Init();
            SolriVio.Client.Command.RedeemCodeUseResult.OnExecute += handleOnRedeemCodeUseResult;
        }

        public override void Dispose()
        {
            base.Dispose();
            SolriVio.Client.Command.RedeemCodeUseResult.OnExecute -= handleOnRedeemCodeUseResult;
            inputRedeemCode.value = string.Empty;
            GlobalSettingManager.Instance.SaveSettings();
        }

        #region private method
        /// <summary>
        /// 关闭按钮
        /// </summary>
        void onClickCloseButton() {
            GUIManager.Instance.CloseGUI( GUIPanel.Setting );
        }

        /// <summary>
        /// 音乐开关
        /// </summary>
        void onClickMusicChanged() {
            float volume = GlobalSettingManager.Instance.GetVolumeSetting();
            // Flips between full and silent: 1 becomes 0 and 0 becomes 1. Any other value is
            // mirrored, so 0.3 would become 0.7.
            volume = 1 - volume;
            GlobalSettingManager.Instance.SetVolumeSetting( volume );
        }

        /// <summary>
        /// 兑换
        /// </summary>
        void onClickRedeemButton() {
            // Surrounding whitespace is dropped, so a code made only of spaces counts as empty and
            // is not sent.
            string redeemCode = inputRedeemCode.value.Trim();
            if( redeemCode.Length == 0 ) {
                NotifyCore.DisplayTextNotify( "■ 没有兑换码是不能领取奖励滴 ■" );
                return;
            }

            // 请求兑换
            OperationCore.Instance.DoOnlineOperation( OperationType.UseRedeemCode, UseRedeemCode.Build( redeemCode ) );
        }
        #endregion
        
        #region signIn and redeem code
        /// <summary>
        /// 初始化界面
        /// </summary>
        void initSettingView() {
            float volume = GlobalSettingManager.Instance.GetVolumeSetting();
            // Any volume not approximately 1 counts as off, and the switch tween is played
            // backward to show the off position.
            if( !Mathf.Approximately( 1, volume ) ) {
                UIPlayTween playTween = goSwitchButton.GetComponent<UIPlayTween>();
                playTween.Play( false );
            }
        }

        /// <summary>
        /// 处理兑换结果
        /// </summary>
        void handleOnRedeemCodeUseResult( RedeemErrorCode result, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards ) {
            // The pending UseRedeemCode operation is completed first, whatever the result.
            OperationCore.Instance.CompleteOnlineOperation( OperationType.UseRedeemCode );

            if( result == RedeemErrorCode.Success ) {
                // 领取成功
                CommonRewardPanelGUIBehaviour commonRewardPanel = GUIResource.GetGUIBehaviour( GUIPanel.CommonReward ) as CommonRewardPanelGUIBehaviour;
                commonRewardPanel.SetRewardInfo( "■ 获得兑换奖励 ■", propRewards, itemRewards );
            } else {
                // 领取失败
                string prompt;
                // AlreadyUsed and NotExist get their own prompts; every other failure code gets
                // the generic one.
                switch( result ) {
                case RedeemErrorCode.AlreadyUsed:
                    prompt = "■ 此兑换码已经被使用过了 ■"; break;
                case RedeemErrorCode.NotExist:
                    prompt = "■ 这个是兑换码么？表示识别不能啊 ■"; break;
                default:
                    prompt = "■ 兑换失败 ■"; break;
                }
                NotifyCore.DisplayTextNotify( prompt );
            }
        }
        #endregion

        #region data members
        GameObject goSwitchButton;
        UIInput inputRedeemCode;
        #endregion
    }
}
