namespace GartaLin
{
    public enum eInputType
    {
        NORMAL
    }

    /// <summary>Whether an order can be given now (ORDER), must wait (PENDING), or cannot be given.</summary>
    public enum eAvailableStatus
    {
        ORDER,
        PENDING,
        UNAVAILABLE
    }

    public enum eSoundMode
    {
        SINGLE,
        LOOP
    }
}
