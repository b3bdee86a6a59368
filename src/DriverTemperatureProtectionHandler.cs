/*
 * Moves Driver Temperature Protection settings between a view model and two other forms:
 * FeatureData item tables used for loading and saving, and device reads and writes queued through
 * the feature script. SetFeatureData first checks which items are present against the model's
 * optional capabilities (Enabled, StopDim, ShutDown), then fills a clone of the model and returns
 * it. GetFeatureData does the reverse and builds one single-row table per item. For the device,
 * ReadConfiguration queues a read of all values, and HandleFeatureDataReceived copies the result
 * into TempViewModel when the script reports the Values name. The write methods send values from
 * Model.
 */
using FeatureDriverTemperatureProtection;
using FeatureGenerics;
using FeatureGenerics.DataHandler;
using FeatureGenerics.ViewModel;
using System.Collections.Generic;
using System.Data;
using Utility;

/// <summary>
/// Data Handler for Driver Temperature Protection.
/// It implements handling specific to the Driver Temperature Protection.
/// </summary>
class DriverTemperatureProtectionHandler : FeatureDataHandlerBase, IFileDataHandler
{
    /// <summary>
    /// Passes FeatureSet.DriverTemperatureProtection to the base class as this handler's feature
    /// identity.
    /// </summary>
    public DriverTemperatureProtectionHandler(FeatureViewModel viewModel) 
        : base(viewModel, FeatureSet.DriverTemperatureProtection)
    {
    }

    /// <summary>
    /// The ViewModel instance in correct type.
    /// </summary>
    DriverTemperatureProtectionViewModelData ViewModel => (DriverTemperatureProtectionViewModelData)Model;

    /// <summary>
    /// The ViewModel instance in correct type. Used for configuration.
    /// </summary>
    DriverTemperatureProtectionViewModelData TempViewModel => (DriverTemperatureProtectionViewModelData)TempModel;

    /// <summary>
    /// This method is used to enable/disable save.
    /// </summary>
    /// <returns>True, if save is possible else, false</returns>
    public bool IsDataValidForSaving()
    {
        // Save availability follows the model's own validation. GetFeatureData checks
        // ViewModel.IsValid in the same way, so an invalid model saves no items.
        return Model.IsValid;
    }

    /// <summary>
    /// This method will set data for the feature.
    /// </summary>
    /// <param name="data">The data to be set. Contains data from DCI file/NL/Device.</param>
    /// <param name="allowLoadingEnabled">When true this method will load Enabled value.</param>
    /// <param name="allowLoadingConfiguration">When true this method will load configuration values.</param>
    /// <returns>The viewmodel instance having the configured data. In case of any error, this method will return null.</returns>
    public FeatureViewModel SetFeatureData(FeatureData data, bool allowLoadingEnabled, bool allowLoadingConfiguration)
    {
        // StartDim and DimLevel are required in every data set because the configuration branch
        // below reads them without checking. If either is missing, the load is rejected before
        // anything is cloned.
        if (!IsLoadingValuesPossible(data))
        {
            InvokeErrorMessage(string.Format(FeatureGenericStrings.DataHandler_Error_WhileLoadingFeatureValues, FeatureId), null);
            return null;
        }

        // All loading goes into a clone, so a rejected load leaves the live Model untouched; on
        // success the caller receives the clone, not Model.
        var tempModel = (DriverTemperatureProtectionViewModelData)ViewModel.Clone();

        // Each of the three checks requires an optional item to be present exactly when the model
        // supports it. For example, a model with HasShutdown false and data carrying a ShutDown
        // item makes the method return null.
        if (!EnabledItemMatchesModel(data, tempModel))
        {
            InvokeErrorMessage(string.Format(FeatureGenericStrings.DataHandler_Error_WhileLoadingFeatureValues, FeatureId), null);
            return null;
        }

        if (!ShutDownItemMatchesModel(data, tempModel))
        {
            InvokeErrorMessage(string.Format(FeatureGenericStrings.DataHandler_Error_WhileLoadingFeatureValues, FeatureId), null);
            return null;
        }

        if (!StopDimItemMatchesModel(data, tempModel))
        {
            InvokeErrorMessage(string.Format(FeatureGenericStrings.DataHandler_Error_WhileLoadingFeatureValues, FeatureId), null);
            return null;
        }

        // Enabled is only read when the model has it; EnabledItemMatchesModel has already made
        // sure the item exists in that case, so the index into ItemData cannot miss.
        if (allowLoadingEnabled && tempModel.HasEnabled)
        {
            // Reads row 0 of the column named after the item, which is the layout GetFeatureData
            // writes; the cell is unboxed straight to bool.
            tempModel.FeatureEnabled = (bool)data.ItemData[FeatureSet.DriverTemperatureProtection.Enabled].FeatureData.Rows[0][FeatureSet.DriverTemperatureProtection.Enabled];
        }

        if (allowLoadingConfiguration)
        {
            // Event raising is suspended around the batch of value assignments and resumed once
            // all of them are set.
            tempModel.SuspendEvents();
            // The (byte) cast is an unboxing cast, so the cell must hold a byte; a cell boxed as
            // int throws InvalidCastException.
            tempModel.StartDim.Value = (byte)data.ItemData[FeatureSet.DriverTemperatureProtection.StartDim].FeatureData.Rows[0][FeatureSet.DriverTemperatureProtection.StartDim];

            // StopDim is read only when the model supports it; StopDimItemMatchesModel has already
            // ensured the item exists in that case.
            if(tempModel.HasStopDim)
            {
                tempModel.StopDim.Value = (byte)data.ItemData[FeatureSet.DriverTemperatureProtection.StopDim].FeatureData.Rows[0][FeatureSet.DriverTemperatureProtection.StopDim];
            }

            // Guarded the same way as StopDim, relying on ShutDownItemMatchesModel.
            if (tempModel.HasShutdown)
            {
                tempModel.ShutDown.Value = (byte)data.ItemData[FeatureSet.DriverTemperatureProtection.ShutDown].FeatureData.Rows[0][FeatureSet.DriverTemperatureProtection.ShutDown];
            }

            tempModel.DimLevel.Value = (byte)data.ItemData[FeatureSet.DriverTemperatureProtection.DimLevel].FeatureData.Rows[0][FeatureSet.DriverTemperatureProtection.DimLevel];

            tempModel.ResumeEvents();
        }

        // Validation runs even when neither flag allowed loading, so IsValid on the returned clone
        // always reflects its current contents.
        tempModel.Validate();

        return tempModel;
    }

