/*
 * A resource type paired with a count, used for require and produce lists. Clone returns a new
 * instance with the same type and count, and matching elsewhere compares only Type.
 */
namespace GartaLin
{
    public class Resource
    {
        public Resource.eType Type;
        public int Count;

        public Resource(Resource.eType type, int count)
        {
            this.Type = type;
            this.Count = count;
        }

        public Resource Clone()
        {
            return new Resource(this.Type, this.Count);
        }

        public enum eType
        {
            FOOD,
            MATERIALS,
            GOLD,
            KEY,
            WATER,
            BUCKET,
            PETROL,
            DYNAMITE,
            COIN,
        }
    }
}
