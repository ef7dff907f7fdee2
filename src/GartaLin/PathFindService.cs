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
}