    /// <summary>
    /// This method will be used to get the data from the feature.
    /// </summary>
    /// <param name="allowSaving">When true this methid will add the features enabled value; else it will skip adding enabled value.</param>
    /// <returns>A data object containing all the feature required datas.</returns>
    public FeatureData GetFeatureData(bool allowSaving)
    {
        // The result carries the model's id extension and version, and it is returned even when no
        // items are added.
        var data = new FeatureData(base.FeatureId, Model.FeatureIdExtension, Model.FeatureVersion);

        // An invalid model raises an error and returns the empty FeatureData instead of null, so
        // callers receive an object with no items.
        if (!ViewModel.IsValid)
        {
            InvokeErrorMessage(string.Format(FeatureGenericStrings.DataHandler_Error_FeatureDataIsInvalid, FeatureId), null);
            return data;
        }

        // When allowSaving is false, only the empty header object is returned.
        if (allowSaving)
        {
            if (this.ViewModel.HasEnabled)
            {
                // Every item is stored as a DataTable named after the item, with one column of the
                // same name and a single row; SetFeatureData reads it back through Rows[0][name].
                DataTable enabledTable = new DataTable(FeatureSet.DriverTemperatureProtection.Enabled);
                enabledTable.Columns.Add(FeatureSet.DriverTemperatureProtection.Enabled, typeof(bool));
                enabledTable.Rows.Add(ViewModel.FeatureEnabled);
                var enabledItem = new FeatureItemData() { ItemName = FeatureSet.DriverTemperatureProtection.Enabled, FeatureData = enabledTable };
                data.ItemData.Add(enabledItem.ItemName, enabledItem);
            }

            DataTable startDimTable = new DataTable(FeatureSet.DriverTemperatureProtection.StartDim);
            startDimTable.Columns.Add(FeatureSet.DriverTemperatureProtection.StartDim, typeof(byte));
            startDimTable.Rows.Add(ViewModel.StartDim.Value);
            var startDimItem = new FeatureItemData() { ItemName = FeatureSet.DriverTemperatureProtection.StartDim, FeatureData = startDimTable };
            data.ItemData.Add(startDimItem.ItemName, startDimItem);

            // StopDim and ShutDown are added only when the model has them, matching the presence
            // rule SetFeatureData enforces. Data written here therefore loads back into a model
            // with the same capabilities.
            if (ViewModel.HasStopDim)
            {
                DataTable stopDimTable = new DataTable(FeatureSet.DriverTemperatureProtection.StopDim);
                stopDimTable.Columns.Add(FeatureSet.DriverTemperatureProtection.StopDim, typeof(byte));
                // The item holds a reference to the table, so the row added on the next line still
                // ends up in the item.
                var stopDimItem = new FeatureItemData() { ItemName = FeatureSet.DriverTemperatureProtection.StopDim, FeatureData = stopDimTable };
                stopDimTable.Rows.Add(ViewModel.StopDim.Value);
                data.ItemData.Add(stopDimItem.ItemName, stopDimItem);
            }

            if (ViewModel.HasShutdown)
            {
                DataTable shutDownTable = new DataTable(FeatureSet.DriverTemperatureProtection.ShutDown);
                shutDownTable.Columns.Add(FeatureSet.DriverTemperatureProtection.ShutDown, typeof(byte));
                var shutDownItem = new FeatureItemData() { ItemName = FeatureSet.DriverTemperatureProtection.ShutDown, FeatureData = shutDownTable };
                shutDownTable.Rows.Add(ViewModel.ShutDown.Value);
                data.ItemData.Add(shutDownItem.ItemName, shutDownItem);
            }

            DataTable dimLevelTable = new DataTable(FeatureSet.DriverTemperatureProtection.DimLevel);
            dimLevelTable.Columns.Add(FeatureSet.DriverTemperatureProtection.DimLevel, typeof(byte));
            dimLevelTable.Rows.Add(ViewModel.DimLevel.Value);
            var dimLevelItem = new FeatureItemData() { ItemName = FeatureSet.DriverTemperatureProtection.DimLevel, FeatureData = dimLevelTable };
            data.ItemData.Add(dimLevelItem.ItemName, dimLevelItem);
        }
        return data;
    }

