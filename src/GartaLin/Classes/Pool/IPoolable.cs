namespace GartaLin.Classes.Pool
{
    /// <summary>An object that a pool hands out and takes back by its prototype's name.</summary>
    public interface IPoolable
    {
        string GetPoolName();
        void OnPoolFetch();
        void OnPoolRelease();
    }
}
