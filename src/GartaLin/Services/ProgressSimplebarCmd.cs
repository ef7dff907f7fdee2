/*
 * Plain data holder pairing an IHintable target with a float progress value.
 */
using GartaLin.Interfaces;

namespace GartaLin.Services
{
    public class ProgressSimplebarCmd
    {
        public IHintable target;
        public float progress;
    }
}
