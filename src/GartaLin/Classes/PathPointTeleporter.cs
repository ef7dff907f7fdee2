using System.Collections;
using UnityEngine;

namespace GartaLin.Classes
{
    public class PathPointTeleporter : MapEntity
    {
        public void OnPathCompleted(Hashtable data)
        {
            var m = data["mover"] as Mover;
            var p = data["point"] as PathPoint;

            if (m.GetNextPoint() != null)
            {
                m.transform.position = m.GetNextPoint().GetPosition();
                m.SkipPoint();
            }
        }
    }
}
