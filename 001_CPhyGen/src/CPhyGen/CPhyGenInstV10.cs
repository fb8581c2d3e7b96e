using System;

namespace CPhyGen
{
    public static class CPhyGenInstV10
    {
        /// <summary>
        /// Symbol counts of the extra sync words; LONGEOT is the 7-symbol sync word.
        /// </summary>
        public enum SyncSymCnt
        {
            LONGEOT = 7
        }
    }
}
