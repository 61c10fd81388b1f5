/*
 * Floats damage, heal and effect popups above world positions and fades them out. Each Add method
 * builds an Entry through createEntry, which makes a root object under this component and
 * registers it in mList, then clones the popup's parts under that root. Update drives every entry
 * each frame from its type's offset, scale and alpha curves, and deletes it once the time since
 * its stay ended passes the entry's total period. Awake must run first, since it derives the
 * per-type periods from the curves and reads the critical sprite's label width. Disabling destroys
 * all live popups, and the Add methods do nothing while disabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class FloatHpNumbers : MonoBehaviour
    {
        /// <summary>
        /// Per-popup state: time is the creation moment in real seconds, stay delays only the
        /// upward movement, and totalPeriod is how long movement may run before the popup is
        /// removed.
        /// </summary>
        protected class Entry
        {
            public float time;
            public float stay;
            public float offset;
            public GameObject spriteRoot;
            public Vector3 targetPos;
            public FloatEffectType effectType;
            public float totalPeriod;

            public Entry()
            {
            }

            /// <summary>
            /// Moment the offset curve starts; e.g. created at 10.0 with stay 0.5 gives 10.5.
            /// Before it, Update feeds a negative time to the offset curve.
            /// </summary>
            public float movementStart
            {
                get
                {
                    return this.time + this.stay;
                }
            }
        }
        /// <summary>
        /// Each effect type has an offset, alpha and scale curve with key times in seconds. With
        /// these defaults the popup rises 40 world units over 3 seconds after its stay, grows from
        /// 0 to full size in the first 0.25 seconds, stays opaque for 1 second and is faded out by
        /// 3 seconds.
        /// </summary>
        public AnimationCurve normalOffsetCurve = new AnimationCurve(
        new Keyframe(0, 0), new Keyframe(3, 40));

        public AnimationCurve normalAlphaCurve = new AnimationCurve(
        new Keyframe(1, 1), new Keyframe(3, 0));

        public AnimationCurve normalScaleCurve = new AnimationCurve(
        new Keyframe(0, 0), new Keyframe(0.25f, 1));

        /// <summary>
        /// Critical and aura curves start with the same keys as the normal ones and differ only if
        /// changed on the component.
        /// </summary>
        public AnimationCurve criticalOffsetCurve = new AnimationCurve(
        new Keyframe(0, 0), new Keyframe(3, 40));

        public AnimationCurve criticalAlphaCurve = new AnimationCurve(
        new Keyframe(1, 1), new Keyframe(3, 0));

        public AnimationCurve criticalScaleCurve = new AnimationCurve(
        new Keyframe(0, 0), new Keyframe(0.25f, 1));

        public AnimationCurve auraOffsetCurve = new AnimationCurve(
        new Keyframe(0, 0), new Keyframe(3, 40));

        public AnimationCurve auraAlphaCurve = new AnimationCurve(
        new Keyframe(1, 1), new Keyframe(3, 0));

        public AnimationCurve auraScaleCurve = new AnimationCurve(
        new Keyframe(0, 0), new Keyframe(0.25f, 1));

        public GameObject spriteCriticalHit;

        public int numberOverlap;

        private List<Entry> mList = new List<Entry>();


        /// <summary>
        /// Per-type lifetime set in Awake as the latest last-key time among that type's three
        /// curves; e.g. the defaults end at 3, 3 and 0.25, giving 3 seconds.
        /// </summary>
        private float normalPeriod = 0;
        private float criticalPeriod = 0;
        private float auraPeriod = 0;
        /// <summary>
        /// Width of the critical sprite's UILabel, used to place the critical marker left of the
        /// number.
        /// </summary>
        private float criticalSpriteWidth;


        /// <summary>
        /// Every curve needs at least one key, since its last key is read by index, and
        /// spriteCriticalHit must be set and carry a UILabel.
        /// </summary>
        void Awake()
        {
            Keyframe[] normalOffsetKey = normalOffsetCurve.keys;
            Keyframe[] normalAlphaKey = normalAlphaCurve.keys;
            Keyframe[] normalScaleKey = normalScaleCurve.keys;
            float normalOffsetT = normalOffsetKey[normalOffsetKey.Length -1].time;
            float normalAlphaT = normalAlphaKey[normalAlphaKey.Length - 1].time;
            float normalScaleT = normalScaleKey[normalScaleKey.Length - 1].time;

            normalPeriod = Mathf.Max(normalScaleT, Mathf.Max(normalOffsetT, normalAlphaT));

            Keyframe[] criticalOffsetKey = criticalOffsetCurve.keys;
            Keyframe[] criticalAlphaKey = criticalAlphaCurve.keys;
            Keyframe[] criticalScaleKey = criticalScaleCurve.keys;
            float criticalOffsetT = criticalOffsetKey[criticalOffsetKey.Length - 1].time;
            float criticalAlphaT = criticalAlphaKey[criticalAlphaKey.Length - 1].time;
            float criticalScaleT = criticalScaleKey[criticalScaleKey.Length - 1].time;

            criticalPeriod = Mathf.Max(criticalScaleT, Mathf.Max(criticalOffsetT, criticalAlphaT));

            Keyframe[] auraOffsetKey = auraOffsetCurve.keys;
            Keyframe[] auraAlphaKey = auraAlphaCurve.keys;
            Keyframe[] auraScaleKey = auraScaleCurve.keys;
            float auraOffsetT = auraOffsetKey[auraOffsetKey.Length - 1].time;
            float auraAlphaT = auraAlphaKey[auraAlphaKey.Length - 1].time;
            float auraScaleT = auraScaleKey[auraScaleKey.Length - 1].time;

            auraPeriod = Mathf.Max(auraScaleT, Mathf.Max(auraOffsetT, auraAlphaT));

            UILabel label = spriteCriticalHit.GetComponent<UILabel>();
            criticalSpriteWidth = label.width;
        }
        /// <summary>
        /// Destroys every popup root so none is left behind while disabled; the null check skips
        /// roots that no longer exist.
        /// </summary>
        void OnDisable()
        {
            foreach (var entry in mList)
            {
                if (entry.spriteRoot != null)
                {
                    Destroy(entry.spriteRoot);
                }
            }
            mList.Clear();
        }

        void Update()
        {
            // Real time since startup, so popups keep animating even when the game's time scale is
            // changed or set to zero.
            float now = Time.realtimeSinceStartup;
            int num = mList.Count;

            // Walks the list from the end so that Delete, which removes the current entry, does
            // not shift entries still to be visited.
            while (num > 0)
            {
                var entry = mList[--num];
                var period = now - entry.movementStart;

                AnimationCurve currOffsetCurve;
                AnimationCurve currScaleCurve;
                AnimationCurve currAlphaCurve;

                // Unknown effect types fall back to the normal curves.
                switch (entry.effectType)
                {
                    case FloatEffectType.CriticalHit:
                        currOffsetCurve = criticalOffsetCurve;
                        currScaleCurve = criticalScaleCurve;
                        currAlphaCurve = criticalAlphaCurve;
                        break;
                    case FloatEffectType.Aura:
                        currOffsetCurve = auraOffsetCurve;
                        currScaleCurve = auraScaleCurve;
                        currAlphaCurve = auraAlphaCurve;
                        break;
                    case FloatEffectType.Default:
                    default:
                        currOffsetCurve = normalOffsetCurve;
                        currScaleCurve = normalScaleCurve;
                        currAlphaCurve = normalAlphaCurve;
                        break;
                }

                // Offset uses time since the stay ended, so upward movement begins only after the
                // stay.
                entry.offset = currOffsetCurve.Evaluate(period);

                // Raises the anchor by the offset in world space, projects it into the main
                // camera's viewport, then maps that viewport point into the UI camera's world
                // space, with z flattened to 0.
                Vector3 tmp = Camera.main.WorldToViewportPoint(entry.targetPos + new Vector3(0, entry.offset, 0));
                Vector3 world = UICamera.mainCamera.ViewportToWorldPoint(tmp);
                entry.spriteRoot.transform.position = new Vector3(world.x, world.y, 0);

                // Scale and alpha use time since creation rather than since the stay ended, so
                // they play during the stay as well.
                float scaleRatio = currScaleCurve.Evaluate(now - entry.time);
                // Clamped to a small positive value so the root never gets zero scale while the
                // scale curve starts at 0.
                if (scaleRatio < 0.001f)
                {
                    scaleRatio = 0.001f;
                }
                entry.spriteRoot.transform.localScale = new Vector3(scaleRatio, scaleRatio, scaleRatio);

                // Only UISprite components under the root receive the alpha.
                foreach (var sp in entry.spriteRoot.GetComponentsInChildren<UISprite>())
                {
                    float alpha = currAlphaCurve.Evaluate(now - entry.time);
                    sp.alpha = alpha;
                }

                // Removal is measured from the movement start, so the whole life is stay plus
                // period; e.g. stay 0.5 with a 3 second period lasts 3.5 seconds.
                if (period > entry.totalPeriod)
                {
                    Delete(entry);
                }
            }
        }

        /// <summary>
        /// The text is the absolute value of num and isAddHp alone picks green over red, e.g. -25
        /// with isAddHp false shows a red 25. A critical hit uses the critical curves and period
        /// and, if spriteCriticalHit is set, adds a copy of it left of the number.
        /// </summary>
        public void Add(int num, GameObject goLabelNum, bool criticalHit, float stayDuration, Transform target, bool isAddHp)
        {
            if (!this.enabled)
            {
                return;
            }

            Entry entry = createEntry(string.Format("HpNumbers({0})", num));
            entry.effectType = criticalHit ? FloatEffectType.CriticalHit : FloatEffectType.Default;
            entry.totalPeriod = criticalHit ? criticalPeriod : normalPeriod;
            entry.stay = stayDuration;
            // The target's position is read once here, so the popup stays anchored where the
            // target was at the time of the call.
            entry.targetPos = target.position;

            Color color = isAddHp ? Color.green : Color.red;
            // The template is cloned and then activated, so the template itself can be kept
            // inactive.
            GameObject tempNum = GameObject.Instantiate(goLabelNum) as GameObject;
            UILabel label = tempNum.GetComponent<UILabel>();
            label.color = color;
            label.text = Mathf.Abs(num).ToString();
            tempNum.SetActive(true);

            CommonUtils.SetParent(tempNum, entry.spriteRoot.transform);

            if (criticalHit && spriteCriticalHit != null)
            {
                GameObject tempSprite = GameObject.Instantiate(spriteCriticalHit) as GameObject;
                tempSprite.SetActive(true);
                tempSprite.transform.parent = entry.spriteRoot.transform;
                tempSprite.transform.localScale = spriteCriticalHit.transform.localScale;

                // Shifts the marker left by half the combined widths; e.g. a 60-wide marker and a
                // 40-wide number give offset_x = -50 from the template's local position.
                int numWidth = label.width;
                float offset_x = -(criticalSpriteWidth + numWidth) / 2;

                tempSprite.transform.localPosition = spriteCriticalHit.transform.localPosition + new Vector3(offset_x, 0, 0);
            }
        }

        /// <summary>
        /// Like Add without the critical case: red text on the normal curves, plus an optional
        /// effect sprite placed left of the number.
        /// </summary>
        public void AddEffectAndNumSprite(int num, GameObject goLabelNum, GameObject effectSpirte, float stayDuration, Transform target)
        {
            if (!this.enabled)
            {
                return;
            }

            Entry entry = createEntry(string.Format("HpNumbers({0})", num));
            entry.totalPeriod = normalPeriod;
            entry.stay = stayDuration;
            entry.targetPos = target.position;
            entry.effectType = FloatEffectType.Default;

            GameObject tempNum = GameObject.Instantiate(goLabelNum) as GameObject;
            UILabel label = tempNum.GetComponent<UILabel>();
            label.color = Color.red;
            label.text = Mathf.Abs(num).ToString();
            tempNum.SetActive(true);

            CommonUtils.SetParent(tempNum, entry.spriteRoot.transform);

            // Width comes from the first UISprite under the effect template, inactive ones
            // included, so a given template must contain one.
            float effectWidth = effectSpirte != null ? effectSpirte.GetComponentsInChildren<UISprite>(true)[0].width : 0;
            if (effectSpirte != null)
            {
                GameObject tempSprite = GameObject.Instantiate(effectSpirte) as GameObject;
                tempSprite.SetActive(true);
                tempSprite.transform.parent = entry.spriteRoot.transform;
                tempSprite.transform.localScale = effectSpirte.transform.localScale;

                int numWidth = label.width;
                float offset_x = -(effectWidth + numWidth) / 2;

                tempSprite.transform.localPosition = effectSpirte.transform.localPosition + new Vector3(offset_x, 0, 0);
            }
        }

        /// <summary>
        /// Shows a copy of any prefab with no stay; Aura selects the aura period and any other type
        /// the normal period, while Update picks curves by the same type. The copy takes
        /// spriteCriticalHit's scale, so that field must be set.
        /// </summary>
        public void AddFloatInfo(GameObject goFloat, Vector3 targetPos, FloatEffectType effectType)
        {
            if (!this.enabled)
            {
                return;
            }

            Entry entry = createEntry(goFloat.name);
            entry.totalPeriod = effectType == FloatEffectType.Aura ? auraPeriod : normalPeriod;
            entry.stay = 0;
            entry.targetPos = targetPos;
            entry.effectType = effectType;

            GameObject tempSprite = GameObject.Instantiate(goFloat) as GameObject;
            tempSprite.SetActive(true);

            tempSprite.transform.parent = entry.spriteRoot.transform;
            tempSprite.transform.localScale = spriteCriticalHit.transform.localScale;

            tempSprite.transform.localPosition = new Vector3(0, 0, 0);
        }

        /// <summary>
        /// Each popup gets its own root on the CustomUI layer under this object, so Update can
        /// move, scale and fade it as one unit.
        /// </summary>
        private Entry createEntry(string name)
        {
            Entry entry = new Entry();
            entry.time = Time.realtimeSinceStartup;

            entry.spriteRoot = new GameObject();
            entry.spriteRoot.layer = LayerMask.NameToLayer("CustomUI");
            entry.spriteRoot.name = name;
            entry.spriteRoot.transform.parent = this.gameObject.transform;
            entry.spriteRoot.transform.localScale = Vector3.one;

            mList.Add(entry);

            return entry;
        }

        /// <summary>
        /// Removes before destroying so the entry is no longer visited; Update calls this on the
        /// entry it is processing, which its backward walk allows.
        /// </summary>
        private void Delete(Entry ent)
        {
            mList.Remove(ent);
            Destroy(ent.spriteRoot);
        }
    }
}
