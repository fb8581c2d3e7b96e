using System;
using System.Windows.Media;

namespace BelriTia
{
    /// <summary>
    /// A test pattern parsed from its name: testPat 0 solid, 2 ramp, 3 grid, 4 CTS; clr, darg and
    /// iarg hold the pattern's colours and parameters.
    /// </summary>
    public class TestPatDesc
    {
        public int testPat;
        public string name;
        public Color[] clr;
        public double[] darg;
        public int[] iarg;
    }
}
