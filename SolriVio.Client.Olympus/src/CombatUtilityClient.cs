/*
 * Looks up fixed per-animation bone offsets loaded from two config tables, "BaseBoneOffsets" and
 * "BackBoneOffsets". Each table fills a dictionary keyed by animation name. The static constructor
 * installs this class as the shared CombatUtility instance. Until Init has run, or for an unknown
 * animation name, both lookups return Vector3.zero. The model argument is not read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    public class CombatUtilityClient : CombatUtility
    {
        /// <summary>
        /// Offsets for the first frame of each animation, taken from "BaseBoneOffsets".
        /// </summary>
        private Dictionary<string, Vector3> baseBoneOffsets;
        /// <summary>
        /// Offsets for the last frame of each animation, taken from "BackBoneOffsets".
        /// </summary>
        private Dictionary<string, Vector3> backBoneOffsets;

         public CombatUtilityClient()
        {
            baseBoneOffsets = new Dictionary<string, Vector3>();
            backBoneOffsets = new Dictionary<string, Vector3>();
        }

        static CombatUtilityClient()
        {
            CombatUtility.instance = new CombatUtilityClient();
        }

        public static new CombatUtilityClient Instance
        {
            get
            {
                return (CombatUtilityClient)CombatUtility.Instance;
            }
        }

        public override void Init()
        {
            // Each config must be a Dictionary<string, object>[]; otherwise the as-cast yields
            // null and the foreach throws a NullReferenceException.
            Dictionary<string, object>[] baseBoneOffsetsList = ConfigManager.Instance.GetConfig("BaseBoneOffsets") as Dictionary<string, object>[];
            foreach (var tempItem in baseBoneOffsetsList)
            {
                string animation = tempItem["Animation"] as string;

                // Convert.ToSingle turns each stored offset value into a float.
                float x = Convert.ToSingle(tempItem["OffsetX"]);
                float y = Convert.ToSingle(tempItem["OffsetY"]);
                float z = Convert.ToSingle(tempItem["OffsetZ"]);

                // Dictionary.Add throws on a repeated animation name, so names must be unique
                // within a table, and calling Init a second time throws.
                baseBoneOffsets.Add(animation, new Vector3(x, y, z));
            }

            Dictionary<string, object>[] backBoneOffsetsList = ConfigManager.Instance.GetConfig("BackBoneOffsets") as Dictionary<string, object>[];
            foreach (var tempItem in backBoneOffsetsList)
            {
                string animation = tempItem["Animation"] as string;

                float x = Convert.ToSingle(tempItem["OffsetX"]);
                float y = Convert.ToSingle(tempItem["OffsetY"]);
                float z = Convert.ToSingle(tempItem["OffsetZ"]);

                backBoneOffsets.Add(animation, new Vector3(x, y, z));
            }
        }

        public override Vector3 GetBaseBonePosInFirstFrame(GameObject model, string animationName)
        {
            // The offset depends only on animationName; an unknown name gives Vector3.zero.
            if (baseBoneOffsets.ContainsKey(animationName))
            {
                return baseBoneOffsets[animationName];
            }
            else
            {
                return Vector3.zero;
            }
        }

        public override Vector3 GetBackBonePosInLastFrame(GameObject model, string animationName)
        {
            if (backBoneOffsets.ContainsKey(animationName))
            {
                return backBoneOffsets[animationName];
            }
            else
            {
                return Vector3.zero;
            }
        }

    }
}