    /// <summary>
    /// Handles Driver Temperature Protection data received from the device.
    /// </summary>
    /// <param name="featureName">The name of the feature.</param>
    public override void HandleFeatureDataReceived(string featureName)
    {
        // Only the Values notification is handled here; any other feature name, including Enabled,
        // is ignored.
        if(featureName == FeatureSet.DriverTemperatureProtection.Values)
        {
            // The Enabled table is fetched from the script only when the model supports Enabled.
            // Field<bool> throws if the cell is DBNull.
            if (TempViewModel.HasEnabled)
            {
                var table = Script.GetData(FeatureSet.DriverTemperatureProtection.Enabled);
                TempViewModel.FeatureEnabled = table.Rows[0].Field<bool>(FeatureSet.DriverTemperatureProtection.Enabled);
            }

            // Device results are written to TempViewModel, the configuration copy, and not to
            // Model.
            var data = Script.GetData(FeatureSet.DriverTemperatureProtection.StartDim);
            TempViewModel.StartDim.Value = data.Rows[0].Field<byte>(FeatureSet.DriverTemperatureProtection.StartDim);

            data = Script.GetData(FeatureSet.DriverTemperatureProtection.StopDim);
            TempViewModel.StopDim.Value = data.Rows[0].Field<byte>(FeatureSet.DriverTemperatureProtection.StopDim);

            data = Script.GetData(FeatureSet.DriverTemperatureProtection.ShutDown);
            TempViewModel.ShutDown.Value = data.Rows[0].Field<byte>(FeatureSet.DriverTemperatureProtection.ShutDown);

            data = Script.GetData(FeatureSet.DriverTemperatureProtection.DimLevel);
            TempViewModel.DimLevel.Value = data.Rows[0].Field<byte>(FeatureSet.DriverTemperatureProtection.DimLevel);
        }
    }

    /// <summary>
    /// To read Enabled feature value
    /// </summary>
    public override void ReadEnabled()
    {
        // When the model has no Enabled item, nothing is queued.
        if (Model.HasEnabled)
        {
            // Script must be a PrimaryTemperatureProtectionLayer, otherwise this cast throws
            // before anything is queued.
            TemperatureProtectionScript driverTemperatureProtectionScript = (PrimaryTemperatureProtectionLayer)Script;
            // The queuing call is wrapped in a lambda and handed to ExecuteReadWriteFunction
            // together with the item name.
            ExecuteReadWriteFunction(() => driverTemperatureProtectionScript.QueueEnabledRead(ReadNode), FeatureSet.DriverTemperatureProtection.Enabled);
        }
    }

    /// <summary>
    /// To write Enabled feature value
    /// </summary>
    public override void WriteEnabled()
    {
        if (Model.HasEnabled)
        {
            TemperatureProtectionScript driverTemperatureProtectionScript = (PrimaryTemperatureProtectionLayer)Script;
            // The value written comes from Model.FeatureEnabled, not from TempViewModel.
            ExecuteReadWriteFunction(() => driverTemperatureProtectionScript.QueueEnabledWrite(Model.FeatureEnabled, WriteNode), FeatureSet.DriverTemperatureProtection.Enabled);
        }
    }

