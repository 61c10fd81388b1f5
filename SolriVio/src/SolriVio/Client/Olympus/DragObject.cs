using System;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Forwards NGUI-style input callbacks (OnPress, OnDrag, OnDragOver, OnDragOut, OnClick) to C#
    /// events so listeners can subscribe without a component of their own on this object.
    /// </summary>
    public class DragObject : MonoBehaviour
    {
        /// <summary>
        /// Event press.
        /// </summary>
        public event Action<bool, GameObject> OnPressed;

        /// <summary>
        /// Event drag.
        /// </summary>
        public event Action<Vector2, GameObject> OnDragged;

        /// <summary>
        /// Event drag over.
        /// </summary>
        public event Action<GameObject, GameObject> OnDraggedOver;

        /// <summary>
        /// Event drag out.
        /// </summary>
        public event Action<GameObject, GameObject> OnDraggedOut;

        /// <summary>
        /// Event click.
        /// </summary>
        public event Action<GameObject> OnClicked;

        /// <summary>
        /// Use with OnPress();
        /// </summary>
        /// <param name="pressed">If set to <c>true</c> pressed.</param>
        public void OnPress(bool pressed)
        {
            // Passes this object as the sender so one handler can serve many DragObject instances.
            Press(pressed, this.gameObject);
        }

        /// <summary>
        /// Use with OnDrag().
        /// </summary>
        /// <param name="delta">Delta.</param>
        public void OnDrag(Vector2 delta)
        {
            Drag(delta, this.gameObject);
        }

        /// <summary>
        /// Use with OnDragOver()
        /// </summary>
        /// <param name="draggedObject">Dragged object.</param>
        public void OnDragOver(GameObject draggedObject)
        {
            // The first argument is the object being dragged; the second is this object, the one
            // it is over.
            DragOver(draggedObject, this.gameObject);
        }

        /// <summary>
        /// Use with OnDragOut().
        /// </summary>
        /// <param name="draggedObject">Dragged object.</param>
        public void OnDragOut(GameObject draggedObject)
        {
            DragOut(draggedObject, this.gameObject);
        }

        /// <summary>
        /// Use with OnClick().
        /// </summary>
        public void OnClick()
        {
            Click(this.gameObject);
        }

        /// <summary>
        /// Raises the press event.
        /// </summary>
        /// <param name="pressed">If set to <c>true</c> pressed.</param>
        /// <param name="go">Go.</param>
        public void Press(bool pressed, GameObject go)
        {
            // The null check keeps an unsubscribed event from throwing; handlers run synchronously
            // in subscription order.
            if (this.OnPressed != null)
                this.OnPressed(pressed, go);
        }

        /// <summary>
        /// Raises the drag event.
        /// </summary>
        /// <param name="delta">Delta.</param>
        /// <param name="go">Go.</param>
        public void Drag(Vector2 delta, GameObject go)
        {
            if (this.OnDragged != null)
                this.OnDragged(delta, go);
        }

        /// <summary>
        /// Raises the drag over event.
        /// </summary>
        /// <param name="draggedObject">Dragged object.</param>
        /// <param name="go">Go.</param>
        public void DragOver(GameObject draggedObject, GameObject go)
        {
            if (this.OnDraggedOver != null)
                this.OnDraggedOver(draggedObject, go);
        }

        /// <summary>
        /// Raises the drag out event.
        /// </summary>
        /// <param name="draggedObject">Dragged object.</param>
        /// <param name="go">Go.</param>
        public void DragOut(GameObject draggedObject, GameObject go)
        {
            if (this.OnDraggedOut != null)
                this.OnDraggedOut(draggedObject, go);
        }

        /// <summary>
        /// Raises the click event.
        /// </summary>
        /// <param name="go">Go.</param>
        public void Click(GameObject go)
        {
            if (this.OnClicked != null)
                this.OnClicked(go);
        }

        /// <summary>
        /// Lets callers check for a listener before choosing to route input here.
        /// </summary>
        public bool IsOnPressedObserved
        {
            get
            {
                return this.OnPressed != null;
            }
        }

        public bool IsOnDraggedObserved
        {
            get
            {
                return this.OnDragged != null;
            }
        }

        public bool IsOnDraggedOverObserved
        {
            get
            {
                return this.OnDraggedOver != null;
            }
        }

        public bool IsOnDraggedOutObserved
        {
            get
            {
                return this.OnDraggedOut != null;
            }
        }

        public bool IsOnClickedObserved
        {
            get
            {
                return this.OnClicked != null;
            }
        }
    }
}
