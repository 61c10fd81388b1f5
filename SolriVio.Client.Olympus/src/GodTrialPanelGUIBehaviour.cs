/*
 * Runs the daily goddess trial panel. Awake clones three attempt markers from a template and
 * caches the widgets. Init subscribes to the current character's trial, stamina and formation
 * events, then loads the goddess model and draws everything, and Dispose removes those same
 * subscriptions. goddessId and godResource track which goddess model is loaded, so redraws reuse
 * it until the character's goddess id changes. A challenge click checks attempts and stamina, then
 * opens the formation panel directly or first requests a formation. The answer to that request
 * arrives through handleOnFormationForMissionEnd, and a combat-end event shows the finish overlay
 * with rewards worked out from the damage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{   
    /// <summary>
    /// Daily trial screen: attempts left, best damage, stamina cost, the goddess model and the
    /// rewards from the last fight.
    /// </summary>
    public class GodTrialPanelGUIBehaviour : ModalGUIBehaviour
	{
        private UILabel labelChallengeTime;
        private UILabel labelDamage;
        private UILabel labelName;
        private UILabel labelVitalityCost;
        private UILabel labelVitalityRemain;
        private UICommonReward commonReward;
        /// <summary>
        /// Holds at most one goddess resource: loadGodModel releases the previous one before
        /// storing the new one, and Dispose releases the last.
        /// </summary>
        private CharacterResource godResource;
        private GameObject goModel;
        private GameObject goFinish;
        private GameObject goLabelFree;
        private GameObject goLabelNotFree;
        private GameObject timesTemplete;
        /// <summary>
        /// Filled once in Awake with one clone per position; redrawChallengeTime looks up the Use
        /// and Used children on each clone.
        /// </summary>
        private List<GameObject> goChallenges;
        /// <summary>
        /// Id of the goddess whose model was last requested; redrawGod compares it with the
        /// character's current id to decide between reuse and reload.
        /// </summary>
        private int goddessId;

        private void Awake()
		{     
            GameObjectRef goRef = base.gameObject.GetComponent<GameObjectRef>();
            labelChallengeTime = goRef["Label_Times"].GetComponent<UILabel>();
            labelDamage = goRef["Damage"].GetComponent<UILabel>();
            labelName = goRef["Label_Name"].GetComponent<UILabel>();
            labelVitalityCost = goRef["Label_Resource"].GetComponent<UILabel>();
            labelVitalityRemain = goRef["Label_Resource_Remain"].GetComponent<UILabel>();
            commonReward = goRef["Reward"].GetComponent<UICommonReward>();
            // The Reward object gets a UICommonReward at runtime when it lacks one, so
            // handleOnGodTrialCombatEndChanged has a component to fill.
            if (commonReward == null)
            {
                commonReward = goRef["Reward"].AddComponent<UICommonReward>();
            }
            goModel = goRef["Model"];
            goFinish = goRef["Finish"];
            goLabelFree = goRef["Label_Free"];
            // The paid-cost row that redrawVitality shows whenever the challenge is not free.
            goLabelNotFree = goRef["Label_Panel_Strengthen"];
            timesTemplete = goRef["TimesTemplet"];
            GameObject Pos1 = goRef["Pos1"];
            GameObject Pos2 = goRef["Pos2"];
            GameObject Pos3 = goRef["Pos3"];

            goChallenges = new List<GameObject>();
            // Reversed so Challenge_0 sits at Pos3; marker i shows as used once i reaches the
            // attempts left.
            List<GameObject> posList = new List<GameObject>() { Pos3, Pos2, Pos1 };
            for (int i = 0; i < posList.Count; i++)
            {
                // Each clone copies the template with its children, including the Use and Used
                // objects read later through its GameObjectRef.
                GameObject logo = Instantiate(timesTemplete) as GameObject;
                logo.transform.parent = posList[i].transform;
                // Assigning transform.parent keeps world values, so the local position, rotation
                // and scale are reset afterwards to sit on the marker like the template.
                logo.transform.localPosition = new Vector3(0, 0, 0);
                logo.transform.localRotation = timesTemplete.transform.localRotation;
                logo.transform.localScale = timesTemplete.transform.localScale;
                logo.name = String.Format("Challenge_{0}",i);
                goChallenges.Add(logo);
            }
            // Hidden after cloning, so the clones keep the template's active state but the
            // template itself is not shown.
            timesTemplete.SetActive(false);
		}

        public override void Init()
        {
            // -1 makes the first redrawGod compare against a real id; Init's loadGodModel sets
            // goddessId before then.
            goddessId = -1;
            goFinish.SetActive(false);
            Character character = GameWorld.Instance.CurrentCharacter;
            character.OnGodTrialRecieved += handleOnGodTrialRecieved;
            character.OnGodTrialCombatEndChanged += handleOnGodTrialCombatEndChanged;
            character.OnVitalityChanged += handleOnVitalityChanged;
            character.OnFormationForMissionEnd += handleOnFormationForMissionEnd;

            // loadGodModel sets goddessId at once, so the redraw that follows sees a match in
            // redrawGod and does not start a second load.
            loadGodModel();
            redraw();
        }

        public override void Refresh()
        {
            redraw();
        }

        public override void Dispose()
		{   
            // Listeners are removed even when no model was loaded.
            base.Dispose();
            Character character = GameWorld.Instance.CurrentCharacter;
            if (godResource != null)
            {
                godResource.Release();
            }
            character.OnGodTrialRecieved -= handleOnGodTrialRecieved;
            character.OnGodTrialCombatEndChanged -= handleOnGodTrialCombatEndChanged;
            character.OnVitalityChanged -= handleOnVitalityChanged;
            character.OnFormationForMissionEnd -= handleOnFormationForMissionEnd;
		}

        private void redraw()
		{   
            redrawChallengeTime();
            redrawGodTrialDamage();
            redrawGod();
            redrawVitality();
		}

        private void redrawChallengeTime()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // Attempts left is the daily limit minus attempts used; the second format argument has
            // no placeholder.
            int challengeTimes = GodTrialCore.Instance.GodTrialChallengeTimes - character.GodTrialChallengeTimes;
            labelChallengeTime.text = String.Format("今日还可试炼 {0} 次", challengeTimes, GodTrialCore.Instance.GodTrialChallengeTimes);
            // One pass per marker; with 3 attempts left every marker shows Use, and with 0 left
            // every marker shows Used.
            for (int i = 0; i < goChallenges.Count; i++)
            {
                GameObjectRef goRef = goChallenges[i].GetComponent<GameObjectRef>();
                GameObject goUse = goRef["Use"];
                GameObject goUsed = goRef["Used"];
                // With 1 attempt left, marker 0 is unused and markers 1 and 2 are used.
                bool isChallengeUsed = (i >= challengeTimes);
                goUse.SetActive(!isChallengeUsed);
                goUsed.SetActive(isChallengeUsed);
            }
        }

        private void redrawGodTrialDamage()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(character != null);
            int damage = character.GodTrialTopDamage;
            labelDamage.text = damage.ToString();
        }

        private void redrawVitality()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // The first challenge costs no stamina, so the cost row is swapped for a "free" label.
            if (character.IsFirstGodTrialChallenge)
            {
                goLabelFree.SetActive(true);               
                goLabelNotFree.SetActive(false);               
            }
            else
            {
                goLabelFree.SetActive(false);               
                goLabelNotFree.SetActive(true);

                // The cost comes from trial config, not from the character, so it is the same for
                // every paid attempt.
                labelVitalityCost.text = GodTrialCore.Instance.VitalityCost.ToString();
                labelVitalityRemain.text = String.Format("(现有{0})", character.Vitality);
                GameObject goResourceText = labelVitalityCost.transform.parent.gameObject;
                // The ResourceAlignment on the labels' parent lays the row out again after both
                // texts change.
                goResourceText.GetComponent<ResourceAlignment>().Reposition();
            }     
        }

        private void redrawGod()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // Reuses the loaded model when the goddess has not changed; otherwise loads the new
            // one.
            if (goddessId == character.GodTrialGoddessId)
            {
                if (godResource != null)
                {
                    // Before loading completes, Resource may be null, and showGodModel then
                    // returns without doing anything.
                    showGodModel(godResource.Resource, true);
                }
            }
            else
            {
                loadGodModel();
            }          
            // goddessId already matches the character at this point, because loadGodModel stores
            // it before returning.
            labelName.text = GoddessCore.Instance.GetGoddessName(goddessId);
        }


        /// <summary>
        /// Loads the current goddess and, once the resource completes, attaches it under the Model
        /// object and plays its idle clip.
        /// </summary>
        private void loadGodModel()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(character != null);
            // The callback runs on completion, not now, so placement and animation happen after
            // this method has returned.
            loadGodModel((GameObject model) =>
            {
                placeGodModel(model);
                showGodModel(model, true);
            });
        }

        private void placeGodModel(GameObject godModel)
        {
            if (godModel == null)
            {
                return;
            }

            // The fixed name is also the key used to find the earlier model, so it must match the
            // name given to the new model below.
            string goddessModelName = "godModel";
            // Removes the previous goddess model under the same parent before attaching the new
            // one.
            Transform sibling = goModel.transform.Find(goddessModelName);
            if (sibling != null)
            {
                Destroy(sibling.gameObject);
            }
            godModel.name = goddessModelName;
            Transform transform = godModel.transform;
            transform.parent = goModel.transform;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.Euler(0, 0, 0);
            transform.localScale = Vector3.one;
            godModel.SetActive(true);
            CommonUtils.SetLayer(godModel, "CustomUI");
        }

        private void loadGodModel(Action<GameObject> todo)
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            goddessId = character.GodTrialGoddessId;
            string goddessModelName = GoddessCore.Instance.GetGoddessModelName(goddessId);
            CharacterResource cr = new CharacterResource(goddessModelName);
            // This is the clip that showGodModel plays, so both use the same name.
            cr.AddAnimationClip("Combat_Idle");
            // Releases the earlier resource before replacing it, so only one goddess model is held
            // at a time.
            if (godResource == null)
            {
                godResource = cr;
            }
            else
            {
                godResource.Release();
                godResource = cr;
            }
            // The callback uses its own cr rather than godResource, so it hands on the object that
            // belongs to this particular load.
            cr.OnComplete += () =>
            {
                if (todo != null)
                {
                    todo(cr.Resource);
                }
            };
        }

        private void showGodModel(GameObject godModel, bool show)
        {
            if (godModel == null)
            {
                return;
            }
            if (show)
            {
                godModel.SetActive(true);
                CommonUtils.PlayAnim(godModel, "Combat_Idle");
            }
            else
            {
                godModel.SetActive(false);
            }
        }
        
		private void onClickChallenge()
		{
            Character character = GameWorld.Instance.CurrentCharacter;
			// Compares attempts used with the daily limit; with a limit of 3 and 3 used, the click
			// only shows the notice.
			if (character.GodTrialChallengeTimes >= GodTrialCore.Instance.GodTrialChallengeTimes)
			{
                NotifyCore.DisplayTextNotify("■ 今日挑战次数用完 ■");
				return;
			}

            // Stamina is checked only after the first challenge, matching the free label in
            // redrawVitality.
            if (!character.IsFirstGodTrialChallenge && character.Vitality < GodTrialCore.Instance.VitalityCost)
            {
                GUIHelper.ShowVitalityNotEnoughMessageBox();
                return;
            }

            // With no formation cached, request one; handleOnFormationForMissionEnd opens the
            // formation panel when it arrives.
            if (character.FormationForMission == null)
            {
                OperationCore.Instance.DoOnlineOperation(OperationType.RequestFormationForMission, Message.RequestFormationForMission.Build(), false);
			}
            else
            {
                // A formation is already cached, so this takes the same steps as
                // handleOnFormationForMissionEnd without a request to the server.
                CombatFormationPanelGUIBehaviour combatFormationPanel = GUIResource.GetGUIBehaviour(GUIPanel.CombatFormation) as CombatFormationPanelGUIBehaviour;
                combatFormationPanel.PrepareForGodTrial();
                GUIManager.Instance.OpenGUI(GUITab.CombatFormation, true);
			}
		}		

        private void onClickCloseReward()
        {
            // Hides only the overlay; the reward component keeps its last contents until the next
            // combat end fills it again.
            goFinish.SetActive(false);
        }

        private void onClickCloseButton()
		{
            GUIManager.Instance.CloseGUI(GUIPanel.GodTrial, true);
		}

        private void handleOnGodTrialRecieved()
        {
            redraw();
        }

        private void handleOnGodTrialCombatEndChanged(int damage)
        {
            redraw();
            // The overlay is shown after redraw, so the attempts, best damage and stamina beneath
            // it are already current.
            goFinish.SetActive(true);
            // The rewards are computed here from the reported damage.
            Dictionary<Base.RewardType, int> reward = new Dictionary<Base.RewardType, int>();
            Dictionary<int, int> item = new Dictionary<int, int>();
            reward.Add(Base.RewardType.Exp, Formulas.CalcGodTrialRewardExp(damage));
            // Item rewards are keyed by item id; here the only entry is the tear item, with a
            // count worked out from the damage.
            item.Add(ItemCore.Instance.TearOfGoddessItemId, Formulas.CalcGodTrialRewardTear(damage));
            commonReward.SetRewardInfo(reward, item);
        }

        private void handleOnVitalityChanged()
        {
            redrawVitality();
        }

        private void handleOnFormationForMissionEnd()
        {
            // Closes the operation opened in onClickChallenge before moving to the formation
            // panel.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.RequestFormationForMission);
            CombatFormationPanelGUIBehaviour combatFormationPanel = GUIResource.GetGUIBehaviour(GUIPanel.CombatFormation) as CombatFormationPanelGUIBehaviour;
            combatFormationPanel.PrepareForGodTrial();
            GUIManager.Instance.OpenGUI(GUITab.CombatFormation, true);
        }
	}
}
