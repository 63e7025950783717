// Stand-in for the NY8L ICE emulator on USB (Quaneno.USBClassLibrary), as UsbDeviceService,
// MainViewModel and IconSimulatorDialogViewModel use it. It rebuilds no device: it reports a
// connected device, Download reads the file and reports progress (and fails for a missing file),
// the LCD RAM reads back as zeros, and Run, SingleStep and Reset do nothing and succeed.
using System.IO;
using Quaneno.USBClassLibrary.NYDevices.ICE;

namespace Quaneno.USBClassLibrary
{
    public enum DeviceStatus
    {
        Connected,
        NotConnected,
        Undetected
    }

    public delegate void StatusChangedEventHandler(IDevice sender, DeviceStatus status);

    public delegate void ProgressValueChangedEventHandler(ProgressEventArgs e);

    /// <summary>
    /// A USB device.
    /// </summary>
    public interface IDevice
    {
    }

    /// <summary>
    /// The NY8L ICE emulator.
    /// </summary>
    public class NY8LICEDevice : IDevice
    {
        /// <summary>
        /// Bytes of LCD RAM that the callers read: 12 rows of 8 bytes.
        /// </summary>
        private const int LcdRamSize = 12 * 8;

        private const int DownloadBlockSize = 256;

        // The stand-in's status never changes, so nothing raises this.
#pragma warning disable CS0067
        public event StatusChangedEventHandler StatusChanged;
#pragma warning restore CS0067

        public event ProgressValueChangedEventHandler ProgressValueChanged;

        public DeviceStatus Status => DeviceStatus.Connected;

        public bool DeviceExist => true;

        public IDeviceResult Download(string path)
        {
            if (!File.Exists(path))
            {
                return new DeviceResult { ErrorCode = MessageCode.FileNotFound, Success = false, Messages = "File not found: " + path };
            }

            byte[] data = File.ReadAllBytes(path);
            for (int sent = 0; sent < data.Length; sent += DownloadBlockSize)
            {
                this.ProgressValueChanged?.Invoke(new ProgressEventArgs(sent * 100 / data.Length));
            }

            this.ProgressValueChanged?.Invoke(new ProgressEventArgs(100));
            return new DeviceResult { ErrorCode = MessageCode.Succeeded, Success = true, Messages = "Download completed." };
        }

        public IDeviceResult Reset()
        {
            return new DeviceResult { ErrorCode = MessageCode.Succeeded, Success = true };
        }

        public bool SingleStep()
        {
            return true;
        }

        public void Run()
        {
        }

        public bool ReadLcdRam(out byte[] data)
        {
            data = new byte[LcdRamSize];
            return true;
        }

        public bool ReadLcdProbeData(out byte[] data)
        {
            data = new byte[LcdRamSize];
            return true;
        }

        public void EnableLcdProbe(Command.LcdMemorySize size)
        {
        }

        public void DisableLcdProbe()
        {
        }

        public void ConditionMonitorControl(bool enable)
        {
        }
    }

    public class NY8LICEDevice_VerA : NY8LICEDevice
    {
    }

    public class NY8LICEDevice_VerB : NY8LICEDevice
    {
    }
}

namespace Quaneno.USBClassLibrary.NYDevices.ICE
{
    public static class Command
    {
        public enum LcdMemorySize
        {
            Bank1IRam0
        }
    }
}
