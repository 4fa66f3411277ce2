// Stand-in for the USB HID library (UsbHidPort, SpecifiedDevice) that UsbDataSend uses; no registry serves it.
// Its ports find and talk to a SimAmp (SimAmp.cs) instead of a device on the USB bus.
using System;
using System.Collections.Generic;

namespace DevOpt
{
    public delegate void DataRecievedEventHandler(object sender, DataRecievedEventArgs args);

    public class DataRecievedEventArgs : EventArgs
    {
        public byte[] data;

        public DataRecievedEventArgs(byte[] data)
        {
            this.data = data;
        }
    }

    public class UsbHidPort
    {
        internal static List<UsbHidPort> Ports = new List<UsbHidPort>();

        public int VendorId, ProductId, PreferredInterface;
        public SpecifiedDevice SpecifiedDevice;
        public event EventHandler OnSpecifiedDeviceArrived;

        public UsbHidPort()
        {
            lock (Ports) Ports.Add(this);
        }

        public void CheckDevicePresent()
        {
            SimAmp amp = SimAmp.Find(VendorId, ProductId);
            SpecifiedDevice = amp == null ? null : new SpecifiedDevice(amp);
        }

        internal void Arrived()
        {
            if (OnSpecifiedDeviceArrived != null)
                OnSpecifiedDeviceArrived(this, EventArgs.Empty);
        }
    }

    public class SpecifiedDevice
    {
        private SimAmp _amp;

        public event DataRecievedEventHandler DataRecieved;
        public event EventHandler OnDeviceRemoved;

        internal SpecifiedDevice(SimAmp amp)
        {
            _amp = amp;
            lock (amp.Devices) amp.Devices.Add(this);
        }

        /// <summary>
        /// Hands the frame to the amplifier and raises its reply, before returning, in 64-byte reports (the last padded with zeros).
        /// </summary>
        public void WriteData(byte[] frame)
        {
            byte[] reply = _amp.Answer(frame);
            if (reply == null) return;
            for (int i = 0; i < reply.Length; i += 64)
            {
                byte[] report = new byte[64];
                Array.Copy(reply, i, report, 0, Math.Min(64, reply.Length - i));
                if (DataRecieved != null)
                    DataRecieved(this, new DataRecievedEventArgs(report));
            }
        }

        internal void Removed()
        {
            if (OnDeviceRemoved != null)
                OnDeviceRemoved(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            lock (_amp.Devices) _amp.Devices.Remove(this);
        }
    }
}
