/*
 * Event payloads asking FXService to play a pooled effect at a position, or to stop an owner's
 * effects.
 */
using System.Xml.Serialization;
using UniRx;
using UnityEngine;

namespace GartaLin.Services
{
    public class PlayFXCmd
    {
        public Entity owner;
        public string fxName;
        public float timeout;
        public Vector3 position;
    }
    public class StopFxCmd
    {
        public Entity owner;
    }
}
