// Stand-in for the lighting driver: a simulated device that keeps its memory banks as bytes and
// reports the temperature protection properties set on it. No real device is reached.
using System;
using System.Collections.Generic;
using CommLayer;
using CommLayerInterface;
using DeviceLayerInterface.FeatureProperties;
using NetworkLayout;

namespace DriverSimulation
{
    public class SimulatedDriver : ICommunicationManager, IPropertiesDriverTemperatureProtection
    {
        private const int BankSize = 16;

        private readonly Dictionary<UInt16, byte[]> _banks = new Dictionary<UInt16, byte[]>();
        private readonly HashSet<UInt16> _unlockedBanks = new HashSet<UInt16>();

        /// <summary>
        /// A driver with the given memory banks, each of 16 bytes set to zero.
        /// </summary>
        public SimulatedDriver(params UInt16[] banks)
        {
            foreach (var bank in banks)
            {
                _banks[bank] = new byte[BankSize];
            }
        }

        public bool? HideEnable { get; set; }

        public bool? DtlHideShutdown { get; set; }

        public bool? DtlHideStopDim { get; set; }

        public int? MaxStartDim { get; set; }

        public int? MaxStopDim { get; set; }

        public int? MaxShutDown { get; set; }

        public int? MinimumDimLevel { get; set; }

        /// <summary>
        /// The bytes of a bank, as the device holds them.
        /// </summary>
        public byte[] Bank(UInt16 bank) => _banks[bank];

        public CommunicationMessage ReadMemoryBank(NetworkNode node, UInt16 bank, byte offset, byte length)
        {
            return new CommunicationMessage(_banks[bank][offset..(offset + length)]);
        }

        /// <summary>
        /// A write to a bank that is not unlocked is refused with InvalidOperationException.
        /// </summary>
        public void WriteMemoryBank(NetworkNode node, UInt16 bank, byte offset, byte[] data)
        {
            if (!_unlockedBanks.Contains(bank))
            {
                throw new InvalidOperationException($"Memory bank {bank} is locked: the write is refused.");
            }

            data.CopyTo(_banks[bank], offset);
        }

        public void UnlockMemoryBank(NetworkNode node, UInt16 bank) => _unlockedBanks.Add(bank);

        public void LockMemoryBank(NetworkNode node, UInt16 bank) => _unlockedBanks.Remove(bank);
    }
}
