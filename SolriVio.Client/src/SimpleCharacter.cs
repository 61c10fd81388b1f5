/*
 * Tracks a character's identity, appearance value, honor level and transform, and announces
 * changes through events. Each constructor chains down to the single-argument one, so every
 * instance is registered with UIDUTIL under its UID as soon as it is built. Dispose unregisters
 * it, so each constructed character should be disposed once it is no longer in use.
 */
using SolriVio.Base;

namespace SolriVio.Client
{
    public class SimpleCharacter : IUniqueID, System.IDisposable
    {
        public string UID { get; private set; }
        public string Name { get; protected set; }
        public uint Surface { get; protected set; }
        public uint HonorLv { get; protected set; }

        /// <summary>
        /// Position and Direction have private setters, so outside code can change them only
        /// through UpdateTransform, which also raises OnTransformChanged.
        /// </summary>
        public Vector3 Position { get; private set; }
        public Vector4 Direction { get; private set; }
        public int Speed { get; protected set; }

        public event System.Action<SimpleCharacter> OnTransformChanged = null;
        public event System.Action<SimpleCharacter> OnSurfaceChanged = null;

        public SimpleCharacter(string uid)
        {
            this.UID = uid;
            this.Position = new Vector3();
            this.Direction = new Vector4();
            this.Speed = 0;

            // This registration runs for every constructor, because the other two chain back to
            // this one.
            UIDUTIL.Instance.AddUIDObject(this);
        }

        public SimpleCharacter(string uid, string name, uint surface, uint honorLv) : this(uid)
        {
            this.Surface = surface;
            this.Name = name;
            this.HonorLv = honorLv;
        }

        public SimpleCharacter(string uid, string name, uint surface, uint honorLv, float posX, float posY, float posZ, float rotX, float rotY, float rotZ, float rotW) : this(uid, name, surface, honorLv)
        {
            this.Position = new Vector3(posX, posY, posZ);
            this.Direction = new Vector4(rotX, rotY, rotZ, rotW);
        }

        /// <summary>
        /// Both vectors are replaced before the event fires, so subscribers read the new position
        /// and rotation together.
        /// </summary>
        public void UpdateTransform(float posX, float posY, float posZ, float rotX, float rotY, float rotZ, float rotW)
        {
            this.Position = new Vector3(posX, posY, posZ);
            this.Direction = new Vector4(rotX, rotY, rotZ, rotW);

            if (this.OnTransformChanged != null)
            {
                this.OnTransformChanged(this);
            }
        }

        public void UpdateSurface(uint surface)
        {
            this.Surface = surface;

            if (this.OnSurfaceChanged != null)
            {
                this.OnSurfaceChanged(this);
            }
        }

        /// <summary>
        /// Dispose clears OnTransformChanged subscribers and removes the character from UIDUTIL.
        /// </summary>
        public virtual void Dispose()
        {
            this.OnTransformChanged = null;

            UIDUTIL.Instance.RemoveUIDObject(this);
        }
    }
}
