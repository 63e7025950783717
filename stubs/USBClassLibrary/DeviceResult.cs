// Stand-in for the results and progress of the NY8L ICE emulator library (Quaneno.USBClassLibrary):
// what Download and Reset return, and what ProgressValueChanged hands on.
using System;

namespace Quaneno.USBClassLibrary
{
    public enum MessageCode
    {
        Succeeded,
        FileNotFound
    }

    public interface IDeviceResult
    {
        MessageCode ErrorCode { get; }
    }

    public class DeviceResult : IDeviceResult
    {
        public MessageCode ErrorCode { get; set; }

        public bool Success { get; set; }

        public string Messages { get; set; }
    }

    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(int progressPercentage)
        {
            this.ProgressPercentage = progressPercentage;
        }

        public int ProgressPercentage { get; }
    }
}
