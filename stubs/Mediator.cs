// Stand-in for the transceiver's control library (namespace Mediator). A radio is a device and is
// not rebuilt here: this keeps one transceiver's state in memory (frequency, mode, passband width,
// RF power level, PTT) with the members that FormMain calls, so the program's code can run.
using System;

namespace Mediator
{
    public enum RigMode { USB, LSB, PacketUSB, PacketLSB }

    public enum RigLevel { RFPower }

    public enum PttMode { Off, On }

    public struct value_t
    {
        public int i;
        public float f;
    }

    public class RigException : Exception
    {
        public RigException(string message) : base(message) { }
    }

    public class Rig
    {
        // The stand-in transceiver's maximum output, for level 0..1 to and from milliwatts.
        private const double maxMilliwatt = 100000;

        private readonly string modelName;
        private string portName;
        private PttMode ptt = PttMode.Off;
        private float rfLevel = 0.05f;

        public double Freq { get; private set; } = 7100000;
        public RigMode Mode { get; private set; } = RigMode.USB;
        public long Width { get; private set; } = 3000;
        public double rFPower { get { return Power2Milliwatt(rfLevel, (int)Freq, Mode) / 1000.0; } }

        public Rig(string modelName, int pollMilliseconds)
        {
            if (string.IsNullOrEmpty(modelName))
            {
                throw new RigException("No rig model given");
            }
            this.modelName = modelName;
        }

        public void Open(string portName)
        {
            this.portName = portName;
        }

        public void Close()
        {
            portName = null;
        }

        // The state lives in memory, so polling it has nothing to fetch.
        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void SetPtt(PttMode mode)
        {
            if (portName == null)
            {
                throw new RigException(modelName + " is not open");
            }
            ptt = mode;
        }

        public void SetFrequency(double frequency)
        {
            Freq = frequency;
        }

        public double GetFrequency()
        {
            return Freq;
        }

        public void SetMode(RigMode mode, long width)
        {
            Mode = mode;
            Width = width;
        }

        public RigMode GetMode(ref long width)
        {
            width = Width;
            return Mode;
        }

        public void SetLevel(RigLevel level, value_t value)
        {
            rfLevel = value.f;
        }

        public void GetLevel(RigLevel level, ref value_t value)
        {
            value.f = rfLevel;
        }

        public uint Power2Milliwatt(float power, int frequency, RigMode mode)
        {
            return (uint)Math.Round(power * maxMilliwatt);
        }

        public float Milliwatt2power(uint milliwatt, int frequency, RigMode mode)
        {
            return (float)(milliwatt / maxMilliwatt);
        }
    }
}
