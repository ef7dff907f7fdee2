/*
 * Component that records which jigsaw part is placed in this slot.
 */
using UnityEngine;

namespace GartaLin.Classes {
    public class JigsawPartSlot : MonoBehaviour {
        public JigsawPart slotObject;
    }
}
