/*
 * Holds instrument settings: CPhyInstEEPROMData keeps 48 offset and gain pairs, and HWConfig is a
 * serializable set of low-power and high-speed voltage levels, four delays, timeouts, thresholds
 * and a lane map. HWConfig's default constructor fills in starting values, and its copy
 * constructor duplicates another instance value by value.
 */
using System;
using System.Runtime.Serialization;

namespace CPhyGen
{
    class CPhyInstEEPROMData
    {
        public int version = 1;
        public double[] drvOff = new double[48];
        public double[] drvGain = new double[48];

        /// <summary>
        /// Every one of the 48 entries starts with offset 0.0 and gain 0.25.
        /// </summary>
        public CPhyInstEEPROMData()
        {
            for (int i = 0; i < 48; i++)
            {
                drvOff[i] = 0.0;
                drvGain[i] = 0.25;
            }
        }
    }


    [Serializable]
    public class HWConfig
    {
        /// <summary>
        /// The four-entry arrays already exist when this body runs, because field initializers run
        /// before it, so the loop only sets their values.
        /// </summary>
        public HWConfig() {
            LPLowVoltage = 0.0;
            LPHighVoltage = 1.2;
            for (int i = 0; i < 4; i++)
            {
                HSLowVoltages[i] = 0.0;
                HSHighVoltages[i] = 0.4;
                delays[i] = 0.0;
            }
            lp1ContThresh = 0.55;
            lp0ContThresh = 0.45;
            BTAWaitTimeout = 0.0001;
            BTAAckTimeout = 0.00001;
            ExtEvtTimeout = 0.00001;
            trigPulseWidth = 0.00001;
            laneMap = 0x3210;
            allHSCommon = true;
        }

        /// <summary>
        /// Copies element by element into this instance's own arrays, so the copy shares no array
        /// with config and later edits to one do not show in the other. config must be non-null,
        /// and its three arrays must have at least four entries, or an exception is thrown.
        /// </summary>
        public HWConfig(HWConfig config) 
        {
            LPLowVoltage = config.LPLowVoltage;
            LPHighVoltage = config.LPHighVoltage;
            for (int i = 0; i < 4; i++)
            {
                HSLowVoltages[i] = config.HSLowVoltages[i];
                HSHighVoltages[i] = config.HSHighVoltages[i];
                delays[i] = config.delays[i];
            }
            lp0ContThresh = config.lp0ContThresh;
            lp1ContThresh = config.lp1ContThresh;
            BTAWaitTimeout = config.BTAWaitTimeout;
            BTAAckTimeout = config.BTAAckTimeout;
            ExtEvtTimeout = config.ExtEvtTimeout;
            allHSCommon = config.allHSCommon;
            trigPulseWidth = config.trigPulseWidth;
            laneMap = config.laneMap;
        }

        public double LPLowVoltage;
        public double LPHighVoltage;
        public double[] HSLowVoltages = new double[4];
        public double[] HSHighVoltages = new double[4];
        public double[] delays = new double[4];
        public bool allHSCommon;
        public double BTAWaitTimeout;
        public double BTAAckTimeout;
        public double ExtEvtTimeout;
        public double lp1ContThresh;
        public double lp0ContThresh;
        public double trigPulseWidth;

        [OnDeserializing]
        private void Deserialize(StreamingContext context) {
        }

        /// <summary>
        /// OptionalField marks this as added in version 2, so serialized data written without it
        /// can still be read.
        /// </summary>
        [OptionalField(VersionAdded = 2)]
        public int laneMap = 0x3210;

    }
}
