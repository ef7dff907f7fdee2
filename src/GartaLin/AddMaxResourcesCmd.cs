namespace GartaLin
{
    /// <summary>Raises the maximum the stock of each resource may hold.</summary>
    public class AddMaxResourcesCmd
    {
        public int maxResources;
    }
}
