/*
 * Reads and writes a driver's temperature-protection settings in device memory banks through the
 * base script's ReadMemoryBank, WriteMemoryBank, UnlockMemoryBank and LockMemoryBank helpers. Each
 * layer reports the one bank it uses. It reads an enabled flag and four byte values into
 * FeatureData tables and writes them back. Every write here unlocks the bank first, writes, then
 * locks it again. The secondary layer inherits from the primary but overrides every member, with
 * its own bank, offsets and byte layout.
 */
using System;
using System.Collections.Generic;
using CommLayer;
using CommLayerInterface;
using NetworkLayout;

/// <summary>
/// Uses bank cm(6). The enabled flag sits at offset cm(7), and the four protection values are
/// spread through a cm(2)-byte block starting at offset cm(4).
/// </summary>
internal class PrimaryTemperatureProtectionLayer : TemperatureProtectionScript
{
    internal PrimaryTemperatureProtectionLayer(ICommunicationManager manager) : base(manager)
    {
    }

    public override List<UInt16> UsedMemoryBanks()
    {
        // Only bank cm(6) is listed; the secondary layer's bank does not appear here.
        return new List<UInt16> { (UInt16)ConfigurationConstants.cm(6) };
    }

    protected override void ReadEnabled(NetworkNode node)
    {
        // Reads one byte at offset cm(7); the callback maps it to a bool that is true only when
        // the byte equals cm(1), so any other value reads as disabled.
        this.ReadMemoryBank((UInt16)ConfigurationConstants.cm(6), (byte)ConfigurationConstants.cm(7), (byte)ConfigurationConstants.cm(1), (CommunicationMessage message) =>
        {
            object[] row = new object[ConfigurationConstants.cm(1)];
            row[ConfigurationConstants.cm(0)] = message.Data[ConfigurationConstants.cm(0)] == ConfigurationConstants.cm(1);
            // Rows.Add appends rather than replaces, so each read adds another one-column row to
            // the Enabled table.
            this.FeatureData[Utility.FeatureSet.DriverTemperatureProtection.Enabled].Rows.Add(row);
        }, node
);
    }

    protected override void WriteEnabled(bool enabled, NetworkNode node)
    {
        // The one-byte write is bracketed by UnlockMemoryBank and LockMemoryBank on the same bank.
        UnlockMemoryBank((UInt16)ConfigurationConstants.cm(6), node);

        byte[] data = new byte[ConfigurationConstants.cm(1)];
        // Enabled is stored as cm(1) and disabled as cm(0), the same encoding ReadEnabled tests
        // against.
        data[ConfigurationConstants.cm(0)] = (byte)(enabled ? ConfigurationConstants.cm(1) : ConfigurationConstants.cm(0));
        this.WriteMemoryBank((UInt16)ConfigurationConstants.cm(6), (byte)ConfigurationConstants.cm(7), data, node);
        LockMemoryBank((UInt16)ConfigurationConstants.cm(6), node);
    }

    protected override void ReadValues(NetworkNode node)
    {
        // Reads the whole cm(2)-byte block from offset cm(4) in one request. The callback takes
        // the dim level, start, stop and shutdown values from positions cm(0), cm(3), cm(5) and
        // cm(9) of message.Data, the positions WriteValues fills.
        this.ReadMemoryBank((UInt16)ConfigurationConstants.cm(6), (byte)ConfigurationConstants.cm(4), (byte)ConfigurationConstants.cm(2), 
            (CommunicationMessage message) =>
        {
            object[] dimLevel = new object[ConfigurationConstants.cm(1)];
            dimLevel[ConfigurationConstants.cm(0)] = message.Data[ConfigurationConstants.cm(0)];
            this.FeatureData[Utility.FeatureSet.DriverTemperatureProtection.DimLevel].Rows.Add(dimLevel);

            object[] startDim = new object[ConfigurationConstants.cm(1)];
            startDim[ConfigurationConstants.cm(0)] = message.Data[ConfigurationConstants.cm(3)];
            this.FeatureData[Utility.FeatureSet.DriverTemperatureProtection.StartDim].Rows.Add(startDim);

            object[] stopDim = new object[ConfigurationConstants.cm(1)];
            stopDim[ConfigurationConstants.cm(0)] = message.Data[ConfigurationConstants.cm(5)];
            this.FeatureData[Utility.FeatureSet.DriverTemperatureProtection.StopDim].Rows.Add(stopDim);

            object[] shutDown = new object[ConfigurationConstants.cm(1)];
            shutDown[ConfigurationConstants.cm(0)] = message.Data[ConfigurationConstants.cm(9)];
            this.FeatureData[Utility.FeatureSet.DriverTemperatureProtection.ShutDown].Rows.Add(shutDown);
        }, node);
    }

    protected override void WriteValues(Dictionary<string, byte> values, NetworkNode node)
    {
        // The buffer is built before UnlockMemoryBank is called, so a values dictionary missing
        // any of the four keys throws KeyNotFoundException before the bank is touched.
        byte[] data = new byte[ConfigurationConstants.cm(2)];
        data[ConfigurationConstants.cm(0)] = values[Utility.FeatureSet.DriverTemperatureProtection.DimLevel];
        // The gaps at positions cm(1), cm(8) and cm(4) are written as cm(0); a new byte array
        // already starts all zero, so any position not assigned here is sent as zero too.
        data[ConfigurationConstants.cm(1)] = (byte)ConfigurationConstants.cm(0);
        data[ConfigurationConstants.cm(3)] = values[Utility.FeatureSet.DriverTemperatureProtection.StartDim];
        data[ConfigurationConstants.cm(8)] = (byte)ConfigurationConstants.cm(0);
        data[ConfigurationConstants.cm(5)] = values[Utility.FeatureSet.DriverTemperatureProtection.StopDim];
        data[ConfigurationConstants.cm(4)] = (byte)ConfigurationConstants.cm(0);
        data[ConfigurationConstants.cm(9)] = values[Utility.FeatureSet.DriverTemperatureProtection.ShutDown];

        UnlockMemoryBank((UInt16)ConfigurationConstants.cm(6), node);

        // Writes the block at offset cm(4), the range ReadValues reads, so the positions filled
        // above must stay in step with that callback.
        this.WriteMemoryBank((UInt16)ConfigurationConstants.cm(6), (byte)ConfigurationConstants.cm(4), data, node);

        LockMemoryBank((UInt16)ConfigurationConstants.cm(6), node);
    }
}

