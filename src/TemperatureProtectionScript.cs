/*
 * Base for scripts that read and write driver temperature protection settings on a network node.
 * The constructor registers a single-column DataTable for each setting in FeatureData. The Queue
 * methods clear the matching tables before reads and pass QueueAction a closure over the abstract
 * Read or Write method, so derived classes supply only the device access. Enabled is queued under
 * its own key, while the four values travel together under the Values key.
 */
using CommLayer;
using FeatureGenerics.Scripts;
using Utility;
using System.Data;
using NetworkLayout;
using CommLayerInterface;
using System.Collections.Generic;

internal abstract class TemperatureProtectionScript : FeatureScript
{
    protected abstract void ReadEnabled(NetworkNode node);

    protected abstract void WriteEnabled(bool enabled, NetworkNode node);

    protected abstract void ReadValues(NetworkNode node);

    protected abstract void WriteValues(Dictionary<string, byte> values, NetworkNode node);

    internal TemperatureProtectionScript(ICommunicationManager commManager)
        : base(commManager, null)
    {
        // Each table and its single column share the name of the FeatureData key they are stored
        // under.
        DataTable enabledTable = new DataTable(FeatureSet.DriverTemperatureProtection.Enabled);
        enabledTable.Columns.Add(FeatureSet.DriverTemperatureProtection.Enabled, typeof(bool));

        DataTable startDimTable = new DataTable(FeatureSet.DriverTemperatureProtection.StartDim);
        startDimTable.Columns.Add(FeatureSet.DriverTemperatureProtection.StartDim, typeof(byte));

        DataTable stopDimTable = new DataTable(FeatureSet.DriverTemperatureProtection.StopDim);
        stopDimTable.Columns.Add(FeatureSet.DriverTemperatureProtection.StopDim, typeof(byte));

        DataTable shutDownTable = new DataTable(FeatureSet.DriverTemperatureProtection.ShutDown);
        shutDownTable.Columns.Add(FeatureSet.DriverTemperatureProtection.ShutDown, typeof(byte));

        DataTable dimLevelTable = new DataTable(FeatureSet.DriverTemperatureProtection.DimLevel);
        dimLevelTable.Columns.Add(FeatureSet.DriverTemperatureProtection.DimLevel, typeof(byte));

        FeatureData.Add(FeatureSet.DriverTemperatureProtection.Enabled, enabledTable);
        FeatureData.Add(FeatureSet.DriverTemperatureProtection.StartDim, startDimTable);
        FeatureData.Add(FeatureSet.DriverTemperatureProtection.StopDim, stopDimTable);
        FeatureData.Add(FeatureSet.DriverTemperatureProtection.ShutDown, shutDownTable);
        FeatureData.Add(FeatureSet.DriverTemperatureProtection.DimLevel, dimLevelTable);
    }

    internal void QueueEnabledRead(NetworkNode node)
    {
        // Empties the previous result before the read is queued, so rows from an earlier read do
        // not remain alongside new ones.
        FeatureData[FeatureSet.DriverTemperatureProtection.Enabled].Clear();

        QueueAction(() => { ReadEnabled(node); }, FeatureSet.DriverTemperatureProtection.Enabled,
            ReadWriteStatus.Read, node);
    }

    internal void QueueEnabledWrite(bool enabled, NetworkNode node)
    {
        // Writes leave FeatureData untouched.
        QueueAction(() => { WriteEnabled(enabled, node); }, FeatureSet.DriverTemperatureProtection.Enabled,
            ReadWriteStatus.Write, node);
    }

    internal void QueueValuesRead(NetworkNode node)
    {
        // All four value tables are cleared because one ReadValues call covers them. Values itself
        // has no table in FeatureData.
        FeatureData[FeatureSet.DriverTemperatureProtection.StartDim].Clear();
        FeatureData[FeatureSet.DriverTemperatureProtection.StopDim].Clear();
        FeatureData[FeatureSet.DriverTemperatureProtection.ShutDown].Clear();
        FeatureData[FeatureSet.DriverTemperatureProtection.DimLevel].Clear();

        QueueAction(() => { ReadValues(node); }, FeatureSet.DriverTemperatureProtection.Values,
            ReadWriteStatus.Read, node);
    }

    internal void QueueValuesWrite(Dictionary<string, byte> values, NetworkNode node)
    {
        // The closure holds a reference to the dictionary, so changes made to it before the action
        // runs are what gets written.
        QueueAction(() => { WriteValues(values, node); }, FeatureSet.DriverTemperatureProtection.Values,
            ReadWriteStatus.Write, node);
    }
}
