/*
 * Moves workers between the two path points announced for this portal, one worker at a time. Once
 * the path service is ready, it fetches the points, makes the nearer one current, pairs each point
 * with an entry position and moves itself to the current point's anchor. A mover arriving here
 * whose next point is the opposite one is paused, has that point skipped and is queued. OnUpdate
 * starts one transport while WAITING; the transport fades the worker out, moves it, fades it in
 * and unpauses it before returning to WAITING.
 */
using System.Collections;
using System.Collections.Generic;
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Classes
{
    public class PortalEntity : MapEntity
    {
        public struct sWaitingData
        {
            public WorkerEntity worker;
            public PathPoint point;
        };

        public enum eState
        {
            WAITING,
            MOVING
        }

        private PathPoint[] attachedPoints;
        public PathPoint currentPoint;
        private Vector3[] anchorPositions;

        public float speed = 2.0f;

        Queue<sWaitingData> queue = new Queue<sWaitingData>();

        /// <summary>
        /// Starts as WAITING, the enum's default value, so the first queued worker is picked up
        /// without any setup.
        /// </summary>
        private eState currentState;

        public override void Awake()
        {
            base.Awake();

        }

        public override void OnSceneLoaded()
        {
            base.OnSceneLoaded();
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            StartCoroutine(_Init());
        }

        IEnumerator _Init()
        {
            PathService service = uFrame.Kernel.uFrameKernel.Container.Resolve<PathService>();
            // Polls once per frame until the path service reports ready.
            while (!service.IsReady())
            {
                yield return null;
            }

            var cmd = new RequestAnnouncedPointsCmd() { target = this.gameObject };
            Publish(cmd);
            // The result is read right after publishing and is indexed as holding at least two
            // points.
            attachedPoints = cmd.result;

            if (Vector2.Distance(attachedPoints[0].transform.position, transform.position) < Vector2.Distance(attachedPoints[1].transform.position, transform.position))
            {
                currentPoint = attachedPoints[0];
            }
            else
            {
                currentPoint = attachedPoints[1];
            }

            // Entry point 0 goes to whichever attached point is closer to it, so
            // anchorPositions[i] belongs to attachedPoints[i].
            if (Vector2.Distance(GetEntryPoint(0), attachedPoints[0].transform.position) < Vector2.Distance(GetEntryPoint(0), attachedPoints[1].transform.position))
            {
                anchorPositions = new[] { GetEntryPoint(0), GetEntryPoint(1) };
            }
            else
            {
                anchorPositions = new[] { GetEntryPoint(1), GetEntryPoint(0) };
            }

            AlignAnchor();
        }

        public void AlignAnchor()
        {
            transform.position = GetPositionForPoint(currentPoint);

        }

        public Vector3 GetPositionForPoint(PathPoint point)
        {
            // Finds the point's index in attachedPoints and returns the anchor paired with it in
            // _Init.
            return anchorPositions[System.Array.IndexOf(attachedPoints, point)];

        }

        public PathPoint GetOppositePoint(PathPoint point)
        {

            // Any point other than attachedPoints[0], including one not attached here, yields
            // attachedPoints[0].
            return attachedPoints[0] == point ? attachedPoints[1] : attachedPoints[0];
        }

        public void OnPathCompleted(Hashtable data)
        {
            Mover mover = data["mover"] as Mover;
            PathPoint point = data["point"] as PathPoint;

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

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (currentState == eState.WAITING)
            {
                if (queue.Count > 0)
                {
                    currentState = eState.MOVING;


                    StartCoroutine(_Transport(queue.Dequeue()));
                }
            }
        }

        IEnumerator _Transport(sWaitingData waitingData)
        {
            SoundManager.GetInstance().PlaySound("portal_in");
            float t = 1.0f;

            while (t > 0.0f)
            {
                // Alpha falls by three per second, so fading from 1 to 0 takes about a third of a
                // second; the fade-in below mirrors it.
                t -= Time.deltaTime * 3.0f;
                t = Mathf.Clamp01(t);

                waitingData.worker.SetAlpha(t);

                yield return null;
            }


            // The worker lands on the point opposite the one it arrived at, and waits one frame
            // before fading back in.
            waitingData.worker.transform.position = GetOppositePoint(waitingData.point).transform.position;
            yield return null;

            t = 0.0f;

            while (t < 1.0f)
            {
                t += Time.deltaTime * 3.0f;
                t = Mathf.Clamp01(t);

                waitingData.worker.SetAlpha(t);

                yield return null;
            }

            waitingData.worker.mover.TogglePause(false);
            currentState = eState.WAITING;
        }


    }
}
