/*
 * A ScriptableObject that holds guide sprites, and a component that points to one.
 */
using GartaLin.Utils;
using UnityEngine;

namespace GartaLin.Classes {

    public class GuideAsset : ScriptableObject {
        public Sprite[] sprites;

    }

    public class GuideReference : MonoBehaviour {
        public GuideAsset asset;
    }
}
