/*
 * Manages numbered task markers and short-lived refusal markers, both taken from the pool. Show
 * adds or updates the single marker for a target and renumbers all markers by list order. Hide
 * releases that marker and renumbers the rest. Refusal markers are kept apart: each ShowError adds
 * one, and Update releases those whose own IsNeedRelease reports true.
 */
using System.Collections.Generic;
using GartaLin.Classes;
using uFrame.Kernel;
using UniRx;
using UnityEngine;

namespace GartaLin.Services
{
    /// <summary>
    /// The markers over ordered targets: a normal or queued marker numbered in the order shown, and
    /// a short-lived "no" marker over a target that refused an order.
    /// </summary>
    public class TaskMarkerService : SystemServiceMonoBehavior
    {
        public TaskMarkerEntity original;
        public TaskMarkerNoEntity originalError;

        [Inject] public PoolService poolService;

        private List<TaskMarkerEntity> markers = new List<TaskMarkerEntity>();
        private List<TaskMarkerNoEntity> errorMarkers = new List<TaskMarkerNoEntity>();

        public override void Setup()
        {
            base.Setup();

            // Two marker copies and one refusal copy are made ahead, and more are created on
            // demand.
            poolService.Register(original, 2);
            poolService.Register(originalError, 1);

            this.OnEvent<ShowTaskMarkerCmd>().Subscribe(x => Show(x.target, x.isNormal));
            this.OnEvent<HideTaskMarkerCmd>().Subscribe(x => Hide(x.target));
            this.OnEvent<ShowTaskMarkerErrorCmd>().Subscribe(x => ShowError(x.target));
        }

        public bool HaveMarker(ITaskTarget target)
        {
            return GetMarker(target) != null;
        }

        public void Show(ITaskTarget target, bool isNormal)
        {
            if (target == null) return;
            TaskMarkerEntity marker = GetMarker(target);
            // Only a new marker is added to the list. A repeat Show moves the existing marker and
            // changes its kind.
            if (marker == null)
            {
                marker = poolService.Fetch(original.GetPoolName()) as TaskMarkerEntity;
                marker.target = target;
                markers.Add(marker);
            }
            // Offset one unit along negative z from the target's marker point.
            marker.transform.position = target.GetTaskMarkerPosition() + Vector3.back;
            marker.SetNormal(isNormal);
            UpdateIndices();
        }

        public void Hide(ITaskTarget target)
        {
            TaskMarkerEntity marker = GetMarker(target);
            if (marker == null) return;
            markers.Remove(marker);
            poolService.Release(marker);
            UpdateIndices();
        }

        public void ShowError(ITaskTarget target)
        {
            // There is no check for an existing refusal marker, so each call adds another.
            if (target == null) return;
            TaskMarkerNoEntity marker = poolService.Fetch(originalError.GetPoolName()) as TaskMarkerNoEntity;
            marker.target = target;
            marker.transform.position = target.GetTaskMarkerPosition() + Vector3.back;
            errorMarkers.Add(marker);
        }

        public void Update()
        {
            // Walks backwards so that RemoveAt doesn't shift an unchecked entry into the current
            // index.
            for (int i = errorMarkers.Count - 1; i >= 0; i--)
            {
                if (errorMarkers[i].IsNeedRelease())
                {
                    poolService.Release(errorMarkers[i]);
                    errorMarkers.RemoveAt(i);
                }
            }
        }

        private TaskMarkerEntity GetMarker(ITaskTarget target)
        {
            return markers.Find(x => x.target == target);
        }

        private void UpdateIndices()
        {
            for (int i = 0; i < markers.Count; i++)
            {
                // A lone marker gets index 0. With several, each gets its list position plus one.
                // Example: three markers get 1, 2 and 3; hiding the second leaves the others at 1
                // and 2.
                markers[i].SetIndex(markers.Count > 1 ? i + 1 : 0);
            }
        }
    }
}
