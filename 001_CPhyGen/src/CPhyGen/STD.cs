/*
 * Gives the DSI standard the same code as RPCDefs.STD_DSI.
 */
using System;

namespace CPhyGen
{
    public static class STD
    {
        public const int DSI = RPCDefs.STD_DSI;
    }
}
