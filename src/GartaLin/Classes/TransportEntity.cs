/*
 * Ferries workers between the two path points it is attached to. After the kernel loads, _Init
 * waits for PathService, fetches the points, docks at the nearer one, and pairs each point with
 * the nearer of two entry positions. OnPathCompleted pauses and queues any worker about to cross
 * to the opposite point. OnUpdate starts one ride at a time while WAITING. _Transport sails to the
 * worker's side, carries it as a child, drops it on the far point and resumes its mover.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using uFrame.Kernel;

namespace GartaLin.Classes
{
    public class TransportEntity : MapEntity {

        public enum eState
        {
            WAITING,
            MOVING,
        }

        public struct sWaitingData
        {
            public WorkerEntity worker;
            public PathPoint point;
        }

        public float speed = 2f;
        /// <summary>
        /// The code indexes this array only at 0 and 1. anchorPositions uses the same indexes, so
        /// anchorPositions[i] is the dock for attachedPoints[i].
        /// </summary>
        private PathPoint[] attachedPoints;
        public PathPoint currentPoint;
        private Vector3[] anchorPositions;

        /// <summary>
        /// MOVING is set before the ride coroutine starts, which keeps a second ride from starting
        /// alongside it.
        /// </summary>
        private eState currentState = eState.WAITING;
        
        private Queue<sWaitingData> queue = new Queue<sWaitingData>();

        public override void Awake ()
        {
            base.Awake ();
        }

        public override void OnSceneLoaded ()
        {
            base.OnSceneLoaded ();
            
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            StartCoroutine(_Init());
        }

        private IEnumerator _Init()
        {
            PathService pathService = uFrame.Kernel.uFrameKernel.Container.Resolve<PathService>();

            while (!pathService.IsReady())
            {
                yield return null;
            }

            RequestAnnouncedPointsCmd cmd = new RequestAnnouncedPointsCmd()
            {
                target = this.gameObject,
            };
            
            Publish(cmd);

            attachedPoints = cmd.result;

            // The ferry starts at the nearer point. On an exact tie it picks point 1.
            if (Vector2.Distance(attachedPoints[0].transform.position, transform.position) 
                < Vector2.Distance(attachedPoints[1].transform.position, transform.position))
            {
                currentPoint = attachedPoints[0];
            }
            else
            {
                currentPoint = attachedPoints[1];
            }

            // Whichever entry point is nearer to point 0 becomes point 0's dock, and the other
            // belongs to point 1.
            if (Vector2.Distance(GetEntryPoint(0), attachedPoints[0].transform.position) 
                < Vector2.Distance(GetEntryPoint(0), attachedPoints[1].transform.position))
            {
                anchorPositions = new []{GetEntryPoint(0), GetEntryPoint(1)};
            }
            else
            {
                anchorPositions = new []{GetEntryPoint(1), GetEntryPoint(0)};
            }

            AlignAnchor();
        }

        public void AlignAnchor()
        {
            transform.position = GetPositionForPoint(currentPoint);
        }

        public Vector3 GetPositionForPoint(PathPoint point)
        {
            // The point must be one of the attached points; IndexOf returns -1 otherwise.
            return anchorPositions[Array.IndexOf(attachedPoints, point)];
        }

        public PathPoint GetOppositePoint(PathPoint point)
        {
            // Any point other than point 0, including one that is not attached, maps to point 0.
            return attachedPoints[0] == point ? attachedPoints[1] : attachedPoints[0];
        }

        public void OnPathCompleted(Hashtable data)
        {
            // The Hashtable must carry a Mover under "mover" and a PathPoint under "point".
            Mover mover = data["mover"] as Mover;
            PathPoint point = data["point"] as PathPoint;
            
            // Only movers whose next point is across the water are taken. The worker is paused and
            // that point skipped because the ferry delivers it there.
            if (mover.NextPointIs(GetOppositePoint(point)))
            {
                mover.TogglePause(true);
                mover.SkipPoint();
                queue.Enqueue(new sWaitingData()
                {
                    worker = mover.GetComponent<WorkerEntity>(),
                    point = point
                });
            }
        }

        public override void OnUpdate ()
        {
            base.OnUpdate ();

            if (currentState == eState.WAITING)
            {
                if (queue.Count > 0)
                {
                    currentState = eState.MOVING;
                    StartCoroutine(_Transport(queue.Dequeue()));
                }
            }
        }

        private IEnumerator _Transport(sWaitingData waitingData)
        {
            yield return StartCoroutine(_MoveTo(GetPositionForPoint(waitingData.point)));

            // The worker's parent is saved so it can be restored after the ride.
            Transform defaultTransform = waitingData.worker.transform.parent;

            waitingData.worker.transform.SetParent(transform);
            // The worker snaps to the ferry's origin and moves with it as a child.
            waitingData.worker.transform.localPosition = Vector3.zero;

            yield return StartCoroutine(_MoveTo(GetPositionForPoint(GetOppositePoint(waitingData.point))));
            
            waitingData.worker.transform.SetParent(defaultTransform);
            // The worker is placed on the opposite path point itself, not on the ferry's dock
            // position.
            waitingData.worker.transform.position = GetOppositePoint(waitingData.point).transform.position;
            
            waitingData.worker.mover.TogglePause(false);

            // Returning to WAITING lets the next queued worker board on a later update.
            currentState = eState.WAITING;
        }

        private IEnumerator _MoveTo(Vector3 position)
        {
            // Vector2 distance ignores z, and the loop stops within 0.01 units. MoveTowards never
            // overshoots; at speed 2 and 60 fps each step is about 0.033.
            while (Vector2.Distance(transform.position, position) > 0.01f)
            {
                transform.position = Vector3.MoveTowards(transform.position, position, speed * Time.deltaTime);
                yield return null;
            }
        }
    }
}
