/*
 * Forwards animation events from a child animator to parrent as a SendAnimationEvent message and
 * ignores a missing receiver.
 */
using UnityEngine;

namespace GartaLin.Classes.AnimalActions
{
    public class RavenAnimationHandler : MonoBehaviour
    {
        public GameObject parrent;

        public void SendAnimEvent(string name)
        {
            if (parrent)
            {
                parrent.SendMessage("SendAnimationEvent", name, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
