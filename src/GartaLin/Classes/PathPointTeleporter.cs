/*
 * On a path-completed message carrying a mover, jumps the mover to its next path point's position
 * and skips that point; with no next point nothing happens.
 */
using System.Collections;
using UnityEngine;

namespace GartaLin.Classes
{
    public class PathPointTeleporter : MapEntity
    {
        public void OnPathCompleted(Hashtable data)
        {
            var mover = data["mover"] as Mover;
            var point = data["point"] as PathPoint;

            if (mover.GetNextPoint() != null)
            {
                mover.transform.position = mover.GetNextPoint().GetPosition();
                mover.SkipPoint();
            }
        }
    }
}
