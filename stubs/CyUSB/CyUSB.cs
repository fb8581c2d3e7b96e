// Stand-in for the Cypress CyUSB .NET library and the instrument behind it.
// It declares only the CyUSB members BelriTia/USBIO.cs uses, and enumerates one attached
// instrument (Instrument.cs) whose bulk endpoints 0x01 (OUT) and 0x81 (IN) carry the
// 8-byte-header messages of BelriTia/USBComm.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace CyUSB
{
    public delegate void App_PnP_Callback(IntPtr pnpEvent, IntPtr hRemovedDevice);

    public static class CyConst
    {
        public const byte DEVICES_CYUSB = 0x01;
        // Windows WM_DEVICECHANGE event codes
        public static readonly IntPtr DBT_DEVICEARRIVAL = new IntPtr(0x8000);
        public static readonly IntPtr DBT_DEVICEREMOVECOMPLETE = new IntPtr(0x8004);
    }

    public enum FX3_FWDWNLOAD_MEDIA_TYPE { RAM }

    public enum FX3_FWDWNLOAD_ERROR_CODE { SUCCESS }

    public class USBDeviceList : IDisposable, IEnumerable
    {
        List<CyUSBDevice> m_devs = new List<CyUSBDevice>();
        byte m_mask;

        public USBDeviceList(byte deviceMask, App_PnP_Callback cb)
        {
            m_mask = deviceMask;
            Add();
        }

        // Lists the attached instrument if it is a CyUSB device and not yet listed.
        public bool Add()
        {
            if ((m_mask & CyConst.DEVICES_CYUSB) == 0 || m_devs.Count > 0)
                return false;
            m_devs.Add(new CyFX2Device(Instrument.Attached));
            return true;
        }

        public bool Remove(IntPtr hDevice)
        {
            return m_devs.RemoveAll(d => d.m_handle == hDevice) > 0;
        }

        public IEnumerator GetEnumerator()
        {
            return m_devs.GetEnumerator();
        }

        public void Dispose()
        {
            m_devs.Clear();
        }
    }

    public class CyUSBDevice
    {
        internal IntPtr m_handle;
        Instrument m_inst;
        CyBulkEndPoint m_out, m_in;

        internal CyUSBDevice(Instrument inst)
        {
            m_inst = inst;
            m_handle = new IntPtr(inst.SerNum);
            m_out = new CyBulkEndPoint(inst, 0x01);
            m_in = new CyBulkEndPoint(inst, 0x81);
        }

        public ushort VendorID { get { return Instrument.VID; } }
        public ushort ProductID { get { return Instrument.PID; } }
        // The instrument reports its serial number as the BCD device number.
        public ushort BcdDevice { get { return m_inst.SerNum; } }
        public bool bHighSpeed { get { return true; } }

        public CyUSBEndPoint EndPointOf(byte addr)
        {
            if (addr == m_out.Address)
                return m_out;
            if (addr == m_in.Address)
                return m_in;
            return null;
        }
    }

    public class CyFX2Device : CyUSBDevice
    {
        internal CyFX2Device(Instrument inst) : base(inst) { }

        // Stores the .iic image in the FX2's boot EEPROM.
        public bool LoadEEPROM(string iicFile)
        {
            if (!File.Exists(iicFile))
                return false;
            Instrument.Attached.BootEEPROM = File.ReadAllBytes(iicFile);
            return true;
        }
    }

    // No FX3 is attached, so nothing in this stand-in derives from it.
    public abstract class CyFX3Device : CyUSBDevice
    {
        internal CyFX3Device(Instrument inst) : base(inst) { }

        public abstract FX3_FWDWNLOAD_ERROR_CODE DownloadFw(string fn, FX3_FWDWNLOAD_MEDIA_TYPE media);
    }

    public class CyUSBEndPoint
    {
        internal Instrument m_inst;

        internal CyUSBEndPoint(Instrument inst, byte addr)
        {
            m_inst = inst;
            Address = addr;
        }

        internal byte Address { get; }
        public uint TimeOut { get; set; }
        public int XferSize { get; set; }

        // OUT hands the whole transfer to the instrument; IN takes queued reply bytes and fails
        // at once when none are queued.
        public bool XferData(ref byte[] buf, ref int len)
        {
            if ((Address & 0x80) == 0)
                return m_inst.Out(buf, len);
            len = m_inst.In(buf, len);
            return len > 0;
        }
    }

    public class CyBulkEndPoint : CyUSBEndPoint
    {
        internal CyBulkEndPoint(Instrument inst, byte addr) : base(inst, addr) { }
    }
}
