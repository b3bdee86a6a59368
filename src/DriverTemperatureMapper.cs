using System;
using DeviceLayerInterface;
using DeviceLayerInterface.FeatureProperties;
using FeatureGenerics;
using FeatureGenerics.ViewModel;
using FeatureDriverTemperatureProtection;

/// <summary>
/// Mapper of the device's properties onto the Driver Temperature Protection Feature's view model
/// </summary>
internal static class DriverTemperatureMapper
{
    /// <summary>
    /// Generic Feature Driver Temperature Protection Values.  This function calls the function to set the feature values based on the properties
    /// </summary>
    /// <param name="properties"></param>
    /// <param name="model"></param>
    internal static void ApplyDevicePropertiesToViewModel(IDeviceProperties properties, FeatureViewModel model)
    {
        if (model == null)
        {
            // A null model is rejected before the cast so the caller gets a clear message instead
            // of a null reference later.
            throw new ArgumentException(FeatureGenericStrings.Validator_ViewModelIsNull);
        }

        // The model must be the feature's own data type; any other FeatureViewModel raises
        // InvalidCastException carrying its feature id.
        var featureModel = model as DriverTemperatureProtectionViewModelData;
        if (featureModel == null)
        {
            throw new InvalidCastException(string.Format(FeatureGenericStrings.Validator_ViewModelTypeIncorrect, model.FeatureId));
        }

        // Properties of another type become null here, which skips the copy but still applies the
        // defaults below.
        InitializeFeatureFromProperties(properties as IPropertiesDriverTemperatureProtection, featureModel);
    }

    /// <summary>
    /// Specific Feature DriverTemperatureProtection values.  Sets the feature values using the properties.
    /// </summary>
    /// <param name="properties"></param>
    /// <param name="model"></param>
    private static void InitializeFeatureFromProperties(IPropertiesDriverTemperatureProtection properties, DriverTemperatureProtectionViewModelData model)
    {
        // Must come before the Shutdown setting is overriden.
        model.ShutDown.Max = model.ShutDownDisabledValue;
        // Device limits are copied after ShutDown.Max is set to the disabled value and before the
        // version-dependent defaults, which read the maxima this call may overwrite.
        InternalInitializeModelFromProperties(properties, model);

        // For versions above cm(1) each level starts at its maximum; StartDim is last because its
        // Max may have just been read from the device.
        if (model.FeatureVersion > ConfigurationConstants.cm(1))
        {
            model.StopDim.Value = model.StopDimMaxValue;
            model.ShutDown.Value = model.ShutDownMaxValue;

            // This needs to be set after the driver values are set.
            model.StartDim.Value = model.StartDim.Max;
        }

        // A hidden stop dim caps its range at the disabled value, otherwise at the device maximum.
        model.StopDim.Max = model.HasStopDim ? model.StopDimMaxValue : model.StopDimDisabledValue;

        // If the shutdown values are disabled only, it's possible to have this case come to play.
        if (model.ShutDownMaxValue == model.ShutDownDisabledValue)
        {
            // When the shutdown maximum equals the disabled value, it is replaced by 57 so the two
            // never coincide.
            model.ShutDownMaxValue = 57;
        }

        model.StopDim.SetHasParameter(model.HasStopDim);
        model.ShutDown.SetHasParameter(model.HasShutdown);
    }

    /// <summary>
    /// Specific Feature DriverTemperatureProtection values.  Copies the property values to the model.
    /// </summary>
    /// <param name="properties"></param>
    /// <param name="model"></param>
    private static void InternalInitializeModelFromProperties(IPropertiesDriverTemperatureProtection properties, DriverTemperatureProtectionViewModelData model)
    {
        // Without properties the model keeps all its current values.
        if (properties == null)
        {
            return;
        }

        if (properties.HideEnable != null)
        {
            // The device reports hide flags, so each is inverted: HideEnable true means HasEnabled
            // false; a null flag leaves the model untouched.
            model.HasEnabled = properties.HideEnable.Value == false;
        }

        if (properties.DtlHideShutdown != null)
        {
            model.HasShutdown = properties.DtlHideShutdown.Value == false;
        }

        if (properties.DtlHideStopDim != null)
        {
            model.HasStopDim = properties.DtlHideStopDim.Value == false;
        }

        if (properties.MaxStartDim != null)
        {
            // Convert.ToByte throws OverflowException for values outside 0 to 255, so an
            // out-of-range device limit aborts initialization.
            model.StartDim.Max = Convert.ToByte(properties.MaxStartDim.Value);
        }

        if (properties.MaxStopDim != null)
        {
            model.StopDimMaxValue = Convert.ToByte(properties.MaxStopDim.Value);
        }

        if (properties.MaxShutDown != null)
        {
            model.ShutDownMaxValue = Convert.ToByte(properties.MaxShutDown.Value);
        }

        if (properties.MinimumDimLevel != null)
        {
            model.DimLevel.Min = Convert.ToByte(properties.MinimumDimLevel.Value);
        }
    }
}
