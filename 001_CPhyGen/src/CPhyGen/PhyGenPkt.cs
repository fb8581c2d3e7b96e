using System;

namespace CPhyGen
{
    public static class PhyGenPkt
    {
        public const int CD_PASS = 0;

        // TGR sequence bytes: symbols 0-4 (or SKIP), states 0-7
        public const byte DIGOUT_STATE_SSP_HI = 4;
        public const byte DIGOUT_STATE_SKIP = 7;
        public const byte DIGOUT_STATE_NONE = 7;

        // delay periods in serial UI; the PG's delay field is 27 bits wide
        public const long CPHYGEN_PERIOD_MIN = 0;
        public const long CPHYGEN_PERIOD_MAX = (1L << 27) - 1;

        // DSI data type of a DCS short write with one parameter
        public const int RGT_CMD_DT_SHORT_W_PARM = 0x15;
    }
}