    /// <summary>
    /// To read feature configuraton value
    /// </summary>
    public override void ReadConfiguration()
    {
        TemperatureProtectionScript script = (PrimaryTemperatureProtectionLayer)Script;
        // One queued read covers all configuration values; the result comes back through
        // HandleFeatureDataReceived under the Values name.
        ExecuteReadWriteFunction(() => script.QueueValuesRead(ReadNode), FeatureSet.DriverTemperatureProtection.Values);
    }

    /// <summary>
    /// To write feature configuraton value
    /// </summary>
    public override void WriteConfiguration()
    {
        // The values are keyed by item name and sent together in a single queued write.
        var values = new Dictionary<string, byte>
        {
            { FeatureSet.DriverTemperatureProtection.StartDim, ViewModel.StartDim.Value },
            { FeatureSet.DriverTemperatureProtection.StopDim, ViewModel.StopDim.Value },
            { FeatureSet.DriverTemperatureProtection.ShutDown, ViewModel.ShutDown.Value },
            { FeatureSet.DriverTemperatureProtection.DimLevel, ViewModel.DimLevel.Value }
        };
        TemperatureProtectionScript script = (PrimaryTemperatureProtectionLayer)Script;
        ExecuteReadWriteFunction(() => script.QueueValuesWrite(values, WriteNode), FeatureSet.DriverTemperatureProtection.Values);
    }

    /// <summary>
    /// True only when both always-present items, StartDim and DimLevel, are in the data; the
    /// optional items are checked by the three methods below.
    /// </summary>
    private static bool IsLoadingValuesPossible(FeatureData data) => data.ItemData.ContainsKey(FeatureSet.DriverTemperatureProtection.StartDim) 
                                                                 && data.ItemData.ContainsKey(FeatureSet.DriverTemperatureProtection.DimLevel); 

    /// <summary>
    /// Returns true when the presence of an Enabled item matches HasEnabled. For example,
    /// HasEnabled true with no Enabled item, or HasEnabled false with one present, raises an error
    /// and returns false.
    /// </summary>
    private bool EnabledItemMatchesModel(FeatureData data, DriverTemperatureProtectionViewModelData tempModel)
    {
        if (tempModel.HasEnabled)
        {
            if (!data.ItemData.ContainsKey(FeatureSet.DriverTemperatureProtection.Enabled))
            {
                InvokeErrorMessage(string.Format(FeatureGenericStrings.DataHandler_Error_WhileLoadingFeatureValues, FeatureId), null);
                return false;
            }
        }
        else if (data.ItemData.ContainsKey(FeatureSet.DriverTemperatureProtection.Enabled))
        {
            InvokeErrorMessage(string.Format(FeatureGenericStrings.DataHandler_Error_WhileLoadingFeatureValues, FeatureId), null);
            return false;
        }

        return true;
    }
    /// <summary>
    /// Applies the same presence rule to ShutDown against HasShutdown.
    /// </summary>
    private bool ShutDownItemMatchesModel(FeatureData data, DriverTemperatureProtectionViewModelData tempModel)
    {
        if (tempModel.HasShutdown)
        {
            if (!data.ItemData.ContainsKey(FeatureSet.DriverTemperatureProtection.ShutDown))
            {
                InvokeErrorMessage(string.Format(FeatureGenericStrings.DataHandler_Error_WhileLoadingFeatureValues, FeatureId), null);
                return false;
            }
        }
        else if (data.ItemData.ContainsKey(FeatureSet.DriverTemperatureProtection.ShutDown))
        {
            InvokeErrorMessage(string.Format(FeatureGenericStrings.DataHandler_Error_WhileLoadingFeatureValues, FeatureId), null);
            return false;
        }

        return true;
    }
    /// <summary>
    /// Applies the same presence rule to StopDim against HasStopDim.
    /// </summary>
    private bool StopDimItemMatchesModel(FeatureData data, DriverTemperatureProtectionViewModelData tempModel)
    {
        if (tempModel.HasStopDim)
        {
            if (!data.ItemData.ContainsKey(FeatureSet.DriverTemperatureProtection.StopDim))
            {
                InvokeErrorMessage(string.Format(FeatureGenericStrings.DataHandler_Error_WhileLoadingFeatureValues, FeatureId), null);
                return false;
            }
        }
        else if (data.ItemData.ContainsKey(FeatureSet.DriverTemperatureProtection.StopDim))
        {
            InvokeErrorMessage(string.Format(FeatureGenericStrings.DataHandler_Error_WhileLoadingFeatureValues, FeatureId), null);
            return false;
        }

        return true;
    }
}
