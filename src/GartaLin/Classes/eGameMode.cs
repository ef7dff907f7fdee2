namespace GartaLin.Classes
{
    /// <summary>The difficulty a profile plays at; kept in the profile as an int, so UNKNOWN is 0.</summary>
    public enum eGameMode
    {
        UNKNOWN = 0,
        RELAX,
        CHALLENGE,
        SUPERHARD
    }
}
