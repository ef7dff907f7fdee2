using System.Collections;
using UnityEngine;

namespace GartaLin
{
    /// <summary>A point the Mover walks to; Complete runs when the mover reaches it.</summary>
    public abstract class MoverTarget
    {
        protected Vector3 position;

        protected MoverTarget(Vector3 position)
        {
            this.position = position;
        }

        public virtual Vector3 GetPosition()
        {
            return position;
        }

        public virtual bool IsComplete(Vector3 moverPosition)
        {
            return Vector2.Distance(moverPosition, position) < 0.01f;
        }

        public virtual void Complete(Mover mover)
        {
        }
    }

    public class MoverTargetPosition : MoverTarget
    {
        public MoverTargetPosition(Vector3 position) : base(position)
        {
        }
    }

    /// <summary>
    /// A point of a path: reaching it sets the mover's layer from the path point and tells the
    /// objects on that point (ladders, portals, transports, teleporters) with OnPathCompleted.
    /// </summary>
    public class MoverTargetPathPosition : MoverTarget
    {
        private Classes.Path.Path path;

        public MoverTargetPathPosition(Vector3 position, Classes.Path.Path path) : base(position)
        {
            this.path = path;
        }

        public override void Complete(Mover mover)
        {
            PathPoint point = path.GetPoint(position);
            if (point == null) return;
            mover.CompletePathPoint(point);
            Hashtable data = new Hashtable { { "mover", mover }, { "point", point } };
            foreach (GameObject linked in point.objectLinks)
                if (linked != null) linked.SendMessage("OnPathCompleted", data, SendMessageOptions.DontRequireReceiver);
            foreach (GameObject linked in point.objectWeakLinks)
                if (linked != null) linked.SendMessage("OnPathCompleted", data, SendMessageOptions.DontRequireReceiver);
        }
    }
}
