/*
 * Holds hardware simulator settings, an update time with no stated unit and the USB device service
 * the simulator uses; it has no behavior of its own.
 */
using System.Windows;
using GalaSoft.MvvmLight;
using Q_LCD.Model.LdbFile;
using Q_LCD.Service;

namespace Q_LCD.Model.BackgroudInfo 
{
    internal class HardwareSimulatorInfo 
    {
        #region Properties

        public int UpdateDataTime { get; set; }
        /// <summary>
        /// 硬體模擬器中的，使用USB的Service
        /// </summary>
        public UsbDeviceService DeviceService { get; set; }

        #endregion
    }
}
