namespace GartaLin
{
    /// <summary>Takes resources from the stock.</summary>
    public class PopResourcesCmd
    {
        public Resource[] resources;
    }
}
