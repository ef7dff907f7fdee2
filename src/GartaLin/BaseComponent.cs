using uFrame.Kernel;

namespace GartaLin
{
    /// <summary>A kernel-aware component whose Unity Update runs OnUpdate.</summary>
    public class BaseComponent : uFrameComponent
    {
        public virtual void Awake()
        {
        }

        public virtual void Update()
        {
            OnUpdate();
        }

        public virtual void OnUpdate()
        {
        }
    }
}
