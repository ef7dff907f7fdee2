/*
 * Lists the spell kinds; the values number from zero in this order.
 */
namespace GartaLin.Services
{
    public enum eSpellType
    {
        RUN_FAST,
        WORK_FAST,
        BAG_BONUS,
        BONUS_WORKER,
        FAST_RESOURCES_OUTPUT,
        INSTANT_RESTORE,
        FREEZE_TIME
    }
}
