/*
 * Drives the plug-in's view model and data handler without any driver traffic: defaults, device
 * properties, validation, correction and saving to and loading from file data. Devices from Device
 * hide the enabled flag and set maxima of 120 and 130, with 140 for ShutDown unless given. The
 * Validate and CorrectModel cases pin down the distance and switch-off rules with concrete byte
 * values. The SetFeatureData cases check that a loaded model reaches the host only as a clone that
 * the host copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DriverSimulation;
using FeatureDriverTemperatureProtection;
using FeatureGenerics;
using FeatureGenerics.DataHandler;
using FeatureGenerics.ViewModel;
using Xunit;
using Plugin = FeatureDriverTemperatureProtection.FeatureDriverTemperatureProtection;

public class PluginTests
{
    private readonly Plugin _plugin = new Plugin();

    /// <summary>
    /// InitializeViewModel runs only when properties are given, so Model() alone yields the
    /// plug-in's defaults.
    /// </summary>
    private DriverTemperatureProtectionViewModelData Model(int version = 1, SimulatedDriver properties = null)
    {
        var model = (DriverTemperatureProtectionViewModelData)_plugin.GetViewModel(version);
        if (properties != null)
        {
            _plugin.InitializeViewModel(properties, model);
        }
        return model;
    }

    /// <summary>
    /// HideEnable true gives models without the enabled flag. The two maxima can be varied to
    /// trigger the correction cases.
    /// </summary>
    private static SimulatedDriver Device(int maxShutDown = 140, int maxStopDim = 130) => new SimulatedDriver(9, 10)
    {
        HideEnable = true,
        DtlHideShutdown = false,
        DtlHideStopDim = false,
        MaxStartDim = 120,
        MaxStopDim = maxStopDim,
        MaxShutDown = maxShutDown,
        MinimumDimLevel = 80
    };

    /// <summary>
    /// Joins the keys of the Invalid parameters with commas in dictionary order, and gives an empty
    /// string when none is Invalid.
    /// </summary>
    private static string InvalidParameters(FeatureViewModel model) =>
        string.Join(",", model.Parameters.Where(pair => pair.Value.Status == ParameterStatus.Invalid).Select(pair => pair.Key));

    [Fact]
    public void GetViewModel_GivesDefaultsWithResourceNamesThatValidateClean()
    {
        var model = Model();

        // The exact type is DriverTemperatureProtectionViewModel, while Model casts it to
        // DriverTemperatureProtectionViewModelData.
        Assert.IsType<DriverTemperatureProtectionViewModel>(model);
        Assert.Equal(new byte[] { 70, 90, 110, 95 }, new[] { model.StartDim.Value, model.StopDim.Value, model.ShutDown.Value, model.DimLevel.Value });
        Assert.All(model.Parameters.Values, parameter => Assert.False(string.IsNullOrEmpty(parameter.ReadableValueName)));
        model.Validate();
        Assert.True(model.IsValid);
    }

    [Theory]
    [InlineData(1, 70, 90, 110)]
    [InlineData(2, 120, 130, 140)]
    public void InitializeViewModel_CopiesDevicePropertiesAndStartsLaterVersionsAtMaxima(int version, byte startDim, byte stopDim, byte shutDown)
    {
        var model = Model(version, Device());

        Assert.False(model.HasEnabled);
        Assert.True(model.HasStopDim && model.HasShutdown);
        Assert.Equal(120, model.StartDim.Max);
        Assert.Equal(130, model.StopDim.Max);
        Assert.Equal(80, model.DimLevel.Min);
        Assert.Equal(new[] { startDim, stopDim, shutDown }, new[] { model.StartDim.Value, model.StopDim.Value, model.ShutDown.Value });
    }

    [Fact]
    public void InitializeViewModel_RejectsNullAndForeignModels()
    {
        // A null model throws ArgumentException, and a model of another type throws
        // InvalidCastException.
        Assert.Throws<ArgumentException>(() => _plugin.InitializeViewModel(Device(), null));
        Assert.Throws<InvalidCastException>(() => _plugin.InitializeViewModel(Device(), new OtherModel()));
    }

    [Theory]
    [InlineData(75, 90, 110, "StartDim")]
    [InlineData(70, 109, 110, "StopDim")]
    [InlineData(70, 90, 151, "ShutDown")]
    [InlineData(140, 255, 255, "")]
    [InlineData(70, 255, 110, "")]
    public void Validate_AppliesDistanceMarginAndMaximaButSkipsDisabledThresholds(byte startDim, byte stopDim, byte shutDown, string invalid)
    {
        var model = Model();
        model.StartDim.Value = startDim;
        model.StopDim.Value = stopDim;
        model.ShutDown.Value = shutDown;

        model.Validate();

        Assert.Equal(invalid, InvalidParameters(model));
    }

    [Fact]
    public void CorrectModel_PullsStopDimAndStartDimDownWithWarning()
    {
        // The model starts at 120, 130 and 131.
        var model = Model(2, Device(maxShutDown: 131));

        model.CorrectModelDelegate(model);

        // StopDim 129 sits 2 below ShutDown 131 and passes, while StartDim must come down to 89.
        Assert.Equal(129, model.StopDim.Value);
        Assert.Equal(89, model.StartDim.Value);
        Assert.Equal(ParameterStatus.Warning, model.StopDim.Status);
        Assert.Equal(ParameterStatus.Warning, model.StartDim.Status);
        // Validate replaces each Warning with Valid, so the corrected model is fully valid.
        model.Validate();
        Assert.True(model.IsValid);
    }

    [Fact]
    public void CorrectModel_LeavesSwitchedOffStopDimOff()
    {
        var model = Model();
        // 255 is the off value for StopDim, and the correction keeps it.
        model.StopDim.Value = 255;

        model.CorrectModelDelegate(model);

        Assert.Equal(255, model.StopDim.Value);
    }

    [Fact]
    public void CorrectModel_MarksTooSmallDeviceMaximumInvalid()
    {
        // The device allows StopDim only up to 4, which leaves no room below it for StartDim.
        var model = Model(2, Device(maxStopDim: 4));

        model.CorrectModelDelegate(model);

        Assert.Equal("StopDim", InvalidParameters(model));
        // The correction does not move StopDim; it marks it Invalid and keeps the value 4.
        Assert.Equal(4, model.StopDim.Value);
    }

    [Fact]
    public void GetFeatureData_SavesOneRowPerItemOrReportsInvalidModel()
    {
        var model = Model();
        var handler = (IFileDataHandler)_plugin.GetDataHandler(model);
        var errors = new List<string>();
        ((FeatureDataHandlerBase)handler).ErrorMessage += (message, exception) => errors.Add(message);

        var data = handler.GetFeatureData(true);
        Assert.True(handler.IsDataValidForSaving());
        // Each item is one single-row table, named and ordered as listed, with the value stored as
        // a byte under a column of the item's name.
        Assert.Equal(new[] { "Enabled", "StartDim", "StopDim", "ShutDown", "DimLevel" }, data.ItemData.Keys);
        Assert.All(data.ItemData.Values, item => Assert.Equal(1, item.FeatureData.Rows.Count));
        Assert.Equal((byte)70, data.ItemData["StartDim"].FeatureData.Rows[0]["StartDim"]);
        Assert.Empty(errors);

        // StartDim 85 is 5 below StopDim 90 and fails the margin. Once validated, the model can no
        // longer be saved, GetFeatureData yields no items, and exactly one error is raised.
        model.StartDim.Value = 85;
        model.Validate();
        Assert.False(handler.IsDataValidForSaving());
        Assert.Empty(handler.GetFeatureData(true).ItemData);
        Assert.Single(errors);
    }

    [Fact]
    public void SetFeatureData_ReturnsValidatedCloneThatTheHostCopies()
    {
        var saved = Model();
        saved.FeatureEnabled = false;
        saved.StartDim.Value = 60;
        var data = ((IFileDataHandler)_plugin.GetDataHandler(saved)).GetFeatureData(true);
        var model = Model();
        var changes = 0;
        model.ViewModelChanged += (sender, isUserChange) => changes++;

        var loaded = ((IFileDataHandler)_plugin.GetDataHandler(model)).SetFeatureData(data, true, true);

        // Loading leaves the handler's model at 70; the data arrives only as a separate, validated
        // model.
        Assert.NotSame(model, loaded);
        Assert.Equal(70, model.StartDim.Value);
        Assert.Equal(60, ((DriverTemperatureProtectionViewModelData)loaded).StartDim.Value);
        Assert.True(loaded.IsValid);
        model.Copy(loaded);
        // One ViewModelChanged event is counted across the loading and the Copy, which is what
        // brings the disabled flag and StartDim 60 into model.
        Assert.Equal(1, changes);
        Assert.False(model.FeatureEnabled);
        Assert.Equal(60, model.StartDim.Value);
    }

    [Theory]
    [InlineData("StartDim", true)]
    [InlineData("DimLevel", true)]
    [InlineData("Enabled", true)]
    [InlineData("StopDim", true)]
    [InlineData("ShutDown", true)]
    [InlineData("Enabled", false)]
    [InlineData("StopDim", false)]
    [InlineData("ShutDown", false)]
    public void SetFeatureData_RejectsDataWhoseItemsDoNotMatchTheModel(string item, bool modelHasItem)
    {
        var data = ((IFileDataHandler)_plugin.GetDataHandler(Model())).GetFeatureData(true);
        var model = Model();
        if (modelHasItem)
        {
            data.ItemData.Remove(item);
        }
        else
        {
            // Each Hide property is true only for the item under test, so the model lacks exactly
            // that item.
            _plugin.InitializeViewModel(new SimulatedDriver { HideEnable = item == "Enabled", DtlHideStopDim = item == "StopDim", DtlHideShutdown = item == "ShutDown" }, model);
        }
        var handler = _plugin.GetDataHandler(model);
        var errors = 0;
        handler.ErrorMessage += (message, exception) => errors++;

        Assert.Null(((IFileDataHandler)handler).SetFeatureData(data, true, true));
        Assert.NotEqual(0, errors);
    }

    [Fact]
    public void EqualsViewModelFromDevice_ComparesWhatItIsAskedTo()
    {
        var model = Model();
        var fromDevice = (DriverTemperatureProtectionViewModelData)model.Clone();
        Assert.True(model.EqualsViewModelFromDevice(fromDevice, true, true));

        // StartDim and the enabled flag now both differ, so each flag alone makes the comparison
        // fail, and only with both flags off does it pass.
        fromDevice.StartDim.Value = 60;
        fromDevice.FeatureEnabled = false;
        Assert.False(model.EqualsViewModelFromDevice(fromDevice, false, true));
        Assert.False(model.EqualsViewModelFromDevice(fromDevice, true, false));
        Assert.True(model.EqualsViewModelFromDevice(fromDevice, false, false));
    }

    /// <summary>
    /// Another feature's model with an empty parameter dictionary, used to provoke the
    /// InvalidCastException.
    /// </summary>
    private sealed class OtherModel : FeatureViewModel
    {
        public OtherModel() : base("Other", "Other", 1, null)
        {
        }

        public override object Clone() => new OtherModel();

        public override void InitializeParameterDictionary()
        {
        }
    }
}
