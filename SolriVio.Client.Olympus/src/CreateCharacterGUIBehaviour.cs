/*
 * Runs the character-creation screen, where the player picks one of three roles, takes a random or
 * typed name and sends a create request, then reacts to the server's answer. Awake looks up every
 * child object through GameObjectRef and maps each role to its highlight object. SelectRole and
 * the back button toggle highlights and info panels through the shared roleSelected and
 * currentRole fields. The create button validates the input and submits an online operation.
 * handleCreateCharacterResult is subscribed only while the component is enabled; it closes that
 * operation and either records success or shows an error notification.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Message;
using SolriVio.Client;
using SolriVio.Client.Command;

namespace SolriVio.Client.Olympus
{
	public class CreateCharacterGUIBehaviour : GUIBehaviour
	{
		private UIInput inputName;
		private GameObject goAnchorWarrior;
		private GameObject goAnchorAssassin;
		private GameObject goAnchorSorceress;
		private GameObject goAnchorWarriorSelect;
		private GameObject goAnchorAssassinSelect;
		private GameObject goAnchorSorceressSelect;
		private GameObject goAnchorClassDisplay;
		private GameObject goAnchorRight;
		private GameObject connectLine;
		private GameObject backButton;
		/// <summary>
		/// Kept apart from currentRole because going back clears only this flag, so selecting the
		/// same role again still redraws instead of hitting the early return in SelectRole.
		/// </summary>
		private bool roleSelected;	// 是否已点击了角色头像
		private CreateCharacterName comp;
		/// <summary>
		/// Holds a RoleType cast to int and starts at -1 before any selection; the create handler
		/// sends nothing unless this is a defined RoleType value.
		/// </summary>
		private int currentRole;
		private Dictionary<RoleType, GameObject> role2Button;
		public Action<RoleType> OnClickRole;
		public Action onClickBack;	

		// 是否已成功创建角色
		private bool createSucceeded;		

		#region Unity Event Handler
		private void Awake()
		{
			GameObjectRef gor = GetComponent<GameObjectRef>();
			inputName = gor["Input_Name"].GetComponent<UIInput>();
			goAnchorWarrior = gor["Anchor_Warrior"];
			goAnchorAssassin = gor["Anchor_Assassin"];
			goAnchorSorceress = gor["Anchor_Sorceress"];
			goAnchorWarriorSelect = gor["Anchor_Warrior_Select"];
			goAnchorAssassinSelect = gor["Anchor_Assassin_Select"];
			goAnchorSorceressSelect = gor["Anchor_Sorceress_Select"];
			connectLine = gor["Connect_Line"];
			backButton = gor["Button"];

			GameObject goAssassinSelected = gor["Assassin_Selected"];
			GameObject goWarriorSelected = gor["Warrior_Selected"];
			GameObject goSorceressSelected = gor["Sorceress_Selected"];

			// Role pickers, connecting line and back button start hidden and appear only when
			// ShowControls(true) is called, which also plays the panel tween.
			ShowControls(false);


			role2Button = new Dictionary<RoleType, GameObject>();
			role2Button.Add(RoleType.Assassin, goAssassinSelected);
			role2Button.Add(RoleType.Sorceress, goSorceressSelected);
			role2Button.Add(RoleType.Warrior, goWarriorSelected);
				
			goAnchorClassDisplay = gor["Anchor_Class_Display"];
			goAnchorRight = gor["Anchor_Right"];			

			roleSelected = false;

			showRoleInfo(false);
			// Must be fetched before getRandomName on the next line, which reads its name arrays.
			comp = GetComponent<CreateCharacterName>();
			inputName.value = getRandomName();
			currentRole = -1;
		}

		private void OnEnable()
		{
			createSucceeded = false;
			// Paired with the removal in OnDisable so a disabled panel no longer receives creation
			// results from this static event.
			SolriVio.Client.Command.CreateCharacterResult.OnExecute += handleCreateCharacterResult;
		}

		private void OnDisable()
		{
			SolriVio.Client.Command.CreateCharacterResult.OnExecute -= handleCreateCharacterResult;
		}
		
		private void Start()
		{
			// currentRole is still -1 here, so every class anchor is hidden and its typewriter is
			// finished.
			redraw();
		}
		#endregion

		/// <summary>
		/// 点击战士/刺客/魔女头像按钮后的调用接口
		/// </summary>
		public void SelectRole(RoleType role)
		{
			if (currentRole == (int)role && roleSelected)
			{
				return;	// 选择的是同样的角色，则无需重新设置控件状态
			}

			foreach (KeyValuePair<RoleType, GameObject> r2b in role2Button)
			{
				// Activates only the highlight for the chosen role and deactivates the other two.
				r2b.Value.SetActive(role.Equals(r2b.Key));
			}

			// Info panels are shown only on the first selection after Awake or after going back.
			if (!roleSelected)
			{
				showRoleInfo(true);
				roleSelected = true;
			}

			currentRole = (int)role;
			redrawRole();

			if (OnClickRole != null)
			{
				OnClickRole(role);
			}
		}

		/// <summary>
		/// 显示/隐藏角色选择控件
		/// </summary>
		public void ShowControls(bool show)
		{
			goAnchorWarriorSelect.SetActive(show);
			goAnchorAssassinSelect.SetActive(show);
			goAnchorSorceressSelect.SetActive(show);
			connectLine.SetActive(show);
			backButton.SetActive(show);

			if (show)
			{
				UIPlayTween tween = GetComponent<UIPlayTween>();
				tween.Play(true);
			}
		}

		private string getRandomName()
		{
			// The int overload of Random.Range excludes the upper bound, so the index is in [0,
			// Length); both arrays must be non-empty.
			string familyName = comp.FamilyNames[UnityEngine.Random.Range(0, comp.FamilyNames.Length)];
			string givenName = comp.GivenNames[UnityEngine.Random.Range(0, comp.GivenNames.Length)];
			// Joined without a separator, so family "A" and given "B" give "AB".
			return familyName + givenName;
        }

		private void showRoleInfo(bool show)
		{
			goAnchorClassDisplay.SetActive(show);
			goAnchorRight.SetActive(show);
		}
		
		#region OnClick handler
		private void onClickRandomNameButton()
		{
			inputName.value = getRandomName();
		}

		private void onClickWarriorButton()
		{
			SelectRole(RoleType.Warrior);
		}

		private void onClickAssassinButton()
		{
			SelectRole(RoleType.Assassin);
		}

		private void onClickSorceressButton()
		{
			SelectRole(RoleType.Sorceress);
		}

		private void onClickBackButton()
		{
			// 隐藏角色的显示
			if (!roleSelected) return; // 角色图像已经隐藏了
			// currentRole is left unchanged, so the class anchor selected last stays active under
			// the now-hidden info panel.
			foreach (GameObject go in role2Button.Values)
			{
				go.SetActive(false);
			}
			
			showRoleInfo(false);
			roleSelected = false;

			if (onClickBack != null)
			{
				onClickBack();
			}
		}

		// 点击创建角色按钮的响应
		private void onClickCreateCharacterButton()
		{
			// 已经成功创建角色，则不重复处理
			if (createSucceeded)
			{
				return;
			}

			// Checked locally before any request; the server can still reject the name as
			// InvalidName, which shows the same message.
			if (!Base.Utils.IsValidPlayerName(inputName.value))
			{
				NotifyCore.DisplayTextNotify("■ 哎呦！该名字无法使用 ■");
				return;
			}

			if (!Enum.IsDefined(typeof(RoleType), currentRole))
			{
				return;	// 没有选择人物
			}

			// Sends the account, chosen name, an empty string, device MAC address, platform, OS
			// version and the role as its int value.
			OperationCore.Instance.DoOnlineOperation(OperationType.CreateCharacter, CreateAndLogin.Build(LoginCharacter.Instance.Account, inputName.value, string.Empty,
			                                                                                              SystemInfoCollector.Instance.MacAddress, SystemInfoCollector.Instance.Platform, 
			                                                                                              SystemInfoCollector.Instance.OSVersion, currentRole), true);
        }
		#endregion


		private void redraw()
		{
			redrawRole();
		}

		private void redrawRole()
		{
			setClassDisplayActive(goAnchorWarrior, RoleType.Warrior);
			setClassDisplayActive(goAnchorAssassin, RoleType.Assassin);
			setClassDisplayActive(goAnchorSorceress, RoleType.Sorceress);
		}

		/// <summary>
		/// 设置各角色种族显示的状态，只显示当前选择的角色种族
		/// </summary>
		private void setClassDisplayActive(GameObject anchor, RoleType anchorRoleType)
		{
			bool show = (currentRole == (int)anchorRoleType);
			anchor.SetActive(show);

			// Includes inactive children and uses only the first typewriter found. A shown anchor
			// restarts its text animation, and a hidden one jumps to the end.
			TypewriterEffect[] te = anchor.GetComponentsInChildren<TypewriterEffect>(true);
			TypewriterEffect textEffect = null;
			if (te.Length > 0)
			{
				textEffect = te[0];
			}
			if (textEffect != null)
			{
				if (show)
				{
					textEffect.ResetToBeginning();
				}
				else
				{
					textEffect.Finish();
				}
			}
		}

		private void handleCreateCharacterResult(CreateCharacterErrorCode result)
		{
			// 角色创建已经完成
			OperationCore.Instance.CompleteOnlineOperation(OperationType.CreateCharacter);

			if (result == CreateCharacterErrorCode.Success)
			{
				createSucceeded = true;
				AppCPAWrapper.Instance.OnRegister(LoginCharacter.Instance.Account);
			}
			else
			{
				string text;
				if (result == CreateCharacterErrorCode.InvalidName)
				{
					text = "■ 哎呦！该名字无法使用 ■";
				}
				else if (result == CreateCharacterErrorCode.DuplicatedName)
				{
					text = "■ 此名称已被使用 ■";
				}
				else
				{
					text = "■ 创建角色失败 ■";
				}
				NotifyCore.DisplayTextNotify(text);
			}
		}
	}
}
