/*
 * Defines the path messages and the service that answers them over the event bus. A caller fills
 * in from and to, and publishes the request. After Setup has located the scene's PathData,
 * PathService writes the outcome into the request's result field. When PathData is missing, the
 * scene has no paths, or an endpoint is null, each handler falls back to an empty Path, false, or
 * an empty array. Removing an object's links and the first loaded scene each lead to a follow-up
 * event.
 */
#pragma warning disable 1591

namespace GartaLin
{
    using System.Linq;
    using System.Runtime.CompilerServices;
    using GartaLin.Classes;
    using GartaLin.Classes.Path;
    using GartaLin.Components;
    using UniRx;
    using uFrame.Attributes;
    using uFrame.IOC;
    using uFrame.Injection;
    using uFrame.Kernel;
    using UnityEngine;
    
    
    public class EventPathLoaded
    {
        
        public EventPathLoaded()
        {
        }
    }
    
    public class PathRequestValidAndUnblocked
    {
        
        public GameObject from;
        
        public GameObject to;
        
        public bool result;
        
        public PathRequestValidAndUnblocked()
        {
        }
    }
    
    /// <summary>
    /// from and to may each be a GameObject or another value that PathData.SearchPath accepts. If
    /// both are GameObjects, PathData searches between them directly. Otherwise each GameObject end
    /// is first replaced by its best point.
    /// </summary>
    public class PathRequestEvent
    {
        
        public object from;
        
        public object to;
        
        public Path result;
        
        public PathRequestEvent()
        {
        }
    }
    
    public class PathAdvancedRequestEvent
    {
        
        public GameObject from;
        
        public GameObject to;
        
        public Path result;
        
        /// <summary>
        /// slot is passed unchanged to PathData.SearchPathAdvanced and is not checked here.
        /// </summary>
        public int slot;
        
        public PathAdvancedRequestEvent()
        {
        }
    }
    
    public class PathRemoveObjectLinkCmd
    {
        
        public GameObject target;
        
        public PathRemoveObjectLinkCmd()
        {
        }
    }
    
    public class EventPathChanged
    {
        
        public EventPathChanged()
        {
        }
    }
    
    /// <summary>
    /// Answers the path requests over the scene's PathData: each request's result is filled while it
    /// is published. Once the level scene has loaded the paths are ready (EventPathLoaded); removing
    /// an object's links from the points (a cleared blocker) publishes EventPathChanged.
    /// </summary>
    public class PathService : SystemServiceMonoBehavior
    {
        private PathData pathData;
        private bool isReady;

        public override void Setup()
        {
            base.Setup();
            // This stays null if the scene has no PathData, so every handler below checks for null
            // rather than calling into it.
            pathData = FindObjectOfType<PathData>();

            this.OnEvent<PathRequestEvent>().Subscribe(x => x.result = SearchPath(x.from, x.to));
            this.OnEvent<PathAdvancedRequestEvent>().Subscribe(x =>
                x.result = IsSearchable(x.from, x.to) ? pathData.SearchPathAdvanced(x.from, x.to, x.slot) : new Path());
            this.OnEvent<PathRequestValidAndUnblocked>().Subscribe(x =>
                x.result = IsSearchable(x.from, x.to) && pathData.CheckPathGameObject(x.from, x.to));
            this.OnEvent<RequestAnnouncedPointsCmd>().Subscribe(x =>
                x.result = pathData != null ? pathData.GetAnnouncedPoints(x.target) : new PathPoint[0]);
            this.OnEvent<PathRemoveObjectLinkCmd>().Subscribe(x =>
            {
                // Without PathData, nothing is removed and no EventPathChanged is published.
                if (pathData != null)
                {
                    pathData.RemoveObjectLink(x.target);
                    Publish(new EventPathChanged());
                }
            });

            // Only the Loaded state counts. PathLoaded ignores repeats, so EventPathLoaded is
            // published at most once per service, however many scenes load.
            this.OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Loaded).Subscribe(x => PathLoaded());
        }

        public bool IsReady()
        {
            return isReady;
        }

        private void PathLoaded()
        {
            if (isReady) return;
            isReady = true;
            Publish(new EventPathLoaded());
        }

        private bool IsSearchable(GameObject from, GameObject to)
        {
            // All four conditions must hold. The validity handler short-circuits on this, so
            // CheckPathGameObject never runs when the data is missing or an end is null; it
            // reports false instead.
            return pathData != null && pathData.GetPathCount() > 0 && from != null && to != null;
        }

        private Path SearchPath(object from, object to)
        {
            // These are the same checks IsSearchable makes, but here they apply to untyped ends,
            // which it cannot take.
            if (pathData == null || pathData.GetPathCount() == 0 || from == null || to == null)
            {
                return new Path();
            }
            if (from is GameObject && to is GameObject)
            {
                return pathData.SearchPathGameObject((GameObject)from, (GameObject)to);
            }
            // In the mixed case, for example a GameObject from and a non-GameObject to, the call
            // becomes SearchPath(GetBestPointFor(from), to).
            return pathData.SearchPath(from is GameObject ? pathData.GetBestPointFor((GameObject)from) : from,
                to is GameObject ? pathData.GetBestPointFor((GameObject)to) : to);
        }
    }
}
