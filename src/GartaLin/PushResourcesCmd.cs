namespace GartaLin
{
    /// <summary>Adds resources to the stock (up to its maximum).</summary>
    public class PushResourcesCmd
    {
        public Resource[] resources;
        public bool isPlayerAchievement;
    }
}
