/*
 * Holds the driver temperature protection settings as four byte parameters (start dim, stop dim,
 * shut down and dim level), keyed by FeatureSet names in the inherited Parameters dictionary. The
 * public constructor builds that dictionary and then fills its ranges and defaults from the
 * Strings constants. The clone constructor builds a fresh dictionary and copies the values from
 * the source. Stop dim and shut down use 255 as a disabled value, which bounds their range and
 * lets a device comparison skip them. Validation and correction go to
 * DriverTemperatureProtectionValidator through the inherited delegates.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Utility;
using FeatureGenerics.ViewModel;

namespace FeatureDriverTemperatureProtection
{
    public class DriverTemperatureProtectionViewModelData : FeatureViewModel
    {
        /// <summary>
        /// Only exposed through StopDimShutdownMinimumMargin.
        /// </summary>
        private const int STOP_DIM_SHUTDOWN_MINIMUM_MARGIN = 2;

        /// <summary>
        /// 255 is byte.MaxValue. It is the Max of ShutDown and StopDim, the value their
        /// DynamicVisibilityParameter reports when hidden, and the marker EqualsViewModelFromDevice
        /// uses to relax its comparison.
        /// </summary>
        private const byte SHUTDOWN_DISABLED_VALUE = 255;
        private const byte STOP_DIM_DISABLED_VALUE = 255;

        public DriverTemperatureProtectionViewModelData(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null)
            : base(featureId, readableName, featureVersion, featureIdExtension)
        {
            // Must run before SetValuesFromParameterDictionary, whose StartDim, StopDim, ShutDown
            // and DimLevel accessors cast entries out of Parameters and would throw on a missing
            // key.
            InitializeParameterDictionary();

            SetValuesFromParameterDictionary();

            ValidateModelDelegate = DriverTemperatureProtectionValidator.ValidateViewModel;
            CorrectModelDelegate = DriverTemperatureProtectionValidator.ValidateProtectionLimits;
        }


        /// <summary>
        /// Used only by Clone. A new dictionary is built so the clone's Parameter objects are
        /// separate instances from the source's. The four plain fields are set before base.Copy,
        /// which here is the FeatureViewModel implementation and not this class's override, so no
        /// type check or change notification happens.
        /// </summary>
        private DriverTemperatureProtectionViewModelData(DriverTemperatureProtectionViewModelData model)
            : base(model.FeatureId, model.ReadableName, model.FeatureVersion, model.FeatureIdExtension)
        {
            ValidateModelDelegate = DriverTemperatureProtectionValidator.ValidateViewModel;
            CorrectModelDelegate = DriverTemperatureProtectionValidator.ValidateProtectionLimits;

            InitializeParameterDictionary();

            HasShutdown = model.HasShutdown;
            HasStopDim = model.HasStopDim;
            ShutDownMaxValue = model.ShutDownMaxValue;
            StopDimMaxValue = model.StopDimMaxValue;
            base.Copy(model);
        }

        public byte ShutDownDisabledValue => SHUTDOWN_DISABLED_VALUE;

        public byte StopDimDisabledValue => STOP_DIM_DISABLED_VALUE;

        /// <summary>
        /// Defaults to the start dim range maximum, not to the 255 disabled value.
        /// </summary>
        public byte ShutDownMaxValue { get; set; }

        public byte StopDimMaxValue { get; set; }

        /// <summary>
        /// Direct cast of the dictionary entry. A different entry type throws InvalidCastException.
        /// </summary>
        public Parameter<byte> StartDim => (Parameter<byte>)Parameters[FeatureSet.DriverTemperatureProtection.StartDim];

        public DynamicVisibilityParameter<byte> StopDim => (DynamicVisibilityParameter<byte>)Parameters[FeatureSet.DriverTemperatureProtection.StopDim];

        public DynamicVisibilityParameter<byte> ShutDown => (DynamicVisibilityParameter<byte>)Parameters[FeatureSet.DriverTemperatureProtection.ShutDown];

        public Parameter<byte> DimLevel => (Parameter<byte>)Parameters[FeatureSet.DriverTemperatureProtection.DimLevel];

        /// <summary>
        /// Counts half-unit steps from DimLevel.Min to the dim level range maximum. For example, a
        /// maximum of 100 and a Min of 15 give (100 - 15) / 0.5 = 170. Ceiling rounds up when the
        /// difference is fractional.
        /// </summary>
        public int DimDistance => (int)Math.Ceiling((Strings.DriverTemperatureProtection.DriverTemperatureProtectionDimLevelParameterRangesMaximumValue - DimLevel.Min) / 0.5);

        public int StopDimShutdownMinimumMargin => STOP_DIM_SHUTDOWN_MINIMUM_MARGIN;

        public bool HasShutdown { get; set; }

        public bool HasStopDim { get; set; }

        public override object Clone()
        {
            return new DriverTemperatureProtectionViewModelData(this);
        }

        public override void Copy(FeatureViewModel model)
        {
            // Any other model type is rejected with ArgumentException instead of being partly
            // copied.
            if (!(model is DriverTemperatureProtectionViewModelData driverTemperatureProtection))
                throw new ArgumentException($"Supplied model isn't of a suitable Type to clone {nameof(DriverTemperatureProtectionViewModelData)}.");

            base.Copy(model);
            HasShutdown = driverTemperatureProtection.HasShutdown;
            HasStopDim = driverTemperatureProtection.HasStopDim;
            ShutDownMaxValue = driverTemperatureProtection.ShutDownMaxValue;
            StopDimMaxValue = driverTemperatureProtection.StopDimMaxValue;
            InvokeViewModelChanged(false);
        }

        /// <summary>
        /// FeatureVersion, HasEnabled, StopDim and ShutDown values are always compared, and
        /// FeatureEnabled only when compareEnable is set. A hidden DynamicVisibilityParameter
        /// reports 255 and so counts as disabled here.
        /// </summary>
        public override bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            if (!(other is DriverTemperatureProtectionViewModelData otherFeature))
                return false;

            bool isEqual = FeatureVersion == otherFeature.FeatureVersion;

            isEqual &= HasEnabled == otherFeature.HasEnabled &&
                 (!compareEnable || FeatureEnabled == otherFeature.FeatureEnabled) &&
                 StopDim.Value == otherFeature.StopDim.Value &&
                 ShutDown.Value == otherFeature.ShutDown.Value;

            // Holds readable names, not keys, so they must match the names given to the parameters
            // in InitializeParameterDictionary.
            List<string> paramsAllowedToBeDifferent = new List<string>();

            // Only this instance's values decide the exclusions. The other model's values were
            // already compared directly above.
            if (ShutDown.Value.Equals(SHUTDOWN_DISABLED_VALUE))
            {
                paramsAllowedToBeDifferent.Add(Strings.LocalizedText8);
            }

            if (StopDim.Value.Equals(STOP_DIM_DISABLED_VALUE))
            {
                paramsAllowedToBeDifferent.Add(Strings.LocalizedText10);
            }

            // The ternary binds last. Without configuration comparison, or with nothing disabled,
            // EqualsWithParams decides. Otherwise all parameters except the disabled ones must
            // match.
            isEqual &= !compareConfiguration || !paramsAllowedToBeDifferent.Any()
                ? EqualsWithParams(otherFeature, compareEnable, compareConfiguration)
                : ParametersAreEqualExcept(paramsAllowedToBeDifferent, otherFeature);

            return isEqual;
        }

        /// <summary>
        /// Sealed so that the constructor's call cannot dispatch into a further subclass. Each call
        /// replaces the whole dictionary, discarding earlier parameter objects and values.
        /// </summary>
        public sealed override void InitializeParameterDictionary()
        {
            Parameters =
                new Dictionary<string, Parameter>
                {
                    {
                        FeatureSet.DriverTemperatureProtection.StartDim,
                        new Parameter<byte>(
                            FeatureSet.DriverTemperatureProtection.StartDim,
                            Strings.LocalizedText9)
                    },
                    {
                        FeatureSet.DriverTemperatureProtection.StopDim,
                        new DynamicVisibilityParameter<byte>(
                            FeatureSet.DriverTemperatureProtection.StopDim,
                            Strings.LocalizedText10,
                            StopDimDisabledValue)
                    },
                    {
                        FeatureSet.DriverTemperatureProtection.ShutDown,
                        new DynamicVisibilityParameter<byte>(
                            FeatureSet.DriverTemperatureProtection.ShutDown,
                            Strings.LocalizedText8,
                            ShutDownDisabledValue)
                    },
                    {
                        FeatureSet.DriverTemperatureProtection.DimLevel,
                        new Parameter<byte>(
                            FeatureSet.DriverTemperatureProtection.DimLevel,
                            Strings.LocalizedText1)
                    }
                };
        }

        /// <summary>
        /// Called only by the public constructor, after the dictionary exists. Each parameter gets
        /// its Min and Max before its Value.
        /// </summary>
        private void SetValuesFromParameterDictionary()
        {
            _enabled = true;

            HasShutdown = true;
            HasStopDim = true;
            ShutDownMaxValue = (byte)Strings.DriverTemperatureProtection.DriverTemperatureProtectionStartDimParameterRangesMaximumValue;
            // Both maximums take the start dim range maximum.
            StopDimMaxValue = (byte)Strings.DriverTemperatureProtection.DriverTemperatureProtectionStartDimParameterRangesMaximumValue;

            StartDim.Min = (byte)Strings.DriverTemperatureProtection.DriverTemperatureProtectionParameterRangesMinimumValue;
            StartDim.Max = (byte)Strings.DriverTemperatureProtection.DriverTemperatureProtectionStartDimParameterRangesMaximumValue;
            StartDim.Value = (byte)Strings.DriverTemperatureProtection.DriverTemperatureProtectionStartDimParameterDefaultValue;

            StopDim.Min = (byte)Strings.DriverTemperatureProtection.DriverTemperatureProtectionParameterRangesMinimumValue;
            // Max is the disabled value, so 255 stays a valid stop dim setting.
            StopDim.Max = STOP_DIM_DISABLED_VALUE;
            StopDim.Value = (byte)Strings.DriverTemperatureProtection.DriverTemperatureProtectionStopDimParameterDefaultValue;

            ShutDown.Min = (byte)Strings.DriverTemperatureProtection.DriverTemperatureProtectionParameterRangesMinimumValue;
            ShutDown.Max = SHUTDOWN_DISABLED_VALUE;
            ShutDown.Value = (byte)Strings.DriverTemperatureProtection.DriverTemperatureProtectionShutDownParameterDefaultValue;

            DimLevel.Min = (byte)Strings.DriverTemperatureProtection.DriverTemperatureProtectionDimLevelParameterRangesMinimumValue;
            DimLevel.Max = (byte)Strings.DriverTemperatureProtection.DriverTemperatureProtectionDimLevelParameterRangesMaximumValue;
            DimLevel.Value = (byte)Strings.DriverTemperatureProtection.DriverTemperatureProtectionDimLevelParameterDefaultValue;
        }
    }
}
