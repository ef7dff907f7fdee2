/*
 * Ladder that links two path points and moves workers between them with a climbing animation.
 * After the path loads, it requests the points announced for it and keeps them. OnPathCompleted
 * uses those points, so it depends on OnPathLoaded having run. When a mover reaches one end and
 * its next point is the other end, the mover is paused and that point is skipped. A coroutine then
 * plays a climb clip chosen by direction, bag state and ladder mirroring, places the worker at the
 * up or down anchor, and resumes the mover.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using uFrame.Kernel;
using UniRx;
using UnityEngine;



namespace GartaLin.Classes {
    public class LadderEntity : ResourceRepairable {

        /// <summary>
        /// Filled from the request result; GetOppositePoint uses indices 0 and 1, so it needs at
        /// least two points.
        /// </summary>
        PathPoint[] attachedPoints;
        public GameObject downGameObject;
        public GameObject upGameObject;

        public override void OnPathLoaded() {
            base.OnPathLoaded();
            var pathService = uFrameKernel.Container.Resolve<PathService>();

            var request = new RequestAnnouncedPointsCmd {
                target = gameObject
            };

            Publish(request);

            attachedPoints = request.result;
        }

        /// <summary>
        /// Any point that is not the first, including one not on this ladder, returns the first
        /// point.
        /// </summary>
        public PathPoint GetOppositePoint(PathPoint point) {
            return attachedPoints[0] == point ? attachedPoints[1] : attachedPoints[0];
        }

        public void OnPathCompleted(Hashtable data) {
            var mover = data["mover"] as Mover;
            var reachedPoint = data["point"] as PathPoint;

            // Only a mover about to cross to the other end climbs; one that only touches this end
            // and heads elsewhere is left alone.
            if (mover.NextPointIs(GetOppositePoint(reachedPoint))) {
                mover.TogglePause(true);


                // The coroutine places the worker at the far end itself, so the mover must not
                // walk to that point.
                mover.SkipPoint();
                
                StartCoroutine(_MoveOnLadder(mover.GetComponent<WorkerEntity>(),GetOppositePoint(reachedPoint)));
            }
        }

        private IEnumerator _MoveOnLadder(WorkerEntity worker, PathPoint point) {

            worker.isOnLadder = true;
            worker.miscShadow.enabled = false;

            var currentLayer = 0;

            // Picks the animator layer with the highest weight; since ties use <=, a later layer
            // wins. With weights 1, 1, 0, layer 1 is chosen.
            var weight = float.MinValue;

            for (int i = 0; i < worker.mover.animator.layerCount; i++) {
                if (weight <= worker.mover.animator.GetLayerWeight(i)) {
                    weight = worker.mover.animator.GetLayerWeight(i);
                    currentLayer = i;
                }
            }

            // Without both ladder states on that layer, the worker waits 1.5 seconds and jumps
            // straight to the far point.
            if (worker.mover.animator.HasState(currentLayer, Animator.StringToHash("LadderUp")) && worker.mover.animator.HasState(currentLayer, Animator.StringToHash("LadderDown"))) {

                bool haveBag = worker.mover.animator.GetFloat("have_bag") > 0.01;

                var direction = (point.transform.position - worker.GetPosition());
                direction.Normalize();

                // A positive dot means the far point is above the worker, so the up clip plays and
                // the worker ends at the up anchor.
                var dot = Vector3.Dot(direction, Vector3.up);

                // A ladder mirrored by negative x scale uses the plain clips; an unmirrored one
                // uses the Flip variants.
                if (transform.localScale.x < 0) {
                    if (dot > 0) {
                        if (haveBag) {
                            worker.mover.animator.CrossFade("LadderBagUp", 0, currentLayer);
                        } else {
                            worker.mover.animator.CrossFade("LadderUp", 0, currentLayer);
                        }
                    } else {
                        if (haveBag) {
                            worker.mover.animator.CrossFade("LadderBagDown", 0, currentLayer);
                        } else {
                            worker.mover.animator.CrossFade("LadderDown", 0, currentLayer);
                        }
                    }
                } else {
                    if (dot > 0) {
                        if (haveBag) {
                            worker.mover.animator.CrossFade("LadderBagUpFlip", 0, currentLayer);
                        } else {
                            worker.mover.animator.CrossFade("LadderUpFlip", 0, currentLayer);
                        }
                    } else {
                        if (haveBag) {
                            worker.mover.animator.CrossFade("LadderBagDownFlip", 0, currentLayer);
                        } else {
                            worker.mover.animator.CrossFade("LadderDownFlip", 0, currentLayer);
                        }
                    }
                }

                // CrossFade switches state on a later frame, so this waits for a state tagged
                // ladder before reading normalizedTime.
                while (!worker.mover.animator.GetCurrentAnimatorStateInfo(currentLayer).IsTag("ladder")) {
                    yield return new WaitForEndOfFrame();
                }
                
                var needStop = true;
                
                while (needStop) {

                    var normTime = worker.mover.animator.GetCurrentAnimatorStateInfo(currentLayer).normalizedTime;
                    // normalizedTime reaches 1 when the climb clip has played through once.
                    if (normTime >= 1) {
                        needStop = false;

                        // The worker goes to the ladder's own up or down anchor, not to the path
                        // point.
                        worker.transform.position = dot > 0 ? upGameObject.transform.position : downGameObject.transform.position;

                        // The sprite is hidden for one frame after the move, then the mover
                        // resumes, Idle plays and the sprite is shown again.
                        worker.GetComponent<SpriteRenderer>().enabled = false;
                        yield return new WaitForEndOfFrame();

                        worker.mover.TogglePause(false);
                        worker.mover.animator.CrossFade("Idle", 0,currentLayer);
                        worker.GetComponent<SpriteRenderer>().enabled = true;
                    }
                    yield return new WaitForEndOfFrame();
                }
            } else {
                yield return new WaitForSeconds(1.5f);
                worker.transform.position = point.transform.position;
                worker.mover.TogglePause(false);
            }

            // Both branches end here, restoring the shadow and clearing the ladder flag.
            worker.miscShadow.enabled = true;
            worker.isOnLadder = false;
        }
    }
}