/// <summary>
/// Inherits the primary layer but overrides every member, so the bank cm(6) layout does not apply;
/// everything here uses bank cm(10).
/// </summary>
internal class SecondaryTemperatureProtectionLayer : PrimaryTemperatureProtectionLayer
{
    public SecondaryTemperatureProtectionLayer(ICommunicationManager manager) : base(manager)
    {
    }
    public override List<UInt16> UsedMemoryBanks()
    {
        // Reports only bank cm(10); bank cm(6) is not included.
        return new List<UInt16> { (UInt16)ConfigurationConstants.cm(10) };
    }

    protected override void ReadEnabled(NetworkNode node)
    {
        // Same flag encoding as the primary layer, read from offset cm(11) of bank cm(10).
        this.ReadMemoryBank((UInt16)ConfigurationConstants.cm(10), (byte)ConfigurationConstants.cm(11), (byte)ConfigurationConstants.cm(1), (CommunicationMessage message) =>
        {
            object[] row = new object[ConfigurationConstants.cm(1)];
            row[ConfigurationConstants.cm(0)] = message.Data[ConfigurationConstants.cm(0)] == ConfigurationConstants.cm(1);
            this.FeatureData[Utility.FeatureSet.DriverTemperatureProtection.Enabled].Rows.Add(row);
        }, node);
    }
    protected override void WriteEnabled(bool enabled, NetworkNode node)
    {
        UnlockMemoryBank((UInt16)ConfigurationConstants.cm(10), node);
        byte[] data = new byte[ConfigurationConstants.cm(1)];
        data[ConfigurationConstants.cm(0)] = (byte)(enabled ? ConfigurationConstants.cm(1) : ConfigurationConstants.cm(0));
        this.WriteMemoryBank((UInt16)ConfigurationConstants.cm(10), (byte)ConfigurationConstants.cm(11), data, node); 
        LockMemoryBank((UInt16)ConfigurationConstants.cm(10), node);
    }

    protected override void ReadValues(NetworkNode node)
    {
        // Reads cm(5) bytes from offset cm(5); the four values sit at positions cm(0), cm(1),
        // cm(3) and cm(8) of message.Data, matching WriteValues.
        this.ReadMemoryBank((UInt16)ConfigurationConstants.cm(10), (byte)ConfigurationConstants.cm(5), (byte)ConfigurationConstants.cm(5), (CommunicationMessage message) =>
        {
            object[] dimLevel = new object[ConfigurationConstants.cm(1)];
            dimLevel[ConfigurationConstants.cm(0)] = message.Data[ConfigurationConstants.cm(0)];
            this.FeatureData[Utility.FeatureSet.DriverTemperatureProtection.DimLevel].Rows.Add(dimLevel);

            object[] startDim = new object[ConfigurationConstants.cm(1)];
            startDim[ConfigurationConstants.cm(0)] = message.Data[ConfigurationConstants.cm(1)];
            this.FeatureData[Utility.FeatureSet.DriverTemperatureProtection.StartDim].Rows.Add(startDim);

            object[] stopDim = new object[ConfigurationConstants.cm(1)];
            stopDim[ConfigurationConstants.cm(0)] = message.Data[ConfigurationConstants.cm(3)];
            this.FeatureData[Utility.FeatureSet.DriverTemperatureProtection.StopDim].Rows.Add(stopDim);

            object[] shutDown = new object[ConfigurationConstants.cm(1)];
            shutDown[ConfigurationConstants.cm(0)] = message.Data[ConfigurationConstants.cm(8)];
            this.FeatureData[Utility.FeatureSet.DriverTemperatureProtection.ShutDown].Rows.Add(shutDown);
        }
        , node);
    }

    protected override void WriteValues(Dictionary<string, byte> values, NetworkNode node)
    {
        // Only the four value positions are assigned, and the other positions keep the array's
        // initial zero. As in the primary layer, a missing dictionary key throws before the bank
        // is unlocked.
        byte[] data = new byte[ConfigurationConstants.cm(5)];
        data[ConfigurationConstants.cm(0)] = values[Utility.FeatureSet.DriverTemperatureProtection.DimLevel];
        data[ConfigurationConstants.cm(1)] = values[Utility.FeatureSet.DriverTemperatureProtection.StartDim];
        data[ConfigurationConstants.cm(3)] = values[Utility.FeatureSet.DriverTemperatureProtection.StopDim];
        data[ConfigurationConstants.cm(8)] = values[Utility.FeatureSet.DriverTemperatureProtection.ShutDown];

        UnlockMemoryBank((UInt16)ConfigurationConstants.cm(10), node);

        // The write is bracketed by UnlockMemoryBank and LockMemoryBank on bank cm(10), as in
        // WriteEnabled.
        this.WriteMemoryBank((UInt16)ConfigurationConstants.cm(10), (byte)ConfigurationConstants.cm(5), data, node);

        LockMemoryBank((UInt16)ConfigurationConstants.cm(10), node);
    }
}
