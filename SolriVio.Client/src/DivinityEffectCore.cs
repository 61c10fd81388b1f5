/*
 * Keeps one shared index of divinity effect models keyed by model name. Init must run before any
 * lookup, because the map starts empty and is filled only from the DivinityEffectModel config
 * array.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
    /// <summary>
    /// 神之光环光效核心
    /// </summary>
    public class DivinityEffectCore
    {
        private static readonly DivinityEffectCore _instance = new DivinityEffectCore();

        /// <summary>
        /// 核心单体实例
        /// </summary>
        public static DivinityEffectCore Instance
        {
            get
            {
                return _instance;
            }
        }
        
        protected Dictionary<string, DivinityEffectModel> allDivinityEffectModels;

        public DivinityEffectCore()
        {
            allDivinityEffectModels = new Dictionary<string, DivinityEffectModel>();
        }

        public void Init()
        {
            DivinityEffectModel[] models = ConfigManager.Instance.GetConfig<DivinityEffectModel[]>();
            foreach (DivinityEffectModel model in models)
            {
                // Dictionary.Add throws on a repeated model name, so duplicate config entries or a
                // second Init call fail.
                allDivinityEffectModels.Add(model.Model, model);
            }
        }

        public DivinityEffectModel GetDivinityEffectModelByModelName(string modelName)
        {
            // An unknown name gives null rather than an exception.
            if (!allDivinityEffectModels.ContainsKey(modelName))
            {
                return null;
            }
            return allDivinityEffectModels[modelName];
        }
	}
}
