namespace GartaLin
{
    /// <summary>A push of this resource was cut at the maximum.</summary>
    public class EventMaxResourcesReached
    {
        public Resource.eType type;
    }
}
