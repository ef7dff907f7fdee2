/*
 * Command payload that carries a single on/off flag in state.
 */
namespace GartaLin.Classes {
    public class EnableThiefCmd {
        public bool state;
    }
}
