using UnityEngine;

namespace GartaLin.Services
{
    /// <summary>An object that shows an outline hint over itself while it can be ordered.</summary>
    public interface IOutlineHintable
    {
        eAvailableStatus IsOutlineAvailable();
        eHintType GetHintType();
        Vector3 GetOutlineHintPosition();
        float GetHintScale();
    }

    public enum eHintType
    {
        NONE,
        SMALL,
        MEDIUM,
        BIG
    }
}
