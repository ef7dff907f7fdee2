/*
 * Defines plain payload classes for spell panel events: slot clicks, hiding the panel, slot
 * position changes, and slot activation and disabling. They hold only public fields and have no
 * behavior. Index fields identify a slot.
 */
using UnityEngine;
using System;
using GartaLin.Services;
using uFrame.Kernel;
using UnityEngine.UI;
using GartaLin.Classes;

namespace GartaLin.Components
{
    public class UISpellSlotClickedEvent
    {
        public Int32 slotIdx;
    }

    public class UISpellPanelHideEvent
    {
        public Boolean hide;
    }

    public class UISpellSlotPositionChange
    {
        public Int32 index;
        public float points;
        public eSpellType type;
    }

    public class UISpellSlotSetActiveEvent
    {
        public Int32 index;
        public Boolean isActive;
    }

    /// <summary>
    /// This class has the same fields as UISpellSlotSetActiveEvent, but it is a separate type, so
    /// handlers tell the two events apart by type.
    /// </summary>
    public class UISpellSloDisableEvent
    {
        public Int32 index;
        public Boolean isActive;
    }

}
