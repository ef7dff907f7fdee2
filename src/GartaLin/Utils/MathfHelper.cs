/*
 * Random helpers built on UnityEngine.Random: a percent chance test and a weighted index pick.
 */
using UnityEngine;

namespace GartaLin.Utils {
    public class MathfHelper {
        public MathfHelper () {
        }

        /// - makes a chance, percent is in [0,100]
        public static bool Chance(float percent) {
		    return (Random.Range(0f, 100f) < percent);
	    }

        public static int SelectIndexByPriorities(float[] priorities) {
		    float weight = 0;
		    for (int i = 0; i < priorities.Length; i++) {
			    weight += priorities[i];
		    }
		    weight = Random.Range(0f, weight);
		    int index = 0;
		    // Subtracts weights until the draw is used up: priorities {1,3} with draw 2 subtract
		    // 1, then 3, ending at index 2 and returning 1.
		    while (weight > 0) {
			    weight -= priorities[index];
			    index++;
		    }
		    // A draw of exactly zero leaves index at zero, so the first item is returned.
		    return index > 0 ? index - 1 : 0;
	    }
    }
}
