/*
 * Names the trigger pulse command with FPGA.TRIG_CMD_PULSE's value.
 */
using System;

namespace CPhyGen
{
    public enum TrigCmdCode
    {
        Trig = FPGA.TRIG_CMD_PULSE
    }
}
