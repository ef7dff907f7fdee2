/*
 * Turns single-touch input into game callbacks and events for 2D scene objects, with a stack of
 * named input frames that decides who owns input. Update only dispatches touches while no frame is
 * pushed. A quick tap publishes a hit or empty event. A touch held still for half a second moves
 * hover focus and sends enter and exit messages. Push and Pop publish PauseEvent as frames come
 * and go. GetInputDown and GetIsInputDown let the code owning the top frame poll touches.
 * GetObjectUnderMouse resolves hits through UI blockers, a point cast, a circle cast and
 * ProxyCollider redirection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using uFrame.Kernel;
using uFrame.MVVM.ViewModels;
using uFrame.MVVM.Views;
using uFrame.MVVM.Services;
using RSG;
using UniRx;
using uFrame.MVVM;
using uFrame.Serialization;
using GartaLin.Components;
using GartaLin.ECS.Components;
using UnityEngine.EventSystems;

namespace GartaLin
{
    public class PauseEvent
    {
        /// <summary>
        /// True when Push stacks a frame that pauses play, false when Pop leaves no pausing frame
        /// on top.
        /// </summary>
        public bool isPaused;
    }

    public class InputHitEmptyEvent
    {
        /// <summary>
        /// Left unset by Update, which publishes this event with only inputType filled.
        /// </summary>
        public GameObject gameObject;
        public eInputType inputType;
    }

    public class InputHitObjectEvent
    {
        public GameObject gameObject;
        public eInputType inputType;
    }

    public class InputService : SystemServiceMonoBehavior
    {
        /// <summary>
        /// Named input frames, with the top one owning input; while any frame is stacked, Update
        /// sends no touch messages or hit events.
        /// </summary>
        private Stack<string> frameStack = new Stack<string>();
        private float noInputTimeout;

        /// <summary>
        /// Object the current long press is focused on; it gets OnInputExit when focus moves or a
        /// long press ends.
        /// </summary>
        GameObject currentObject;
        /// <summary>
        /// When set, only this object may receive touch messages and hit events; null lets every
        /// object through.
        /// </summary>
        public GameObject filter;

        /// <summary>
        /// Time.time of the latest touch Began, used to split taps (up to 0.5 s) from long presses.
        /// </summary>
        float _touchTime;
        /// <summary>
        /// Set once a held touch has been evaluated for focus, so the focus check runs at most once
        /// per touch.
        /// </summary>
        bool _touchProcessed;

        public override void Setup()
        {
            base.Setup();
            frameStack.Clear();
        }

        public string GetCurrentFrame()
        {
            // Returns null both when the stack is empty and when a null frame was pushed on top.
            if (frameStack.Count > 0)
                return frameStack.Peek();

            return null;
        }

        public void Push(string frame)
        {
            frameStack.Push(frame);

            // Every non-null frame except the two win frames pauses play; pushing "dialogue"
            // publishes isPaused true, pushing "ui-win" publishes nothing.
            if (frame != "ui-win" && frame != "ui-win-panel" && frame != null)
            {
                uFrameKernel.Instance.Publish(new PauseEvent() { isPaused = true });
            }
        }

        public void Pop()
        {
            if (frameStack.Count > 0)
                frameStack.Pop();

            // Unpauses only when the new top is empty, null or a win frame; popping "dialogue" off
            // ["pre-win", "dialogue"] leaves "pre-win" and publishes nothing.
            if (GetCurrentFrame() == null || GetCurrentFrame() == "ui-win" || GetCurrentFrame() == "ui-win-panel")
            {
                uFrameKernel.Instance.Publish(new PauseEvent() { isPaused = false });
            }
        }

        public bool GetInputDown(string frame = null, eInputType inputType = eInputType.NORMAL)
        {
            // A caller gets input only when it names the top frame, or passes null while no frame
            // is stacked; with ["dialogue"] stacked, GetInputDown() is false and
            // GetInputDown("dialogue") checks the touch.
            if (frameStack.Count == 0 && frame == null ||
                frameStack.Count > 0 && frame == frameStack.Peek())
            {
                // True only on the frame the first touch begins, and only for the NORMAL input
                // type.
                return Input.touchCount > 0 && inputType == eInputType.NORMAL && Input.touches[0].phase == TouchPhase.Began;
            }

            return false;
        }

        public bool GetIsInputDown(string frame = null, eInputType inputType = eInputType.NORMAL)
        {
            if (frameStack.Count == 0 && frame == null ||
               frameStack.Count > 0 && frame == frameStack.Peek())
            {
                // Unlike GetInputDown, stays true for every frame the touch lasts.
                return Input.touchCount > 0 && inputType == eInputType.NORMAL;
            }

            return false;
        }

        public Vector3 GetPointerPosition()
        {
            // Converts the first touch to world space and flattens z onto the 2D plane.
            if (Input.touchCount > 0)
            {
                var pos = Camera.main.ScreenToWorldPoint(Input.touches[0].position);
                pos.z = 0.0f;
                return pos;
            }
            else
                return Vector3.left * 10000.0f;
        }

        public bool IsObjectAllowed(GameObject obj)
        {
            // Gates every touch message and hit event in Update.
            return filter == null || filter == obj;
        }

        public void Update()
        {
            // Only the first touch is read, and nothing is dispatched while an input frame is
            // stacked.
            if (uFrameKernel.IsKernelLoaded && Input.touches.Length > 0 && frameStack.Count == 0)
            {
                var touch = Input.touches[0];
                if (touch.phase == TouchPhase.Began)
                {
                    // A new touch resets the once-per-touch focus check and starts the tap timer.
                    _touchProcessed = false;
                    _touchTime = Time.time;

                    var go = GetObjectUnderMouse();
                    if (go != null && IsObjectAllowed(go))
                    {
                        go.SendMessage("OnTouchDown", SendMessageOptions.DontRequireReceiver);
                    }
                }

                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    // Tap rule: a touch that begins at t = 2.0 and ends at t = 2.3 is a tap; one
                    // that ends at t = 2.7 is treated as the end of a long press.
                    if (Time.time - _touchTime <= 0.5f)
                    {
                        var go = GetObjectUnderMouse();

                        if (go != null && IsObjectAllowed(go))
                        {
                            Publish(new InputHitObjectEvent() { gameObject = go, inputType = eInputType.NORMAL });
                            go.SendMessage("OnInputDown", SendMessageOptions.DontRequireReceiver);
                        }
                        else
                        {
                            Publish(new InputHitEmptyEvent() { inputType = eInputType.NORMAL });
                        }
                    }
                    else
                    {
                        // A long press ends by dropping focus, so the focused object gets
                        // OnInputExit and no hit event is published.
                        if (currentObject != null)
                        {
                            currentObject.SendMessage("OnInputExit", SendMessageOptions.DontRequireReceiver);
                            currentObject = null;
                        }
                    }
                }
                else if (touch.phase != TouchPhase.Moved)
                {
                    // Reached for stationary touches; a finger that keeps moving never triggers
                    // the focus check.
                    if (touch.phase != TouchPhase.Began)
                    {
                        // A touch that began at t = 2.0 and is still held at t = 2.6 is evaluated
                        // here once; _touchProcessed blocks later frames of the same touch.
                        if (Time.time - _touchTime >= 0.5f && _touchProcessed == false)
                        {
                            GameObject go = null;

                            if (frameStack.Count == 0) go = GetObjectUnderMouse();

                            if (go != currentObject)
                            {
                                if (currentObject != null)
                                {
                                    currentObject.SendMessage("OnInputExit", SendMessageOptions.DontRequireReceiver);
                                }

                                // Focus is stored even when the filter rejects the object, so the
                                // rejected object still gets OnInputExit later, but never
                                // OnInputEnter.
                                currentObject = go;

                                if (currentObject != null && IsObjectAllowed(currentObject))
                                {
                                    currentObject.SendMessage("OnInputEnter", SendMessageOptions.DontRequireReceiver);
                                }
                            }

                            _touchProcessed = true;
                        }
                    }
                }

            }



        }

        public GameObject GetObjectUnder(Vector3 position)
        {
            if (Camera.main != null)
            {
                // A zero direction with zero distance makes the cast a point test at position,
                // returning whatever 2D collider contains it.
                var raycastHit = Physics2D.Raycast(position, Vector2.zero, 0.0f);
                if (raycastHit != null && raycastHit.transform != null)
                {
                    var proxy = raycastHit.transform.gameObject.GetComponent<ProxyCollider>();
                    // A ProxyCollider stands in for another object, so the hit is reported as the
                    // proxy's parent.
                    if (proxy != null)
                    {
                        return proxy.parent;
                    }
                    else
                    {
                        return raycastHit.transform.gameObject;
                    }
                }
            }

            return null;
        }

        public GameObject GetObjectUnderMouse()
        {
            if (Camera.main != null)
            {
                PointerEventData pointer = new PointerEventData(EventSystem.current);
                pointer.position = Input.mousePosition;
                List<RaycastResult> raycastResults = new List<RaycastResult>();
                EventSystem.current.RaycastAll(pointer, raycastResults);
                for (int i = 0; i < raycastResults.Count; i++)
                {
                    RaycastResult hit = raycastResults[i];
                    // Any UI element tagged "RaycastBlock" under the pointer hides all scene
                    // objects behind it.
                    if (hit.gameObject.CompareTag("RaycastBlock"))
                        return null;
                }

                var mousePosition = Vector3.zero;

                // Without a touch there is nothing to resolve; the touch position is kept for the
                // circle cast below.
                if (Input.touchCount > 0)
                {
                    mousePosition = Input.touches[0].position;
                }
                else
                    return null;

                // An exact point test comes first, so a collider directly under the pointer beats
                // nearby ones.
                var raycastHit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 0.0f);
                if (raycastHit != null && raycastHit.transform != null)
                {
                    var proxy = raycastHit.transform.gameObject.GetComponent<ProxyCollider>();
                    if (proxy != null)
                    {
                        return proxy.parent;
                    }
                    else
                    {
                        return raycastHit.transform.gameObject;
                    }
                }

                // Fallback for near misses: a circle of radius 0.5 world units catches colliders
                // just beside the touch.
                raycastHit = Physics2D.CircleCast(Camera.main.ScreenToWorldPoint(mousePosition), 0.5f, Vector2.zero, 0.0f);
                if (raycastHit != null && raycastHit.transform != null)
                {
                    var proxy = raycastHit.transform.gameObject.GetComponent<ProxyCollider>();
                    if (proxy != null)
                    {
                        return proxy.parent;
                    }
                    else
                    {
                        return raycastHit.transform.gameObject;
                    }
                }
            }

            return null;
        }
    }
}
