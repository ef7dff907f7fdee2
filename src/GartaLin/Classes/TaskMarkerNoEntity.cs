/*
 * Task marker that expires one second after each pool fetch; IsNeedRelease reports true once that
 * second has passed, so the caller can release it.
 */
using UnityEngine;

namespace GartaLin.Classes
{
    public class TaskMarkerNoEntity : TaskMarkerEntity
    {
        float timeout = 0f;

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();

            timeout = 1f;
        }

        public override void Update()
        {
            base.Update();
            timeout -= Time.deltaTime;
        }

        public bool IsNeedRelease()
        {
            return timeout < 0f;
        }
    }
}
