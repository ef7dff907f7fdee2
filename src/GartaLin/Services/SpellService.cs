using UnityEngine;

namespace GartaLin.Services
{
    public class OnSpellStartedEvent
    {
        public eSpellType spellType;
    }

    public class OnSpellStoppedEvent
    {
        public eSpellType spellType;
    }

    public class StartSpellCmd
    {
        public eSpellType spellType;
        public int index;
    }

    public class SpellPointsChanged
    {
        public float points;
    }

    public class PushPointsEvent
    {
        public float points;
    }
}
