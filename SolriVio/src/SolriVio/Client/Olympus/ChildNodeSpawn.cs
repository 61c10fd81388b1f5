/*
 * Shows a given number of copies of a template, laid out by UIGridEx. Clones are made lazily and
 * kept in index2Gos under keys 1 to n, where the template itself is key 1. Each call activates
 * keys up to the number, hides the rest, and repositions the grid.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class ChildNodeSpawn : MonoBehaviour
    {
        public GameObject GoTemplate;

        private UIGridEx grid;

        private Dictionary<int, GameObject> index2Gos;
        private bool inited = false;//类初始化
        private int defaultNum = 1;//默认值

        void Awake()
        {
            // init runs here or on the first SetDisplayNumber call, whichever comes first. Awake
            // does not run on an inactive object, so a caller may arrive earlier.
            if (!this.inited)
            {
                this.init();
            }
        }

        public void SetDisplayNumber(int number)
        {
            if (!this.inited)
            {
                this.init();
            }

            // Negative numbers fall back to 1; zero is allowed and hides every copy.
            if (number < 0)
            {
                OlympusDebug.LogWarning("CloneDisplayer", string.Format("number {0} is out of range!", number));
                number = this.defaultNum;
            }

            if (!this.index2Gos.ContainsKey(number))
            {
                // Fills the gap from Count+1 to number so keys stay contiguous: with 2 held and
                // number 5, clones 3, 4 and 5 are made.
                for(int i =index2Gos.Count+1;i<=number;i++)
                {
                    GameObject goNumber = UnityEngine.Object.Instantiate(GoTemplate) as GameObject;
                    goNumber.name = "Go" + i;
                    goNumber.SetActive(false);
                    CommonUtils.SetParent(goNumber, this.transform);
                    this.index2Gos.Add(i, goNumber);
                }
            }

            foreach (KeyValuePair<int, GameObject> item in this.index2Gos)
            {
                item.Value.SetActive(item.Key <=number);
            }

            this.grid.Reposition();
        }
        private void init()
        {
            this.GoTemplate.name = "Go1";
            this.GoTemplate.SetActive(false);
            this.index2Gos = new Dictionary<int, GameObject>();
            this.index2Gos.Add(1, this.GoTemplate);

            this.grid = this.GetComponent<UIGridEx>();

            this.inited = true;
        }
    }
}
