/*
 * When a LevelGameStart event arrives, sends ON_GAME_STARTED to the PlayMakerFSM on this object,
 * if it has one.
 */
using UnityEngine;
using UniRx;
using GartaLin;
using GartaLin.Services;

namespace GartaLin.Classes
{
    public class FSMEntity : Entity
    {
        public FSMEntity()
        {
        }

        public override void Awake()
        {
            base.Awake();
            this.OnEvent<LevelGameStart>().Subscribe(x =>
            {
                // The FSM is looked up when the event fires rather than cached. If there is none,
                // the event is ignored.
                var fsm = GetComponent<PlayMakerFSM>();
                if (fsm != null)
                {
                    fsm.SendEvent("ON_GAME_STARTED");
                }
            });
        }
    }
}
