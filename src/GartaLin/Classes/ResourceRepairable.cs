/*
 * A multi-stage repairable object whose child transforms are its visual states, with one active at
 * a time, indexed by level. KernelLoaded collects the children as states, then shows the current
 * level. Each finished task raises the level, shows the next child and reloads config through the
 * level-specific key id__level. Only when no further state remains does it run the base finish
 * (score, goal event, path removal) and disable highlighting. At the last state, clicks and hover
 * exit are ignored and the requirements are empty.
 */
using System.Collections.Generic;
using GartaLin;
using GartaLin.Classes;
using GartaLin.Classes.Repos;
using GartaLin.GameServices;
using UnityEngine;
using uFrame.Kernel;
using System.Linq;

namespace GartaLin.Classes
{
    public class ResourceRepairable : ResourceMapEntity
    {
        public bool shakeOnRepair;
        public int level = 0;
        protected Transform[] stateTransforms;

        public override void Awake()
        {
            base.Awake();
            // Repairable objects stay active after finishing so their final state remains visible.
            deactivateOnFinished = false;
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            InitializeStates();
            OnLevelInitialize();
        }

        public override void OnPathLoaded()
        {
            base.OnPathLoaded();
            // An object that is already at its last state when the path loads is finished straight
            // away.
            if (!IsHaveNextState())
            {
                base.OnTaskFinished();
                gameObject.SendMessage("DisableHighlighting", SendMessageOptions.DontRequireReceiver);
            }
        }

        protected virtual bool IsHaveNextState()
        {
            if (stateTransforms == null) return false;
            // Example with 3 children: levels 0 and 1 have a next state; level 2 does not.
            return (level < stateTransforms.Length - 1);
        }

        public override bool IsWorkAvailable()
        {
            return IsHaveNextState() && base.IsWorkAvailable();
        }

        public override void OnInputEnter()
        {
            // Hover passes through when work is available, or when the entity is disabled but
            // eventOnDisabled is set.
            if (!IsWorkAvailable() && (isEnabled || !eventOnDisabled)) return;
            base.OnInputEnter();
        }

        public override void OnInputExit()
        {
            if (!IsHaveNextState()) return;
            base.OnInputExit();
        }

        public virtual void OnLevelInitialize()
        {
            SetState(level);
        }

        public virtual void SetState(int idx)
        {
            // Activates only the child at idx; an index outside the range leaves every child
            // hidden. This needs InitializeStates to have run first.
            for (var i = 0; i < stateTransforms.Length; i++)
            {
                stateTransforms[i].gameObject.SetActive(i == idx);
            }
        }

        /// <summary>
        /// Jumps directly to the given level and runs the base finish whatever states remain.
        /// Config is not reloaded here.
        /// </summary>
        public void SendMessageSetState(int idx)
        {
            level = idx;
            SetState(idx);
            base.OnTaskFinished();
            gameObject.SendMessage("DisableHighlighting", SendMessageOptions.DontRequireReceiver);
        }

        public virtual void InitializeStates()
        {
            var list = new List<Transform>();
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                list.Add(child);
                // Every child starts hidden until OnLevelInitialize shows the one for the current
                // level.
                list[i].gameObject.SetActive(false);
            }
            stateTransforms = list.ToArray();
        }

        public void ResetConfig()
        {
            // Clears _config before LevelUp and LevelDown call LoadConfig.
            _config = null;
        }

        public virtual void OnLevelIncrease()
        {
            SetState(level);
        }

        public virtual void LevelDown()
        {
            // There is no lower bound: at level -1, SetState matches no child and every state is
            // hidden.
            level--;
            OnLevelIncrease();
            ResetConfig();
            LoadConfig();
        }

        public virtual void LevelUp()
        {
            level++;
            OnLevelIncrease();
            ResetConfig();
            LoadConfig();
        }

        public override void OnTaskFinished()
        {
            // The level rises before the check. With 3 states, finishing at level 1 moves to level
            // 2, which has no next state, so the base finish runs.
            LevelUp();
            if (shakeOnRepair)
            {
                Camera.main.SendMessage("Shake", SendMessageOptions.DontRequireReceiver);
            }
            if (!IsHaveNextState())
            {
                base.OnTaskFinished();
                gameObject.SendMessage("DisableHighlighting", SendMessageOptions.DontRequireReceiver);
            }
            if (fsm != null)
            {
                // Sent on every repair step, not only the last one.
                fsm.SendEvent("ON_KEY_ADDED");
            }
        }

        public override Resource[] GetRequire()
        {
            if (IsHaveNextState())
                return base.GetRequire();
            else
                return new Resource[0];
        }

        public override void OnInputDown()
        {
            if (IsHaveNextState())
            {
                base.OnInputDown();
            }
        }

        /// <summary>
        /// For example, id "bridge" at level 2 gives "bridge__2". A non-negative overrideLevel
        /// replaces the current level.
        /// </summary>
        public override string GetConfigKey(int overrideLevel = -1)
        {
            return id + "__" + (overrideLevel < 0 ? level : overrideLevel);
        }
    }
}
