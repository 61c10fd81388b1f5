/*
 * Shows a rage value as a progress bar plus one separator marker. In Awake, separator children are
 * indexed by the first number in their names. Display picks the marker from how many perRage
 * segments fit into maxRage. The two shorter overloads take the per-segment amount from the Common
 * config, one value for normal rage and one for the goddess.
 */
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Base;
using SolriVio.Base.Config;

namespace SolriVio.Client.Olympus
{
    public class RageDisplayer : MonoBehaviour
    {
        private int rageIncreasedByAttack;
        private int goddessRoundRage;
        private SmoothProgressBar progressBar;
        private Dictionary<int, GameObject> num2Separater;

        private void Awake()
        {
            rageIncreasedByAttack = ConfigManager.Instance.GetConfig<Common>().RageIncreasedByAttack;
            goddessRoundRage = ConfigManager.Instance.GetConfig<Common>().GoddessRoundRage;

            GameObjectRef refMine = GetComponent<GameObjectRef>();
            progressBar = refMine["Energy_Progress"].GetComponent<SmoothProgressBar>();

            num2Separater = new Dictionary<int, GameObject>();
            foreach (Transform separater in refMine["Separaters"].transform)
            {
                // Each separator name must hold a number of 1 or more; a repeated number makes
                // Dictionary.Add throw.
                int number = CommonUtils.GetFirstNumber(separater.name);
                OlympusDebug.Assert(number >= 1);
                num2Separater.Add(number, separater.gameObject);
            }
        }

        public void Display(int maxRage, int rage, bool needSmooth)
        {
            Display(maxRage, rage, rageIncreasedByAttack, needSmooth);
        }

        public void DisplayForGoddess(int maxRage, int rage, bool needSmooth)
        {
            Display(maxRage, rage, goddessRoundRage, needSmooth);
        }

        public void Display(int maxRage, int rage, int perRage, bool needSmooth)
        {
            progressBar.NeedSmooth = needSmooth;
            // The fill is clamped to 1 at or above maxRage; e.g. 30 of 120 gives 0.25.
            progressBar.SetValue(rage >= maxRage ? 1 : (float) rage/maxRage);

            // Index of the last segment boundary, e.g. maxRage 100 and perRage 30 give ceil(3.33)
            // - 1 = 3, so only separator 3 shows; if no separator has that number, all are hidden.
            int maxSeparaterNumber = Mathf.CeilToInt((float) maxRage/perRage) - 1;
            foreach (int separaterNumber in num2Separater.Keys)
            {
                num2Separater[separaterNumber].SetActive(separaterNumber == maxSeparaterNumber);
            }
        }
    }
}
