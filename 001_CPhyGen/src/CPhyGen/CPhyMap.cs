using System;
using BelriTia;

namespace CPhyGen
{
    /// <summary>
    /// C-PHY symbol mapping. A symbol is 3 bits [Flip Rotation Polarity]: 0-3 rotate the wire state
    /// (bit 1 set = clockwise x->y->z->x, bit 0 set = polarity changes), 4 flips the polarity only.
    /// A wire state is the receiver's 3 bits (A&gt;B, B&gt;C, C&gt;A): +x=4, -x=3, +y=2, -y=5, +z=1,
    /// -z=6, so the opposite polarity is the complement. Packed symbols and states take 3 bits each,
    /// the first one in the lowest bits. A 16-bit word is sent as 7 symbols (5^7 > 2^16), the
    /// word's base-5 digits, least significant first.
    /// </summary>
    public static class CPhyMap
    {
        public const int SYMS_PER_WORD = 7;
        public const int SYM_FLIP = 4;

        static readonly int[] STATE_AXIS = { -1, 2, 1, 0, 0, 1, 2, -1 };
        static readonly int[] STATE_POS = { 0, 1, 1, 0, 1, 0, 0, 0 };
        static readonly int[,] AXIS_STATE = { { 3, 4 }, { 5, 2 }, { 6, 1 } };   // [axis, positive]

        static bool IsState(int state)
        {
            return state >= 1 && state <= 6;
        }

        static int NextState(int state, int sym)
        {
            if (sym == SYM_FLIP)
                return ~state & 7;
            int axis = (STATE_AXIS[state] + ((sym & 2) != 0 ? 1 : 2)) % 3;
            int pos = STATE_POS[state] ^ (sym & 1);
            return AXIS_STATE[axis, pos];
        }

        // -1 when the two states are the same or not HS states
        static int StatesToSym(int prev, int state)
        {
            if (!IsState(prev) || !IsState(state) || prev == state)
                return -1;
            if (state == (~prev & 7))
                return SYM_FLIP;
            int rot = (STATE_AXIS[state] - STATE_AXIS[prev] + 3) % 3;
            int pol = STATE_POS[state] ^ STATE_POS[prev];
            return (rot == 1 ? 2 : 0) | pol;
        }

        public static ulong PackSyms21(byte[] syms, int syncSymCnt)
        {
            int cnt = Math.Min(Math.Min(syncSymCnt, 21), syms.Length);
            ulong dat = 0;
            for (int i = 0; i < cnt; ++i)
                dat |= ((ulong)(syms[i] & 7)) << (3 * i);
            return dat;
        }

        public static byte[] MapStatesToSyms(byte[] rxStates, int length, ref int prevLP11Sym)
        {
            byte[] syms = new byte[length];
            int prev = prevLP11Sym;
            for (int i = 0; i < length; ++i)
            {
                int sym = StatesToSym(prev, rxStates[i]);
                if (sym < 0)
                {
                    ERR.RErr(-1, string.Format("Invalid C-PHY state transition {0} -> {1} at {2}", prev, rxStates[i], i));
                    return null;
                }
                syms[i] = (byte)sym;
                prev = rxStates[i];
            }
            prevLP11Sym = prev;
            return syms;
        }

        public static int TxMapData(int data16, BitPack bitPack)
        {
            int val = data16 & 0xffff;
            ulong packed = 0;
            for (int i = 0; i < SYMS_PER_WORD; ++i)
            {
                packed |= ((ulong)(val % 5)) << (3 * i);
                val /= 5;
            }
            return bitPack.AddData(packed, 3 * SYMS_PER_WORD);
        }

        public static int RxMapData(int[] rxStateBlock, ref int decodedVal)
        {
            int val = 0;
            for (int i = SYMS_PER_WORD - 1; i >= 0; --i)
            {
                if (rxStateBlock[i] < 0 || rxStateBlock[i] > SYM_FLIP)
                    return ERR.RErr(-1, string.Format("Invalid C-PHY symbol ({0})", rxStateBlock[i]));
                val = 5 * val + rxStateBlock[i];
            }
            if (val > 0xffff)
                return ERR.RErr(-1, string.Format("C-PHY symbols don't map to a 16-bit word ({0})", val));
            decodedVal = val;
            return 0;
        }

        // The PG takes the symbols as they are, checked to be 0-4.
        public static int CompileSymsRel(ulong syms, int symCnt, ref ulong compiled)
        {
            for (int i = 0; i < symCnt; ++i)
                if ((int)((syms >> (3 * i)) & 7) > SYM_FLIP)
                    return -1;
            compiled = syms & Util.ULMask(symCnt * 3);
            return 0;
        }

        public static int DecodeSymsRel(ulong recSyms, int symCnt, ref ulong syms)
        {
            return CompileSymsRel(recSyms, symCnt, ref syms);
        }

        public static int MapSymsToStates(ulong syms, int symCnt, ref ulong states, ref int curState)
        {
            int state = IsState(curState) ? curState : 6;
            ulong dat = 0;
            for (int i = 0; i < symCnt; ++i)
            {
                int sym = (int)((syms >> (3 * i)) & 7);
                if (sym > SYM_FLIP)
                    return -1;
                state = NextState(state, sym);
                dat |= ((ulong)state) << (3 * i);
            }
            states = dat;
            curState = state;
            return 0;
        }
    }
}
