using System.Collections.Generic;
using System.Linq;
using ControllerLib.Business.Convert;
using RedisService.DeviceItem;

namespace ControllerLib.Business.Model
{
    /// <summary>
    /// A hopper's PLC registers: its devices in the SetBucket groups (those whose ClientHandle is
    /// the hopper's number, named BigRun, SmallRun, InchRun, Leakproof, AlarmTimeOut, ...), the
    /// values read back from the PLC (ReadControlAddress) and the values the PC wants written
    /// (WriteControlAddress). The PLC's alarms for the hopper, as read back, are raised as
    /// AlarmValueChange (1 timeout, 2 overproof, 3 speed 3 zero).
    /// </summary>
    public class TankControl
    {
        public delegate void AlarmValueChangeEventArgs(int TankNo, int AttributeIndex, bool Value);

        public event AlarmValueChangeEventArgs AlarmValueChange;

        public TankControl(int TankNo, List<Group> Groups)
        {
            this.TankNo = TankNo;
            this.Devices = XMLConvert.DeepCopy((Groups ?? new List<Group>()).Where(g => g.Devices != null)
                .SelectMany(g => g.Devices).Where(d => d.ClientHandle == TankNo).ToList());
            this.ReadControlAddress = new TankControlAddress(TankNo);
            this.WriteControlAddress = new TankControlAddress(TankNo);
            this.ReadControlAddress.ValueChange += (AttributeIndex, Value) => AlarmValueChange?.Invoke(TankNo, AttributeIndex, Value);
        }

        public int TankNo { get; }

        public List<Device> Devices { get; }

        public TankControlAddress ReadControlAddress { get; }

        public TankControlAddress WriteControlAddress { get; }
    }
}
