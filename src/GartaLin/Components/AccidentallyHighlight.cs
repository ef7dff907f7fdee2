/*
 * Sends PunchHighlight to its own GameObject at random gaps of 7 to 15 seconds, rolling a new gap
 * after each send.
 */
using UnityEngine;

namespace GartaLin.Components
{
    public class AccidentallyHighlight : MonoBehaviour
    {
        [HideInInspector]
        public float timeout = 0f;
        const float min_timeout_c = 7f;
        const float max_timeout_c = 15f;

        public void Awake()
        {
            timeout = Random.Range(min_timeout_c, max_timeout_c);
        }

        public void Update()
        {
            timeout -= Time.deltaTime;
            if (timeout < 0)
            {
                // With default options SendMessage expects some component on this object to handle
                // PunchHighlight.
                gameObject.SendMessage("PunchHighlight");
                timeout = Random.Range(min_timeout_c, max_timeout_c);
            }
        }
    }
}
