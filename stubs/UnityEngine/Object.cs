// Stand-in for the Unity engine (plain replacement written from the callers' use): the base of every engine
// object. A destroyed object compares equal to null, as scripts expect; Destroy takes effect at the end of the
// frame, DestroyImmediate at once; Instantiate copies a hierarchy (see Cloner.cs).
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name;
        internal bool m_Destroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public HideFlags hideFlags { get; set; }

        internal static bool IsNull(Object o)
        {
            return o is null || o.m_Destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o is null && other != null)
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            // The hash comes from reference identity. Unity's Object.GetHashCode returns the
            // instance ID, which this stub does not have.
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", name, GetType().FullName);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                Engine.ScheduleDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                Engine.DestroyNow(obj);
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.FindObjectOfType(typeof(T)) as T;
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, position, rotation);
        }
    }
}
