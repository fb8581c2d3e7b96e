using System;

namespace BelriTia
{
    /// <summary>
    /// Describes one bit field of a packed symbol: its name, its bit range, and how it is built and
    /// displayed.
    /// </summary>
    public class Scheme
    {
        public string field;	// description in symDefn collection
        public int bitStart;
        public int bitEnd;
        public Scheme.BuildSymCallback buildSym;	// point to function that builds up sym, if NULL assign sym = (sym&mask)<<bitStart
        public bool linkPrev;		// true means or this symbol to the previous element (appendSym or prependSym will just see (sym & mask), no shift)
        public bool appendUnderscore; /// if true, no underscore is inserted before this sym
        public bool spaceOnZero;	// if true, will substiture a space character for a 0
        public string format = "X";	// format string for the field, default to Hexadecimal
        public bool display = true;

        public delegate UInt64 BuildSymCallback(UInt64 input);

        /// <summary>
        /// Fields these constructors don't set keep their defaults: hex format "X", display true,
        /// buildSym null, and the flags false.
        /// </summary>
        public Scheme(string f, int bs, int be)
        {
            field = f;
            bitStart = bs;
            bitEnd = be;
        }

        public Scheme(string f, int bs, int be, bool linkprev)
        {
            field = f;
            bitStart = bs;
            bitEnd = be;
            linkPrev = linkprev;
        }
        public Scheme(string f, int bs, int be, bool linkprev, bool spaceonzero)
        {
            field = f;
            bitStart = bs;
            bitEnd = be;
            linkPrev = linkprev;
            spaceOnZero = spaceonzero;
        }
    };
}
