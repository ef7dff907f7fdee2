/*
 * Forwards each SendAnalyticsEvent's name and parameters to Unity Analytics as a custom event.
 */
using UniRx;
using uFrame.Kernel;
using UnityEngine.Analytics;

namespace GartaLin.Services
{
    /// <summary>Hands the level's SendAnalyticsEvent messages on to Analytics.</summary>
    public class AnalyticsService : SystemServiceMonoBehavior
    {
        public override void Setup()
        {
            base.Setup();
            this.OnEvent<SendAnalyticsEvent>().Subscribe(e => Analytics.CustomEvent(e.name, e.parameters));
        }
    }
}
