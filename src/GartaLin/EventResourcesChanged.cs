/*
 * Data object pairing a resource type with a count, with no behaviour.
 */
using GartaLin.Classes;
using uFrame.Kernel;

namespace GartaLin
{
    public class EventResourcesChanged
    {
        public Resource.eType Type;
        public int Count;
    }
}
