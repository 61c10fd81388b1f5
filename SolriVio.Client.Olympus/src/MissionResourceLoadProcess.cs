/*
 * Tracks loading of a mission's resources in two stages: a models flag and a list of per-combo
 * load processes. IsFinished needs both completion flags. GetProcess gives models 40% and the
 * average of the combos' progress the other 60%.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolriVio.Client.Olympus
{
    public class MissionResourceLoadProcess
    {
        public bool ModelsLoadOK = false;
        public bool CombosLoadOK = false;

        public List<ComboResourceLoadProcess> ComboLoadProcessList;

        public MissionResourceLoadProcess()
        {
            ComboLoadProcessList = new List<ComboResourceLoadProcess>();
        }

        public bool IsFinished
        {
            get { return ModelsLoadOK && CombosLoadOK; }
        }

        public float GetProcess()
        {
            // 计算实际加载进度
            float process = 0f;
            
            // 模型加载占40%
            if(ModelsLoadOK)
            {
                process += 0.4f;
            }

            // 连招加载占60%
            float comboProcess = (ModelsLoadOK == false) ? 0f :
                    ((ComboLoadProcessList.Count == 0) ? 1f
                    : ComboLoadProcessList.Select(p => p.GetProcess()).Sum() / ComboLoadProcessList.Count);

            process += 0.6f * comboProcess;

            return process;
        }
    }
}
