/*
 * Drives a single modal prompt that shows either an OK/Cancel pair or a lone Sure button, each
 * with its own callback. The Show overloads fill in the message and button labels, store the
 * callbacks, and switch on both the object and the tooltip UI camera. The click handlers hide the
 * box again, then run the button's callback followed by the optional shared one. Instance stays
 * null until this object's Awake has run.
 */
using System;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class MessageBox : MonoBehaviour
	{
        private bool isAnywhereQuit = false;		// 该提示框能否点击任意位置关掉

		private GameObject goOK;
		private GameObject goCancel;
		private GameObject goSure;

		private UILabel labelMessage;
		private UILabel labelOK;
		private UILabel labelCancel;
		private UILabel labelSure;

		/// <summary>
		/// Paired with the OK and Cancel buttons and overwritten by each two-button Show.
		/// </summary>
		private Action firstCallback;
		private Action secondCallback;
		private Action thirdCallback;       // 需要和点击透明遮罩底版的callback不一样
        private Action callback;            // 任何情况下点任意按钮都触发该回调

		#region singleton
        private static MessageBox instance = null;
        public static MessageBox Instance { get { return instance; } }
		#endregion

        void Awake()
        {
            // Only one message box may exist; a second one trips the assert.
            OlympusDebug.Assert(instance == null);
            instance = this;

            // Child objects are looked up by key through GameObjectRef, so the prefab has to
            // provide every key used below.
            GameObjectRef objRef = GetComponent<GameObjectRef>();

            goOK = objRef["OK"];
            goCancel = objRef["Cancel"];
            goSure = objRef["Sure"];

            goOK.SetActive(false);
            goCancel.SetActive(false);
            goSure.SetActive(false);

            labelMessage = objRef["Label_Message"].GetComponent<UILabel>();
            labelOK = objRef["Label_OK"].GetComponent<UILabel>();
            labelCancel = objRef["Label_Cancel"].GetComponent<UILabel>();
            labelSure = objRef["Label_Sure"].GetComponent<UILabel>();
        }

        void OnDisable()
        {
            isAnywhereQuit = false;
        }

		public void Show(string message, MessageBoxButtons firstButton, Action firstCallback, MessageBoxButtons secondButton, Action secondCallback, Action callback, bool isAnywhereQuit = false)
		{
            Show(message, firstButton, firstCallback, secondButton, secondCallback, isAnywhereQuit);
			// Set after the inner Show returns, so it fires after whichever of OK or Cancel is
			// clicked, following that button's own callback.
			this.callback = callback;
		}

		public void Show(string message, MessageBoxButtons firstButton, Action firstCallback, MessageBoxButtons secondButton, Action secondCallback, bool isAnywhereQuit = false)
        {
            showMessageBox(true);

            labelMessage.text = message;
            showButtonLabelText(labelOK, firstButton);
            showButtonLabelText(labelCancel, secondButton);

            this.firstCallback = firstCallback;
            this.secondCallback = secondCallback;

            this.isAnywhereQuit = isAnywhereQuit;

            goOK.SetActive(true);
            goCancel.SetActive(true);
            goSure.SetActive(false);
		}

        public void Show(string message, MessageBoxButtons firstButton, Action firstCallback, MessageBoxButtons secondButton)
        {
            // Resolves to the two-button overload with no Cancel callback and no tap-anywhere
            // dismissal.
            Show(message, firstButton, firstCallback, secondButton, null);
        }

        public void Show(string message)
        {
            // Resolves to the single-button overload: one Sure button labelled OK, with no
            // callback.
            Show(message, MessageBoxButtons.OK, null);
        }

        public void Show(string message, MessageBoxButtons button, Action callback, bool isAnywhereQuit = false)
		{
            showMessageBox(true);

            labelMessage.text = message;
            showButtonLabelText(labelSure, button);

            // The single button uses its own slot, so callbacks from an earlier two-button Show
            // are left untouched.
            thirdCallback = callback;

            this.isAnywhereQuit = isAnywhereQuit;

            goOK.SetActive(false);
            goCancel.SetActive(false);
            goSure.SetActive(true);
		}

        public void ShowMessageBox(bool isActive)
        {
            showMessageBox(isActive);
        }

        private void showMessageBox(bool isActive)
        {
            this.gameObject.SetActive(isActive);
            GUIResource.ToggleTooltipUICamera(isActive);
        }

        private void showButtonLabelText(UILabel label, MessageBoxButtons button)
        {
            // A value outside these cases leaves the label's previous text in place.
            switch (button)
            {
                case MessageBoxButtons.OK:
                    label.text = "◀ 确定 ▶";
                    break;
                case MessageBoxButtons.Enter:
                    label.text = "◀ 进入 ▶";
                    break;
                case MessageBoxButtons.Cancel:
                    label.text = "◀ 取消 ▶";
                    break;
                case MessageBoxButtons.Yes:
                    label.text = "◀ 是 ▶";
                    break;
                case MessageBoxButtons.No:
                    label.text = "◀ 否 ▶";
                    break;
                case MessageBoxButtons.Combat:
                    label.text = "◀ 直接战斗 ▶";
                    break;
                case MessageBoxButtons.Formation:
                    label.text = "◀ 重新布阵 ▶";
                    break;
                default:
                    break;
            }
        }

		private void onClickOKButton()
		{
            showMessageBox(false);

			// The shared callback is taken and cleared before anything runs, so a callback that
			// opens a new box keeps that box's shared callback. Example: OK's callback calls the
			// seven-argument Show with callback X, and X stays stored for the next click.
			Action sharedCallback = callback;
			callback = null;

			// The button-specific callback always runs before the shared one.
			if (firstCallback != null)
				firstCallback();

			if (sharedCallback != null)
			{
				sharedCallback();
			}
		}

		private void onClickCancelButton()
		{
            showMessageBox(false);

			Action sharedCallback = callback;
			callback = null;

			if (secondCallback != null)
				secondCallback();

			if (sharedCallback != null)
			{
				sharedCallback();
			}
		}

		private void onClickSureButton()
		{
            showMessageBox(false);

			// Both slots are cleared before either callback is invoked, so a callback may open
			// another single-button box with a new callback without it being erased.
			Action sureCallback = thirdCallback;
			thirdCallback = null;
			Action sharedCallback = callback;
			callback = null;
			if (sureCallback != null)
			{
				sureCallback();
			}

			if (sharedCallback != null)
			{
				sharedCallback();
			}
		}

        private void onClickMessageBox()
        {
            // Closing by tapping anywhere only hides the box; no callbacks run.
            if (isAnywhereQuit)
            {
                showMessageBox(false);
            }
        }
	}
}
