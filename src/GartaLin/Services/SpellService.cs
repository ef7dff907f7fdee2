/*
 * Keeps one points total, clamped to 0..maxPoints, which PushPointsEvent raises and started spells
 * spend. Slot thresholds, cached readiness and the timers of running spells live in private lists
 * and dictionaries that IsAvalible, IsSpellRunning and GetRunningSpellPercent read. Slots are read
 * lazily on the first Loaded or ShowTutorial call; after that the spell panel learns their
 * positions and states only through published UI events. Running spells are timed in Update and
 * end with OnSpellStoppedEvent. The small command and event classes below are what the service
 * publishes and handles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GartaLin.Classes;
using GartaLin.Components;
using uFrame.Kernel;
using UniRx;
using UnityEngine;

namespace GartaLin.Services
{
    /// <summary>
    /// The level's spells. Spell points come with PushPointsEvent and fill the spell bar; each slot of
    /// the level (table "spells", section level_N) is ready once the points reach its threshold.
    /// StartSpellCmd runs a ready spell for its time and spends the slot's points. ShowTutorial opens
    /// the spell tutorial window for the spells the level brings in.
    /// </summary>
    public class SpellService : SystemServiceMonoBehavior
    {
        /// <summary>
        /// Upper bound of the points total, and the threshold of any slot the config gives no
        /// points for.
        /// </summary>
        public const float maxPoints = 150f;

        public UISpellTutorialWindow tutorialWindow;

        /// <summary>
        /// Set on the first spell that actually starts; never reset in this class.
        /// </summary>
        public bool isSpellUsed;

        [Inject]
        public InputService inputService;

        /// <summary>
        /// points is the slot's threshold, and ready caches the last published state so events go
        /// out only on changes.
        /// </summary>
        private class Slot
        {
            public eSpellType type;
            public float points;
            public bool ready;
        }

        private List<Slot> slots;
        private List<eSpellType> tutorialSpells = new List<eSpellType>();
        /// <summary>
        /// Seconds left per running spell; having an entry is what counts as running.
        /// </summary>
        private Dictionary<eSpellType, float> runningTime = new Dictionary<eSpellType, float>();
        /// <summary>
        /// Full duration per spell type, read from the global section with a default of 15 seconds.
        /// </summary>
        private Dictionary<eSpellType, float> spellTime = new Dictionary<eSpellType, float>();
        private float points;

        public override void Setup()
        {
            base.Setup();

            // Points that arrive before the slots are loaded still add to the total; SetPoints
            // then skips the slot checks.
            this.OnEvent<PushPointsEvent>().Subscribe(x => SetPoints(points + x.points));
            this.OnEvent<StartSpellCmd>().Subscribe(x => StartSpell(x.spellType, x.index));
        }

        public override void Loaded()
        {
            base.Loaded();
            LoadSlots();
        }

        /// <summary>Reads the level's slots once and puts them on the spell panel.</summary>
        private void LoadSlots()
        {
            // The guard keeps later Loaded or ShowTutorial calls from reading the config again or
            // adding the tutorial spells twice.
            if (slots != null)
            {
                return;
            }
            slots = new List<Slot>();

            LevelSettingsService levelSettings = uFrameKernel.Container.Resolve<LevelSettingsService>();
            // Without a LevelSettingsService the section level_0 is read.
            int level = levelSettings != null ? levelSettings.currentLevel : 0;
            IniSectionAccessor section = ConfigDatabase.instance.GetSection("spells", "level_" + level);
            IniSectionAccessor global = ConfigDatabase.instance.GetSection("spells", "global");

            string[] types = section.GetStringArray("spell");
            // A missing points list leaves every slot at maxPoints. E.g. spell a,b,c with points
            // 30,60 gives c a threshold of 150.
            float[] thresholds = section.GetFloatArray("points") ?? new float[0];
            for (int i = 0; i < types.Length; i++)
            {
                Slot slot = new Slot();
                // Names are trimmed and matched ignoring case; Enum.Parse throws on a name that is
                // not in eSpellType.
                slot.type = (eSpellType)Enum.Parse(typeof(eSpellType), types[i].Trim(), true);
                slot.points = i < thresholds.Length ? thresholds[i] : maxPoints;
                slots.Add(slot);
            }
            foreach (string type in section.GetStringArray("tutorial"))
            {
                tutorialSpells.Add((eSpellType)Enum.Parse(typeof(eSpellType), type.Trim(), true));
            }
            foreach (eSpellType type in Enum.GetValues(typeof(eSpellType)))
            {
                // Every enum value gets a duration, even one no slot uses; the key is "time." plus
                // the lower-cased name.
                spellTime[type] = global.GetFloat("time." + type.ToString().ToLower(), 15f);
            }

            for (int i = 0; i < slots.Count; i++)
            {
                // isActive true matches what SetPoints sends for a slot that is not ready, and a
                // new slot starts with ready false.
                Publish(new UISpellSlotPositionChange() { index = i, points = slots[i].points, type = slots[i].type });
                Publish(new UISpellSlotSetActiveEvent() { index = i, isActive = true });
            }
            int panelSlots = UISpellPanel.instance != null ? UISpellPanel.instance.slots.Length : 0;
            // Panel slots beyond the level's count are disabled.
            for (int i = slots.Count; i < panelSlots; i++)
            {
                Publish(new UISpellSloDisableEvent() { index = i, isActive = false });
            }
            // The panel is hidden only when the level has no slots at all.
            if (slots.Count == 0 && panelSlots > 0)
            {
                Publish(new UISpellPanelHideEvent() { hide = true });
            }
            Publish(new SpellPointsChanged() { points = points });
        }

        /// <summary>Shows the tutorial window for each spell the level brings in, then calls onDone.</summary>
        public void ShowTutorial(Action onDone)
        {
            LoadSlots();
            StartCoroutine(RunTutorial(onDone));
        }

        /// <summary>
        /// Runs the tutorial spells in turn, using the keys spell.&lt;name&gt;.header and
        /// spell.&lt;name&gt;.description. With no window or no tutorial spells, nothing yields, so
        /// onDone runs inside the ShowTutorial call.
        /// </summary>
        private IEnumerator RunTutorial(Action onDone)
        {
            if (tutorialWindow != null)
            {
                CanvasGroup group = tutorialWindow.GetComponent<CanvasGroup>();
                foreach (eSpellType type in tutorialSpells)
                {
                    string key = "spell." + type.ToString().ToLower();
                    Sprite sprite = UISpellPanel.instance != null ? UISpellPanel.instance.GetSpellSprite(type) : null;
                    tutorialWindow.ShowAdvanced(sprite, key + ".header", key + ".description");
                    // Waits a frame at a time until the window is closed or stops taking input.
                    while (group.interactable && tutorialWindow.gameObject.activeInHierarchy)
                    {
                        yield return null;
                    }
                }
            }
            if (onDone != null)
            {
                onDone();
            }
        }

        private void SetPoints(float value)
        {
            // E.g. 140 points plus a push of 20 gives 150, not 160.
            points = Mathf.Clamp(value, 0f, maxPoints);
            Publish(new SpellPointsChanged() { points = points });

            for (int i = 0; slots != null && i < slots.Count; i++)
            {
                // E.g. with thresholds 30 and 60, going from 25 to 35 points makes slot 0 ready
                // and sends one event with isActive false; slot 1 sends nothing.
                bool ready = points >= slots[i].points;
                if (ready != slots[i].ready)
                {
                    slots[i].ready = ready;
                    Publish(new UISpellSlotSetActiveEvent() { index = i, isActive = !ready });
                }
            }
        }

        private void StartSpell(eSpellType type, int index)
        {
            // The command is ignored unless the index names a slot of that same type and the spell
            // is available.
            if (slots == null || index < 0 || index >= slots.Count || slots[index].type != type || !IsAvalible(type))
            {
                return;
            }
            // The timer starts at the spell's full duration.
            runningTime[type] = spellTime[type];
            isSpellUsed = true;
            UserProfileManager.GetInstance().GetCurrentProfile().SetSpellUsed(type);
            // Spends the slot's threshold, e.g. 100 points minus 60 leaves 40, which can turn
            // slots with higher thresholds back to not ready.
            SetPoints(points - slots[index].points);
            Publish(new OnSpellStartedEvent() { spellType = type });
        }

        /// <summary>Running spells count down while no window holds the input (the pause menu stops them).</summary>
        public void Update()
        {
            if (runningTime.Count == 0 || (inputService != null && inputService.GetCurrentFrame() != null))
            {
                return;
            }
            // Keys are copied because finished spells are removed inside the loop.
            foreach (eSpellType type in new List<eSpellType>(runningTime.Keys))
            {
                runningTime[type] -= Time.deltaTime;
                // The entry is removed before the stop event, so handlers already see
                // IsSpellRunning return false.
                if (runningTime[type] <= 0f)
                {
                    runningTime.Remove(type);
                    Publish(new OnSpellStoppedEvent() { spellType = type });
                }
            }
        }

        public bool IsSpellRunning(eSpellType type)
        {
            return runningTime.ContainsKey(type);
        }

        /// <summary>True when the level has a slot of this spell, its points are there and it is not running.</summary>
        public bool IsAvalible(eSpellType type)
        {
            if (slots == null || IsSpellRunning(type))
            {
                return false;
            }
            foreach (Slot slot in slots)
            {
                if (slot.type == type && points >= slot.points)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The time left of a running spell, 1 to 0, or -1 when it is not running.</summary>
        public float GetRunningSpellPercent(eSpellType type)
        {
            float left;
            if (!runningTime.TryGetValue(type, out left))
            {
                return -1f;
            }
            // E.g. 6 seconds left of 15 gives 0.4; a duration of zero gives 0.
            return spellTime[type] > 0f ? Mathf.Clamp01(left / spellTime[type]) : 0f;
        }
    }

    /// <summary>
    /// Published by StartSpell once a spell has begun.
    /// </summary>
    public class OnSpellStartedEvent
    {
        public eSpellType spellType;
    }

    /// <summary>
    /// Published by Update when a running spell's time is used up.
    /// </summary>
    public class OnSpellStoppedEvent
    {
        public eSpellType spellType;
    }

    /// <summary>
    /// Handled by StartSpell; index must name a slot whose type is spellType.
    /// </summary>
    public class StartSpellCmd
    {
        public eSpellType spellType;
        public int index;
    }

    /// <summary>
    /// Carries the clamped points total after every change, and once after the slots load.
    /// </summary>
    public class SpellPointsChanged
    {
        public float points;
    }

    /// <summary>
    /// Amount added to the current total; the sum is clamped to 0..maxPoints.
    /// </summary>
    public class PushPointsEvent
    {
        public float points;
    }
}
