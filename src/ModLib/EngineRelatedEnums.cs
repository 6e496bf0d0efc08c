/*
 * Engine placement, engine door hinge direction and engine door index options.
 */
namespace Selvedex.ModLib
{
    public enum EngineLocationType
    {
        None = 0,
        Front, Rear, Left, Right,
    }

    public enum EngineDoorHingeType
    {
        None = 0,
        Normal,
        Reverse,
    }

    public enum EngineDoorIndexOption
    {
        /// <summary>
        /// None is -1, not zero, so a default EngineDoorIndexOption holds 0, which matches no
        /// member.
        /// </summary>
        None = -1,
        Hood = 4,
        Trunk = 5,
    }
}
