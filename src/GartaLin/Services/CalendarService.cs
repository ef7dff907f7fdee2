/*
 * Message types for the calendar: PushDayTimeCmd and PushLevelTimeCmd each carry a single float
 * time and nothing else. DayLeftEvent carries no data, so subscribers learn only that it was
 * published. These classes apply no range check to time.
 */
#pragma warning disable 1591

namespace GartaLin.Services
{
    using GartaLin;
    using GartaLin.Classes;
    using GartaLin.Classes.Abstract;
    using GartaLin.Classes.Controller;
    using GartaLin.Classes.FlyingEffect;
    using GartaLin.Classes.Items;
    using GartaLin.Classes.MinigameEffects;
    using GartaLin.Components;
    using UniRx;
    using uFrame.Attributes;
    using uFrame.IOC;
    using uFrame.Kernel;
    using UnityEngine;
    
    
    public class PushDayTimeCmd
    {
        
        public float time;
        
        public PushDayTimeCmd()
        {
        }
    }
    
    public class PushLevelTimeCmd
    {
        
        public float time;
        
        public PushLevelTimeCmd()
        {
        }
    }
    
    public class DayLeftEvent
    {
        
        public DayLeftEvent()
        {
        }
    }
}
