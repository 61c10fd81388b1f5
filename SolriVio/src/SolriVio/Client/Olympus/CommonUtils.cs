using System.Text.RegularExpressions;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Shared helpers: hierarchy and layer extensions, name parsing, and the animation naming rules.
    /// Clip names are "Model_Alias" (the bundle is the part before the first '_'); the base-bone
    /// clip of an alias is "Alias_Base", the back-bone clip for attack point n is "Name_BackBone" + n;
    /// camera clips are classified by the words Shake, Rotate, RotateReset and TargetRotate in them.
    /// </summary>
    public static class CommonUtils
    {
        private const string baseBoneSuffix = "_Base";
        private const string backBoneMark = "_BackBone";
        private const string spriteNumPrefix = "SpriteNum_";

        /// <summary>
        /// Keeps the local position, rotation and scale the object had, now relative to parent.
        /// </summary>
        public static void SetParent(this GameObject go, Transform parent)
        {
            Transform t = go.transform;
            Vector3 pos = t.localPosition;
            Quaternion rot = t.localRotation;
            Vector3 scale = t.localScale;
            t.parent = parent;
            t.localPosition = pos;
            t.localRotation = rot;
            t.localScale = scale;
        }

        public static void SetLayer(this GameObject go, string layerName)
        {
            SetLayer(go, LayerMask.NameToLayer(layerName));
        }

        /// <summary>
        /// Sets the layer of the object and of everything under it.
        /// </summary>
        public static void SetLayer(this GameObject go, int layer)
        {
            go.layer = layer;
            foreach (Transform child in go.transform)
                SetLayer(child.gameObject, layer);
        }

        public static void SetTransformToIdentity(this Transform t)
        {
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
        }

        /// <summary>
        /// The first run of digits in the text, e.g. "Separater_3" gives 3; -1 when there is none.
        /// </summary>
        public static int GetFirstNumber(string text)
        {
            Match m = Regex.Match(text, "[0-9]+");
            return m.Success ? int.Parse(m.Value) : -1;
        }

        public static void PlayAnim(GameObject go, string animName)
        {
            Animation ani = go.animation;
            if (ani != null)
                ani.Play(animName);
        }

        /// <summary>
        /// The object itself or its nearest ancestor that has a T; null when none has.
        /// </summary>
        public static GameObject FindParentWithComponentRecursive<T>(GameObject go) where T : Component
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (t.GetComponent<T>() != null)
                    return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// Depth-first search of the whole subtree (root included) by object name.
        /// </summary>
        public static Transform FindTransform(Transform root, string name)
        {
            if (root.name == name)
                return root;
            foreach (Transform child in root)
            {
                Transform found = FindTransform(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Depth-first search below root (root left out) for the first object with the tag.
        /// </summary>
        public static Transform FindChildWithTag(Transform root, string tag)
        {
            foreach (Transform child in root)
            {
                if (child.gameObject.tag == tag)
                    return child;
                Transform found = FindChildWithTag(child, tag);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Name of a galaxy node under the galaxy scene, e.g. ("Star", 3) gives "Star_3".
        /// </summary>
        public static string GenerateGalaxyNodeName(string nodeType, int nodeLevel)
        {
            return string.Format("{0}_{1}", nodeType, nodeLevel);
        }

        /// <summary>
        /// "Hero_Attack" gives "Attack"; a name without '_' is its own alias.
        /// </summary>
        public static string GetAnimationAlias(string clipName)
        {
            int index = clipName.IndexOf('_');
            return index < 0 ? clipName : clipName.Substring(index + 1);
        }

        public static string GetBaseBoneAnimationAlias(string aniAlias)
        {
            return aniAlias + baseBoneSuffix;
        }

        /// <summary>
        /// Attack points are numbered from 1: ("Hero_Attack", 2) gives "Hero_Attack_BackBone2".
        /// </summary>
        public static string GetBackBoneAnimationName(string aniName, int attackPoint)
        {
            return aniName + backBoneMark + attackPoint;
        }

        public static bool IsBackBoneAnimation(string aniName)
        {
            return aniName.Contains(backBoneMark);
        }

        public static bool IsCameraShakeAnimation(string aniName)
        {
            return aniName.Contains("Shake");
        }

        public static bool IsCameraRotateAnimation(string aniName)
        {
            return aniName.Contains("Rotate");
        }

        public static bool IsCameraRotateResetAnimation(string aniName)
        {
            return aniName.Contains("RotateReset");
        }

        public static bool IsCameraTargetRotateAnimation(string aniName)
        {
            return aniName.Contains("TargetRotate");
        }

        /// <summary>
        /// Where an effect hangs on a model: the EffectMountInfo of the effect names a mount point
        /// and offsets per model; without an entry the effect sits at the model's origin.
        /// </summary>
        public static RealMountInfo GetEffectMountInfo(GameObject effect, Transform src)
        {
            var info = new RealMountInfo { parent = src, localPosition = Vector3.zero, localScale = Vector3.one, localEulerAngles = Vector3.zero };
            EffectMountInfo mountInfo = effect.GetComponent<EffectMountInfo>();
            EffectMountInfo.Entry entry = mountInfo == null ? null : mountInfo[src.name];
            if (entry == null)
                return info;
            if (!string.IsNullOrEmpty(entry.mountPoint))
                info.parent = FindTransform(src, entry.mountPoint) ?? src;
            info.localPosition = entry.localPosition;
            info.localScale = entry.localScale;
            info.localEulerAngles = entry.localEulerAngles;
            info.attachToScene = entry.attachToScene;
            return info;
        }

        /// <summary>
        /// Shows number under parent with copies of the digit sprites (digitSprites[d] is digit d),
        /// starting at position and stepping each digit's width less overlap; Right puts the last
        /// digit's right edge at position, Center centres the row. Copies from the last call go.
        /// </summary>
        public static void DisplaySpriteNumsByOverlap(int number, GameObject[] digitSprites, Transform parent, Vector3 position, int overlap, Alignment alignment)
        {
            foreach (Transform child in parent)
            {
                if (child.name.StartsWith(spriteNumPrefix))
                    Object.Destroy(child.gameObject);
            }

            string digits = number.ToString();
            var copies = new GameObject[digits.Length];
            float totalWidth = 0;
            for (int i = 0; i < digits.Length; i++)
            {
                GameObject copy = Object.Instantiate(digitSprites[digits[i] - '0']) as GameObject;
                copy.name = spriteNumPrefix + i;
                copy.SetParent(parent);
                copy.SetActive(true);
                copies[i] = copy;
                totalWidth += copy.GetComponent<UIWidget>().width - (i == 0 ? 0 : overlap);
            }

            float x = alignment == Alignment.Right ? -totalWidth : alignment == Alignment.Center ? -totalWidth / 2 : 0;
            foreach (GameObject copy in copies)
            {
                copy.transform.localPosition = position + new Vector3(x, 0, 0);
                x += copy.GetComponent<UIWidget>().width - overlap;
            }
        }
    }
}
