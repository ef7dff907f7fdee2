using System.Collections;
using System.Collections.Generic;
using GartaLin.Classes;
using GartaLin.Classes.Goals;
using GartaLin.Components;
using UniRx;
using uFrame.IOC;
using uFrame.Kernel;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Services
{
    public class GoalUpdateAttentionCmd
    {

    }

    public class GoalEventCmd
    {
        public string ev;
        public object[] data;
    }

    class CreateGoalCmd : CommandSequencerAction
    {
        BaseGoal goal;
        GoalService service;

        public CreateGoalCmd(GoalService service, BaseGoal goal)
        {
            this.service = service;
            this.goal = goal;
        }

        public override bool Update()
        {
            UIGoalEntity uiGoal = service.poolService.Fetch(service.poolName) as UIGoalEntity;
            uiGoal.goal = goal;

            var gt = uiGoal.transform.localPosition;
            gt.z = 0;
            uiGoal.transform.localPosition = gt;
            uiGoal.transform.localScale = Vector3.one;

            service.currentUIGoals.Add(uiGoal);
            uiGoal.UpdateState();

            return true;
        }
    }

    class CreateGoalAnimatedCmd : CommandSequencerAction
    {
        BaseGoal goal;
        GoalService service;

        private bool completeFlag = false;
        private bool isCoroutineStarted;

        private float timeout = 0.5f;

        public CreateGoalAnimatedCmd(GoalService service, BaseGoal goal)
        {
            this.service = service;
            this.goal = goal;
        }

        public IEnumerator _ShowCoroutine()
        {
            UIGoalEntity uiGoal = service.poolService.Fetch(service.poolName) as UIGoalEntity;
            uiGoal.goal = goal;

            var gt = uiGoal.transform.localPosition;
            gt.z = 0;
            uiGoal.transform.localPosition = gt;
            uiGoal.transform.localScale = Vector3.one;

            service.currentUIGoals.Add(uiGoal);
            uiGoal.UpdateState();

            if (uiGoal != null)
            {
                CanvasGroup cg = uiGoal.GetComponent<CanvasGroup>();
                LayoutElement layoutElement = uiGoal.GetComponent<LayoutElement>();
                cg.alpha = 0;

                float t = 0;

                Canvas.ForceUpdateCanvases();

                float startSize = uiGoal.GetComponent<RectTransform>().sizeDelta.x;

                layoutElement.preferredWidth = 0;

                while (t < 1.0f)
                {
                    layoutElement.preferredWidth = Mathf.Lerp(0, startSize, t);
                    t += Time.deltaTime;
                    yield return null;
                }

                layoutElement.preferredWidth = -1;
                t = 0;

                while (t < 1.0f)
                {
                    cg.alpha = Mathf.Lerp(0, 1, t);
                    t += Time.deltaTime;
                    yield return null;
                }

                cg.alpha = 1;

                completeFlag = true;
            }

            yield return null;
        }

        public override bool Update()
        {
            timeout -= Time.deltaTime;

            if (timeout > 0)
            {
                return false;
            }

            if (!isCoroutineStarted)
            {
                isCoroutineStarted = true;
                service.StartCoroutine(_ShowCoroutine());
            }

            return completeFlag;
        }
    }

    class RemoveGoalCmd : CommandSequencerAction
    {
        BaseGoal goal;
        GoalService service;

        private bool completeFlag = false;
        private bool isCoroutineStarted;

        private float timeout = 1.5f;

        public RemoveGoalCmd(GoalService service, BaseGoal goal)
        {
            this.service = service;
            this.goal = goal;
        }

        public IEnumerator _HideCoroutine()
        {
            UIGoalEntity uiGoal = service.GetUIGoalFor(goal);

            if (uiGoal != null)
            {
                CanvasGroup cg = uiGoal.GetComponent<CanvasGroup>();
                LayoutElement layoutElement = uiGoal.GetComponent<LayoutElement>();
                float t = 0;

                while (t < 1.0f)
                {
                    cg.alpha = Mathf.Lerp(1, 0, t);
                    t += Time.deltaTime;
                    yield return null;
                }

                float startSize = uiGoal.GetComponent<RectTransform>().sizeDelta.x;
                t = 0;

                while (t < 1.0f)
                {
                    layoutElement.preferredWidth = Mathf.Lerp(startSize, 0, t);
                    t += Time.deltaTime;
                    yield return null;
                }

                service.poolService.Release(uiGoal);
                service.currentUIGoals.Remove(uiGoal);

                layoutElement.preferredWidth = -1;
                cg.alpha = 1;

                completeFlag = true;
            }

            yield return null;
        }

        public override bool Update()
        {
            timeout -= Time.deltaTime;

            if (timeout > 0)
            {
                return false;
            }

            if (!isCoroutineStarted)
            {
                isCoroutineStarted = true;
                service.StartCoroutine(_HideCoroutine());
            }

            return completeFlag;
        }
    }
}
