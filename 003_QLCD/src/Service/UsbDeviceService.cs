/*
 * Keeps one of two device variants, VerA or VerB, as the active Ny8LIceDevice and raises
 * Ny8LIceConnected with true or false when the active device changes. Ny8LIceUpdateStatus must run
 * first, creating both devices and wiring their status handlers. A VerB connection takes over from
 * an active VerA, while VerA becomes active only when nothing else is. The remaining methods act
 * on the active device and return null or false when there is none or the call fails.
 */
using Quaneno.USBClassLibrary;
using System;

namespace Q_LCD.Service
{
    public class UsbDeviceService
    {
        #region Event...
        public delegate void Ny8LIceConnectedEventHandler(object sender, bool isConnected);
        public event Ny8LIceConnectedEventHandler Ny8LIceConnected;
        #endregion
        #region Property....
        public NY8LICEDevice Ny8LIceDevice { get; private set; }
        private NY8LICEDevice Ny8LIceVerA { get; set; }
        private NY8LICEDevice_VerB Ny8LIceVerB { get; set; }
        #endregion
        #region Constructor...
        public UsbDeviceService()
        {

        }
        #endregion

        #region Public Method...    
        public void Ny8LIceUpdateStatus()
        {
            Ny8LIceVerA = new NY8LICEDevice_VerA();
            Ny8LIceVerB = new NY8LICEDevice_VerB();
            // Each handler runs once with the current status before subscribing, so an already
            // connected device is picked up. A is handled first, so if both are connected, A
            // becomes active and B's handler then replaces it.
            Ny8LIceADevice_StatusChanged(Ny8LIceVerA, Ny8LIceVerA.Status);
            Ny8LIceBDevice_StatusChanged(Ny8LIceVerB, Ny8LIceVerB.Status);
            Ny8LIceVerA.StatusChanged += Ny8LIceADevice_StatusChanged;
            Ny8LIceVerB.StatusChanged += Ny8LIceBDevice_StatusChanged;
        }

        private void Ny8LIceADevice_StatusChanged(IDevice sender, DeviceStatus condition)
        {
            if (!(sender is NY8LICEDevice_VerA)) return;

            NY8LICEDevice device = sender as NY8LICEDevice;
            switch (condition)
            {
                case DeviceStatus.Connected:
                    // An A connection never replaces a device that is already active.
                    if (Ny8LIceDevice != null) return;
                    Ny8LIceDevice = device;
                    Ny8LIceConnected?.Invoke(this, true);
                    break;
                case DeviceStatus.NotConnected:
                    // A disconnect from a device other than the active one is ignored.
                    if (Ny8LIceDevice != device) return;
                    Ny8LIceConnected?.Invoke(this, false);
                    Ny8LIceDevice = null;
                    break;
            }
        }
        private void Ny8LIceBDevice_StatusChanged(IDevice sender, DeviceStatus condition)
        {
            if (!(sender is NY8LICEDevice_VerB)) return;
            NY8LICEDevice device = sender as NY8LICEDevice;
            switch (condition)
            {
                case DeviceStatus.Connected:
                    if (Ny8LIceDevice is NY8LICEDevice_VerB)
                    {
                        //當bb已是device,直接return
                        return;
                    }
                    // Replacing an active A device first reports a disconnect and resets it; a
                    // failing reset does not stop the switch to B.
                    if (Ny8LIceDevice != null)
                    {
                        Ny8LIceConnected?.Invoke(this, false);
                        try
                        {
                            Ny8LIceDevice?.Reset();
                        }
                        catch (Exception ex)
                        {
                            string xxx = ex.Message;
                        }
                    }
                    Ny8LIceDevice = device;
                    Ny8LIceConnected?.Invoke(this, true);
                    break;
                case DeviceStatus.NotConnected:
                    if (Ny8LIceDevice != device) return;
                    // When the active B goes away, A takes over if its status is anything but
                    // NotConnected, reported as false then true; otherwise listeners get false and
                    // no device stays active.
                    if (Ny8LIceVerA.Status != DeviceStatus.NotConnected)
                    {
                        Ny8LIceConnected?.Invoke(this, false);
                        Ny8LIceDevice = Ny8LIceVerA;
                        Ny8LIceConnected?.Invoke(this, true);
                    }
                    else
                    {
                        Ny8LIceConnected?.Invoke(this, false);
                        Ny8LIceDevice = null;
                    }                   
                    break;
            }
        }
        public byte[] GetNy8LLcdRamData()
        {
            try
            {
                // Returns null when no device is active, when the read reports failure, or when it
                // throws.
                if (Ny8LIceDevice == null) return null;
                if (Ny8LIceDevice.ReadLcdRam(out byte[] rt)) return rt;
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }

        }
        public byte[] GetNy8LLcdProbeData()
        {
            try
            {
                if (Ny8LIceDevice == null) return null;
                if (Ny8LIceDevice.ReadLcdProbeData(out byte[] rt)) return rt;
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }

        }
        public bool Ny8LDownLoad(string filePath)
        {
            // True only when a device is active and the result is an IDeviceResult whose ErrorCode
            // is Succeeded; with no device, the null result fails the pattern.
            if (Ny8LIceDevice?.Download(filePath) is IDeviceResult result && result.ErrorCode == MessageCode.Succeeded)
            {
                return true;
            }
            return false;
        }
        public DeviceResult Ny8LDownLoadResult(string filePath)
        {            
            // Null when no device is active or the result is not a DeviceResult.
            return Ny8LIceDevice?.Download(filePath) as DeviceResult;
        }
        public bool Ny8LReset()
        {
            if (Ny8LIceDevice?.Reset() is IDeviceResult result && result.ErrorCode == MessageCode.Succeeded)
            {
                return true;
            }
            return false;
        }
        public bool Ny8LSingleStep()
        {
            // Like the other calls, this one returns false when no device is active.
            return Ny8LIceDevice?.SingleStep() ?? false;
        }

        #endregion       
    }
}
