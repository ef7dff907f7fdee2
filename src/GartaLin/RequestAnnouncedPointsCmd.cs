/*
 * Command message asking for the path points announced for a target object. PathService answers it
 * by setting result, which is an empty array when the scene has no PathData.
 */
#pragma warning disable 1591

namespace GartaLin
{
    using System.Runtime.CompilerServices;
    using GartaLin.Classes;
    using GartaLin.Classes.Controller;
    using GartaLin.Classes.Items;
    using GartaLin.Components;
    using UniRx;
    using uFrame.Attributes;
    using uFrame.IOC;
    using uFrame.Injection;
    using uFrame.Kernel;
    using UnityEngine;
    
    
    public class RequestAnnouncedPointsCmd
    {
        
        public GameObject target;
        
        public PathPoint[] result;
        
        public RequestAnnouncedPointsCmd()
        {
        }
    }
}
