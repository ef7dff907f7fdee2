/*
 * Plain event payloads: the entity that was hit, and guid-tagged enabled flags. ResourceMapEntity
 * applies SetEnableEvent to the colliders of every entity except the one whose guid matches.
 */
using GartaLin.Classes;
using GartaLin.Classes.Repos;
using GartaLin.GameServices;
using UnityEngine;

namespace GartaLin.Classes
{
    public class OnResourceHitEvent
    {
        public ResourceMapEntity target;
    }

    public class SetEnableEvent
    {
        public bool enabled;
        public string guid;
    }

    public class SetArrorEvent
    {
        public bool enabled;
        public string guid;
    }
}
