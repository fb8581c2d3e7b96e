/*
 * Finds Cypress USB devices by vendor ID, product ID and BcdDevice value, opens one by taking its
 * bulk endpoints 0x01 and 0x81, and moves data through Write and Read. The constructor registers a
 * plug-and-play callback that keeps m_USBDevList current and updates the presence and reconnect
 * flags. Write and Read refuse to run while the device is absent or has reconnected since Open, so
 * a reconnect needs a new Open, which clears DevRecon. OpenAndRenumerate downloads firmware into
 * an FX3 device's RAM and then rebuilds the device list. Close only drops references and never
 * disposes anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Win32;
using CPhyGen;
using CyUSB;


namespace BelriTia
{
    public class USBIO
    {
        App_PnP_Callback m_EvHandler = null;
        USBDeviceList m_USBDevList = null;
        CyUSBDevice m_USBDevice = null;
        CyBulkEndPoint m_USBOutEP = null;
        CyBulkEndPoint m_USBInEP = null;

        public int SerNum { get { return m_nSerNum; } }
        public bool DevPresent { get { return m_bDevPresent; } }
        public bool DevRecon { get { return m_bDevRecon; } set { m_bDevRecon = value; } }

        private int m_nVID;
        private int m_nPID;
        private int m_nSerNum;
        private bool m_isUSB2;
        private bool m_bDevPresent;      // any device from m_USBDevList list?
        private bool m_bDevRecon;        // device reconnected since "open"?
        public bool IsUSB2  { get { return m_isUSB2; } }

        public USBIO()
        {
            try {
                // The handler is kept in a field so that OpenAndRenumerate can pass the same
                // delegate when it rebuilds the list. Any exception here is swallowed, so
                // m_USBDevList can still be null after construction.
                m_EvHandler = new App_PnP_Callback(PnP_Event_Handler);
                m_USBDevList = new USBDeviceList(CyConst.DEVICES_CYUSB, m_EvHandler);
            }
            catch (Exception ) { }
        }

        /// <summary>
        /// The finalizer is the only place where the last device list is disposed;
        /// OpenAndRenumerate disposes earlier lists itself.
        /// </summary>
        ~USBIO()
        {
            if (m_USBDevList != null) {
                m_USBDevList.Dispose();
            }
        }

        /// <summary>
        /// Runs on each plug-and-play event. A removal or arrival updates the list first, and
        /// presence is then recomputed with the VID, PID and serial number stored by the last Open.
        /// Before any Open these fields are 0, not the -1 wildcard, so only devices with ID 0 would
        /// match.
        /// </summary>
        void PnP_Event_Handler(IntPtr pnpEvent, IntPtr hRemovedDevice)
        {
            bool lastDevState = false;

            if (pnpEvent.Equals(CyConst.DBT_DEVICEREMOVECOMPLETE)) {
                m_USBDevList.Remove(hRemovedDevice);
            }

            if (pnpEvent.Equals(CyConst.DBT_DEVICEARRIVAL)) {
                m_USBDevList.Add();
            }

            // Check whether device list is still empty?
            lastDevState = FindDevices(m_nVID, m_nPID, m_nSerNum).Count > 0;

            // If list have device (device arrived) after a time when no device, force DevRecon flag long enough for a reconnect to succeed.
            m_bDevRecon |= ((m_bDevPresent == false)
                        && (lastDevState == true));

            // Update Device present status
            m_bDevPresent = lastDevState;
        }

        /// <summary>
        /// The BcdDevice field serves as the serial number. Any other object, including null, gives
        /// 0, because "is" is false for null.
        /// </summary>
        static public int GetSerNum(object dev)
        {
            if (dev is CyUSBDevice) {
                return ((CyUSBDevice)dev).BcdDevice;
            } else {
                return (0);
            }
        }

        /// <summary>
        /// Each argument given as -1 matches any value. For example, (vid, -1, -1) returns every
        /// device with that vendor ID, in list order. The result is an empty list when nothing
        /// matches, never null.
        /// </summary>
        public ArrayList FindDevices(int p_nVID, int p_nPID, int p_nSerNum)
        {
            ArrayList devList = new ArrayList();
            devList.Clear();

            foreach (CyUSBDevice dev in m_USBDevList) {
                if (p_nVID == -1 || dev.VendorID == p_nVID) {
                    if (p_nPID == -1 || dev.ProductID == p_nPID) {
                        if (p_nSerNum == -1 || dev.BcdDevice == p_nSerNum) {
                            devList.Add(dev);
                        }
                    }
                }
            }
            return (devList);
        }

        /// <summary>
        /// Uses the same filter as FindDevices but returns BcdDevice values. Two devices with the
        /// same BcdDevice therefore appear as equal entries.
        /// </summary>
        public List<int> FindDeviceIDs(int p_nVID, int p_nPID, int p_nSerNum)
        {
            List<int> devList = new List<int>();
            devList.Clear();

            foreach (CyUSBDevice dev in m_USBDevList) {
                if (p_nVID == -1 || dev.VendorID == p_nVID) {
                    if (p_nPID == -1 || dev.ProductID == p_nPID) {
                        if (p_nSerNum == -1 || dev.BcdDevice == p_nSerNum) {
                            devList.Add(dev.BcdDevice);
                        }
                    }
                }
            }

            return (devList);
        }

        /// <summary>
        /// Returns -100 when no device matches or the first match is not an FX3, -1 when the RAM
        /// download fails, and 0 on success. It does not open the device, so m_nSerNum stays 0
        /// afterwards and Open must follow.
        /// </summary>
        public int OpenAndRenumerate(int p_nVID, int p_nPID, int p_nSerNum, string bootImageFn)
        {
            // If it's already openened, close it
            if (m_nSerNum > 0) {
                this.Close();
            }

            // Check if device is present
            ArrayList devs = FindDevices(p_nVID, p_nPID, p_nSerNum);
            if (devs.Count == 0) {
                return (-100); // device not found
            }

            // Get first device
            CyFX3Device usbDevice = (devs[0] as CyFX3Device);

            // Check if it's a FX3 device
            if (usbDevice == null) {
                return (-100);
            }

            // Transfer firmware
            if (usbDevice.DownloadFw(bootImageFn, FX3_FWDWNLOAD_MEDIA_TYPE.RAM) != FX3_FWDWNLOAD_ERROR_CODE.SUCCESS) {
                return (-1);
            }

            // Wait 2s till firmware is loaded
            Util.Sleep(2000);

            // Recreate devices lists
            if (m_USBDevList != null) {
                m_USBDevList.Dispose();
            }

            m_USBDevList = new USBDeviceList(CyConst.DEVICES_CYUSB, m_EvHandler);

            return (0); // success
        }

        /// <summary>
        /// A serial number of 0 returns success without selecting a device. The endpoints stay
        /// null, so later Write and Read calls return -101. Otherwise the first match is used, and
        /// its real BcdDevice replaces a -1 wildcard in m_nSerNum.
        /// </summary>
        public int Open(int p_nVID, int p_nPID, int p_nSerNum)
        {
            // If it's already openened, close it
            if (m_nSerNum > 0) {
                this.Close();
            }

            // For bulk transfers serial number is 0 (hw device should be off)
            if (p_nSerNum == 0) {
                return (0); // success
            }

            // Check if device is present
            ArrayList devs = FindDevices(p_nVID, p_nPID, p_nSerNum);
            if (devs.Count == 0) {
                return (-1);
            }

            // Get first device
            m_USBDevice = (devs[0] as CyUSBDevice);
            m_nVID = p_nVID;
            m_nPID = p_nPID;
            m_nSerNum = m_USBDevice.BcdDevice;
            m_isUSB2 = m_USBDevice.bHighSpeed;
            p_nSerNum = m_nSerNum;
            m_bDevPresent = true;
            m_bDevRecon = false;

            // Get Endpoints
            m_USBOutEP = m_USBDevice.EndPointOf(0x01) as CyBulkEndPoint;
            m_USBInEP = m_USBDevice.EndPointOf(0x81) as CyBulkEndPoint;

            // Set Timeout
            m_USBOutEP.TimeOut = 3000;
            m_USBInEP.TimeOut = 3000;

            // Set Max Transfer size
            m_USBOutEP.XferSize = 0x100000;

            return (0);
        }

        /// <summary>
        /// Clears the open marker and endpoints but leaves m_bDevPresent and the stored VID, PID
        /// and serial number as they were.
        /// </summary>
        public int Close()
        {
            m_nSerNum = 0;
            m_USBInEP = null;
            m_USBOutEP = null;
            m_USBDevice = null; // no .Dispose()
            return (0);
        }

        private void GetDevEP(out CyBulkEndPoint p_EPIn, out CyBulkEndPoint p_EPOut)
        {
            p_EPIn = m_USBInEP;
            p_EPOut = m_USBOutEP;
        }

        /// <summary>
        /// Needs a prior successful Open on a device that casts to CyFX2Device. Returns -1 if
        /// LoadEEPROM fails.
        /// </summary>
        public int WriteIIC(string iicFileName)
        {
            CyFX2Device dev = (CyFX2Device)m_USBDevice;

            if (!dev.LoadEEPROM(iicFileName)) {
                return (-1);
            }

            return (0);
        }

        /// <summary>
        /// Returns -101 when the device is absent, has reconnected since Open, or was never opened.
        /// Returns -102 when the transfer fails. Returns 0 only after all p_nLen bytes are sent.
        /// </summary>
        protected int Write(Byte[] p_aBuf, int p_nLen, int p_nTimeOut)
        {
            CyBulkEndPoint inEP, outEP;
            int nLen = p_nLen;

            if ((DevPresent == false) || (m_bDevRecon == true)) {
                return (-101); // device not found
            }

            // Get endpoints
            GetDevEP(out inEP, out outEP);

            if (outEP == null || inEP == null) {
                return (-101); // device not found
            }

            // Set timeout
            outEP.TimeOut = (uint)p_nTimeOut;

            // XferData updates nLen to the number of bytes actually moved, so a short transfer
            // counts as a failure.
            if (outEP.XferData(ref p_aBuf, ref nLen) == false || nLen != p_nLen) {
                return (-102); // transfer failed
            }

            return (0);
        }

        /// <summary>
        /// Uses the same -101 and -102 checks as Write. On success it returns the byte count
        /// actually received, which may be less than p_nLen without being an error.
        /// </summary>
        protected int Read(Byte[] p_aBuf, int p_nLen, int p_nTimeOut)
        {
            CyBulkEndPoint inEP, outEP;
            int nLen = p_nLen;

            if ((DevPresent == false) || (m_bDevRecon == true)) {
                return (-101); // device not found
            }

            // Get endpoints
            GetDevEP(out inEP, out outEP);

            if (outEP == null || inEP == null) {
                return (-101); // device not found
            }

            // Set timeout
            inEP.TimeOut = (uint)p_nTimeOut;

            if (inEP.XferData(ref p_aBuf, ref nLen) == false) {
                return (-102); // transfer failed
            }

            return (nLen);
        }
    }
}
