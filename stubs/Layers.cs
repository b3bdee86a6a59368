// Stand-in for the configuration tool's framework (Utility, CommLayer, CommLayerInterface,
// NetworkLayout, DeviceLayerInterface): the members the plug-in uses, written from its calls.
using System;
using CommLayerInterface;
using NetworkLayout;

namespace Utility
{
    /// <summary>
    /// The names that one feature's data is stored and exchanged under.
    /// </summary>
    public interface IFeatures
    {
        string FeatureId { get; }
    }

    public static class FeatureSet
    {
        public static readonly DriverTemperatureProtectionFeature DriverTemperatureProtection = new DriverTemperatureProtectionFeature();

        public sealed class DriverTemperatureProtectionFeature : IFeatures
        {
            public string FeatureId => "DriverTemperatureProtection";

            public string ShortName => "DTP";

            public string Enabled => "Enabled";

            public string StartDim => "StartDim";

            public string StopDim => "StopDim";

            public string ShutDown => "ShutDown";

            public string DimLevel => "DimLevel";

            /// <summary>
            /// The name the four thresholds are read and written under together.
            /// </summary>
            public string Values => "Values";
        }
    }
}

namespace CommLayer
{
    /// <summary>
    /// Reaches the memory banks of a driver on the network.
    /// </summary>
    public interface ICommunicationManager
    {
        CommunicationMessage ReadMemoryBank(NetworkNode node, UInt16 bank, byte offset, byte length);

        void WriteMemoryBank(NetworkNode node, UInt16 bank, byte offset, byte[] data);

        void UnlockMemoryBank(NetworkNode node, UInt16 bank);

        void LockMemoryBank(NetworkNode node, UInt16 bank);
    }
}

namespace CommLayerInterface
{
    public class CommunicationMessage
    {
        public CommunicationMessage(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }
    }

    public enum ReadWriteStatus
    {
        Read,
        Write
    }
}

namespace NetworkLayout
{
    /// <summary>
    /// A driver on the network; the plug-in only hands it on to the communication manager.
    /// </summary>
    public class NetworkNode
    {
    }
}

namespace DeviceLayerInterface
{
    /// <summary>
    /// The properties a device reports of itself.
    /// </summary>
    public interface IDeviceProperties
    {
    }
}

namespace DeviceLayerInterface.FeatureProperties
{
    public interface IPropertiesDriverTemperatureProtection : IDeviceProperties
    {
        bool? HideEnable { get; }

        bool? DtlHideShutdown { get; }

        bool? DtlHideStopDim { get; }

        int? MaxStartDim { get; }

        int? MaxStopDim { get; }

        int? MaxShutDown { get; }

        int? MinimumDimLevel { get; }
    }
}
