using uFrame.Kernel;

namespace GartaLin
{
    /// <summary>A kernel-aware component whose Unity Update runs OnUpdate, while the entity on its object (if any)
    /// is updated: a character's mover holds still with it.</summary>
    public class BaseComponent : uFrameComponent
    {
        public virtual void Awake()
        {
        }

        public virtual void Update()
        {
            Entity entity = GetComponent<Entity>();
            if (entity == null || entity.IsNeedUpdate())
            {
                OnUpdate();
            }
        }

        public virtual void OnUpdate()
        {
        }
    }
}
