/*
 * Numbers each kind of instruction, with NoOp at zero, so a default Opcode is NoOp.
 */
namespace Selvedex.Bebop
{
    public enum Opcode
    {
        NoOp = 0,
        Start = 1,

        /// <summary>
        /// Values run from 0 to 33 with no gaps, so each member is one more than the one above it.
        /// </summary>
        Wait = 2,
        Action = 3,
        Output = 4,
        If = 5,
        Else = 6,
        Marker = 7,
        Yield = 8,
        Continue = 9,
        Break = 10,
        Pause = 11,
        Label = 12,
        Goto = 13,
        Await = 14,
        Loop = 15,
        For = 16,
        Cycle = 17,
        Iterate = 18,
        Procedure = 19,
        DynamicCall = 20,
        Call = 21,
        CoroutineCall = 22,
        ExternalCall = 23,
        AsyncCall = 24,
        DynamicAsyncCall = 25,
        Return = 26,
        YieldReturn = 27,
        YieldBreak = 28,
        Switch = 29,
        DefaultCase = 30,
        Case = 31,
        Try = 32,
        Adhere = 33,
    }
}
