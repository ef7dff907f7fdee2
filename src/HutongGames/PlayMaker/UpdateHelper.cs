using UnityEngine;
using HutongGames.PlayMaker;
#if NETFX_CORE
#endif


namespace HutongGames.PlayMaker
{
    public class UpdateHelper
    {
        public UpdateHelper()
        {
        }

        public static void SetDirty(Fsm fsm)
        {
        }
    }
}
