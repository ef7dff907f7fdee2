/*
 * Living building that also acts as a moveable character, with a fixed animator speed of 1 and an
 * inspector-set move speed.
 */
using GartaLin.Interfaces;
using UnityEngine;

namespace GartaLin.Classes {
    public class HeroMovingBuilding : LivingBuilding, IMoveableCharacter {
        public float moveSpeed = 5;

        public float GetAnimatorSpeed() {
            return 1f;
        }

        public float GetCurrentSpeed() {
            return moveSpeed;
        }
    }
}
