/*
 * Counts down a fixed interval and reports true on each Tick that crosses zero, carrying the
 * overshoot into the next period, for a set number of repeats.
 */
using UnityEngine;

namespace GartaLin {
    public class Timer {
        float timeout;
        float maxTimeout;
        /// <summary>
        /// Remaining repeats: zero means exhausted, and a negative value is never decremented, so
        /// the timer repeats forever.
        /// </summary>
        int count;
        int defaultCount;

        public Timer (float timeout, int count = 1) {
            this.timeout = timeout;
            this.count = count;
            this.maxTimeout = timeout;
            defaultCount = count;
        }

        public float Progress() {
            return 1f - timeout / maxTimeout;
        }

        /// <summary>
        /// Any negative dt, including the default, is replaced by the frame's Time.deltaTime.
        /// </summary>
        public bool Tick(float dt = -1f) {
            bool ret = false;

            if (dt < 0)
                dt = Time.deltaTime;
            
            if (count != 0) {
                timeout -= dt;
                
                if (timeout <= 0f) {
                    // Carries the overshoot: with maxTimeout 1 and timeout -0.3 after subtracting,
                    // the next period starts at 0.7.
                    timeout = maxTimeout + timeout;
                    if (count > 0)
                        count--;
                    ret = true;
                }
            } else {
                // Once exhausted, the timer reports true on every later call.
                ret = true;
            }

            return ret;
        }

        public void Restart (float timeout) {
            this.timeout = timeout;
            maxTimeout = timeout;
            this.count = defaultCount;
        }

        public float GetRest() {
            return timeout;
        }

        public void Append(float time) {
            timeout -= time;
        }
    }
}
