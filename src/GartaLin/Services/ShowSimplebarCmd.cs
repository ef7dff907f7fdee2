/*
 * Plain data holder with one public field, the IHintable target it refers to.
 */
using GartaLin.Interfaces;

namespace GartaLin.Services
{
    public class ShowSimplebarCmd
    {
        public IHintable target;

    }
}
