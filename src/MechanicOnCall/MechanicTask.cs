/*
 * Mechanic job kinds. The last two are remote versions of Recover and Replace.
 */
namespace Selvedex.MechanicOnCall
{
    public enum MechanicTask
    {
        None = 0,
        Repair,
        Recover,
        Replace,

        RecoverRemote,
        ReplaceRemote,
    }
}
