namespace GartaLin.Interfaces
{
    /// <summary>What the Mover drives: a character or a moving building.</summary>
    public interface IMoveableCharacter
    {
        void SetMapLayer(int layer);
        float GetCurrentSpeed();
        float GetAnimatorSpeed();
    }
}
