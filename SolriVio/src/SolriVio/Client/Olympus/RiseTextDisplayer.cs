/*
 * Spawns floating text items of three kinds under their own parents: force changes, skill effect
 * changes and general rise texts. For each item it reuses an inactive non-template child of the
 * parent when there is one, and otherwise clones the template. Every item is tracked in
 * forceTextList. destoryGameObject removes and destroys an item and deactivates this whole object
 * once the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class RiseTextDisplayer : MonoBehaviour
    {
        private GameObject forceChangedParent;
        private GameObject skillEffectUpgradeParent;

        private GameObject forceChangedTemplate;
        private GameObject skillEffectUpgradeTemplate;

        private GameObject goRisePos;
        private GameObject goRiseTemplate;
        private GameObject goDefaultRisePos;

        /// <summary>
        /// Holds every live item of all three kinds, not only force texts; its count drives the
        /// deactivation in destoryGameObject.
        /// </summary>
        private List<GameObject> forceTextList;

        private void Awake()
        {
            GameObjectRef refMine = base.gameObject.GetComponent<GameObjectRef>();

            forceChangedParent = refMine["ForceParent"];
            skillEffectUpgradeParent = refMine["SkillEffectParent"];
            forceChangedTemplate = refMine["ForceTextTemplate"];
            skillEffectUpgradeTemplate = refMine["SkillEffectTemplate"];

            goRisePos = refMine["RisePos"];
            goRiseTemplate = refMine["RiseTemplate"];
            goDefaultRisePos = refMine["DefaultRisePos"];

            forceTextList = new List<GameObject>();
        }

        /// <summary>
        /// A null sender is ignored, and a sender not in the list is still destroyed.
        /// </summary>
        public void destoryGameObject(GameObject sender)
        {
            if (sender != null)
            {
                forceTextList.Remove(sender);
                Destroy(sender);

                if (forceTextList.Count == 0)
                {
                    // Deactivating this object hides everything under all three parents at once.
                    gameObject.SetActive(false);
                }
            }
        }

        public void DisplayForceChanged(int changedValue)
        {
            GameObjectRef refInstance = null;
            // Without a template nothing is shown, because refInstance stays null.
            if (forceChangedTemplate != null)
            {
                GameObject goAvaible = getGoAvaible(forceChangedParent, forceChangedTemplate);

                // Setting transform.parent keeps the world pose, so the local position, rotation
                // and scale are copied from the template right after.
                goAvaible.transform.parent = forceChangedParent.transform;
                goAvaible.transform.localPosition = forceChangedTemplate.transform.localPosition;
                goAvaible.transform.localRotation = forceChangedTemplate.transform.localRotation;
                goAvaible.transform.localScale = forceChangedTemplate.transform.localScale;

                forceTextList.Add(goAvaible);

                refInstance = goAvaible.GetComponent<GameObjectRef>();
            }



            if (refInstance != null)
            {
                UILabel forceNumLabel = refInstance["Force_Num"].GetComponent<UILabel>();

                // E.g. 5 becomes "+5", -3 stays "-3", and 0 shows "0".
                forceNumLabel.text = string.Empty + (changedValue > 0 ? "+" : string.Empty) + changedValue;

                // Once active, the item is no longer picked by getGoAvaible, which takes only
                // inactive children.
                refInstance.gameObject.SetActive(true);
            }
        }

        public void DisplayRiseText(string riseText, GameObject goPos)
        {
            GameObject goAvaible = getGoAvaible(goRisePos, goRiseTemplate);
            goAvaible.SetActive(true);
            CommonUtils.SetParent(goAvaible, goRisePos.transform);
            forceTextList.Add(goAvaible);

            GameObjectRef ref_ = goAvaible.GetComponent<GameObjectRef>();
            UILabel label_Rise = ref_["Label_Rise"].GetComponent<UILabel>();
            label_Rise.text = riseText;

            // The shared RisePos parent moves, so every rise text under it shifts to the new spot,
            // not just this one.
            if (goPos != null)
            {
                goRisePos.transform.position = goPos.transform.position;
            }
            else
            {
                // A null goPos falls back to the DefaultRisePos object's position.
                goRisePos.transform.position = goDefaultRisePos.transform.position;
            }
        }

        public void DisplaySkillEffectChanged(string effectChange)
        {
            GameObjectRef refInstance = null;
            if (skillEffectUpgradeTemplate != null)
            {
                GameObject goAvaible = getGoAvaible(skillEffectUpgradeParent, skillEffectUpgradeTemplate);

                goAvaible.transform.parent = skillEffectUpgradeParent.transform;
                goAvaible.transform.localPosition = skillEffectUpgradeTemplate.transform.localPosition;
                goAvaible.transform.localRotation = skillEffectUpgradeTemplate.transform.localRotation;
                goAvaible.transform.localScale = skillEffectUpgradeTemplate.transform.localScale;

                forceTextList.Add(goAvaible);

                refInstance = goAvaible.GetComponent<GameObjectRef>();
            }

            if (refInstance != null)
            {
                UILabel forceNumLabel = refInstance["EffectName"].GetComponent<UILabel>();

                forceNumLabel.text = effectChange;

                refInstance.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Returns the first inactive child that is not the template; otherwise returns a new clone
        /// with no parent, and the caller then parents and activates it.
        /// </summary>
        private GameObject getGoAvaible(GameObject goParent, GameObject template)
        {
            GameObject goAvaible = null;
            // The template itself is never chosen here, even if it is an inactive child of the parent.
            foreach (Transform trans in goParent.transform)
            {
                if (trans.gameObject.activeSelf == false && trans.gameObject != template)
                {
                    goAvaible = trans.gameObject;
                    break;
                }
            }
            GameObject goFinal = null;
            if (goAvaible != null)
            {
                goFinal = goAvaible;
            }
            else
            {
                // A clone keeps the template's active state, so a clone of an inactive template
                // stays hidden until the caller activates it.
                goFinal = Instantiate(template) as GameObject;
            }
            return goFinal;
        }
    }
}
