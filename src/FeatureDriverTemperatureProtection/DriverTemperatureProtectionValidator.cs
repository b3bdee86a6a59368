/*
 * Validates and adjusts the driver temperature protection thresholds (shutdown, stop-dim and
 * start-dim) held in a DriverTemperatureProtectionViewModelData. ValidateViewModel only marks
 * parameters as Invalid, with localized messages, when they exceed their maxima or break the
 * required spacing, and it never changes a value. ValidateProtectionLimits first rejects device
 * maxima that are too low. If the model still reports valid, it clamps values in a fixed order,
 * ShutDown then StopDim then StartDim, and marks each changed parameter as a Warning. Both entry
 * points throw on a null or wrongly typed model and return early when the model is already
 * invalid.
 */
using FeatureGenerics;
using FeatureGenerics.ViewModel;
using System;

namespace FeatureDriverTemperatureProtection
{
    internal static class DriverTemperatureProtectionValidator
    {
        #region Private constants
        
        /// <summary>
        /// Lowest acceptable device maxima: ShutDown.Max must be at least 7 and StopDim.Max at
        /// least 5, while StartDim.Max is rejected only when it equals exactly 0.
        /// </summary>
        private const int DEVICE_MINIMUM_SHUTDOWN_MAX_VALUE = 7;
        private const int DEVICE_MINIMUM_STOPDIM_MAX_VALUE = 5;
        private const int DEVICE_MINIMUM_STARTDIM_MAX_VALUE = 0;
        #endregion
        #region Internal methods

        /// <summary>
        /// Checks only, with no value changes: the stop-dim checks run before the shutdown checks,
        /// and either may set StopDim's status, so a later message replaces an earlier one.
        /// </summary>
        internal static void ValidateViewModel(FeatureViewModel viewModel)
        {
            if(viewModel == null)
                throw new ArgumentException(FeatureGenericStrings.Validator_ViewModelIsNull);

            var concreteViewModel = viewModel as DriverTemperatureProtectionViewModelData;
            if(concreteViewModel == null)
                throw new ArgumentException(string.Format(FeatureGenericStrings.Validator_IncorrectModelProvided, nameof(DriverTemperatureProtectionViewModelData)));

            // A model that already reports invalid is left untouched, so its existing statuses and
            // messages stay as they are.
            if (!concreteViewModel.IsValid)
                return;

            ValidateValues(concreteViewModel);
            ValidateShutDownValues(concreteViewModel);
        }
        internal static void ValidateProtectionLimits(FeatureViewModel viewModel)
        {
            if (viewModel == null)
                throw new ArgumentException(FeatureGenericStrings.Validator_ViewModelIsNull);

            var concreteViewModel = viewModel as DriverTemperatureProtectionViewModelData;
            if (concreteViewModel == null)
                throw new ArgumentException(string.Format(FeatureGenericStrings.Validator_IncorrectModelProvided, nameof(DriverTemperatureProtectionViewModelData)));

            if (!concreteViewModel.IsValid)
                return;

            if (concreteViewModel.HasShutdown)
            {
                if (concreteViewModel.ShutDown.Max < DEVICE_MINIMUM_SHUTDOWN_MAX_VALUE)
                {
                    concreteViewModel.ShutDown.Status = ParameterStatus.Invalid;
                    concreteViewModel.ShutDown.StatusMessage = string.Format(Strings.LocalizedText4,
                        Strings.LocalizedText6);
                }
            }
            if (concreteViewModel.HasStopDim)
            {
                if (concreteViewModel.StopDim.Max < DEVICE_MINIMUM_STOPDIM_MAX_VALUE)
                {
                    concreteViewModel.StopDim.Status = ParameterStatus.Invalid;
                    concreteViewModel.StopDim.StatusMessage = string.Format(Strings.LocalizedText4,
                        Strings.LocalizedText5);
                }
            }
            // Unlike the other two checks, this one has no Has flag guard, so StartDim is always
            // checked.
            if (concreteViewModel.StartDim.Max == DEVICE_MINIMUM_STARTDIM_MAX_VALUE)
            {
                concreteViewModel.StartDim.Status = ParameterStatus.Invalid;
                concreteViewModel.StartDim.StatusMessage = string.Format(Strings.LocalizedText4,
                    Strings.LocalizedText7);
            }

            // IsValid is read again after the limit checks, so clamping is skipped if any of them
            // marked a parameter Invalid.
            if (concreteViewModel.IsValid)
            {
                // The order matters: ShutDown is clamped first, StopDim is then adjusted against it,
                // and StartDim is pulled against that final StopDim.
                ValidateShutDownDependencies(concreteViewModel);
                ValidateStopDimDependencies(concreteViewModel);
                ValidateStartDimDependencies(concreteViewModel);
            }
        }
        #endregion
        #region Private methods
        
        /// <summary>
        /// Runs only when StopDim exists and is not set to its disabled value, so a disabled
        /// stop-dim imposes no gap on StartDim.
        /// </summary>
        private static void ValidateValues(DriverTemperatureProtectionViewModelData concreteViewModel)
        {
            if (concreteViewModel.HasStopDim && !concreteViewModel.StopDim.Value.Equals(concreteViewModel.StopDimDisabledValue))
            {
                if (concreteViewModel.StopDim.Value > concreteViewModel.StopDimMaxValue)
                {
                    concreteViewModel.StopDim.Status = ParameterStatus.Invalid;
                    concreteViewModel.StopDim.StatusMessage = string.Format(Strings.LocalizedText4,
                        Strings.LocalizedText5);
                }
                // StartDim must sit at least DimDistance below StopDim, e.g. StartDim 10,
                // DimDistance 5, StopDim 14 gives 15 > 14, so StartDim is marked Invalid.
                if (concreteViewModel.StartDim.Value + concreteViewModel.DimDistance > concreteViewModel.StopDim.Value)
                {
                    concreteViewModel.StartDim.Status = ParameterStatus.Invalid;
                    concreteViewModel.StartDim.StatusMessage = string.Format(Strings.LocalizedText2,
                        concreteViewModel.DimDistance);
                }
            }
        }
        private static void ValidateShutDownValues(DriverTemperatureProtectionViewModelData concreteViewModel)
        {
            if (concreteViewModel.HasShutdown && !concreteViewModel.ShutDown.Value.Equals(concreteViewModel.ShutDownDisabledValue))
            {
                // The StopDim margin check below is independent of this one, so both ShutDown and
                // StopDim can end up Invalid in one pass.
                if (concreteViewModel.ShutDown.Value > concreteViewModel.ShutDownMaxValue)
                {
                    concreteViewModel.ShutDown.Status = ParameterStatus.Invalid;
                    concreteViewModel.ShutDown.StatusMessage = string.Format(Strings.LocalizedText4,
                        Strings.LocalizedText6);
                }
                // StopDim, when in use, must stay at least StopDimShutdownMinimumMargin below ShutDown.
                if (concreteViewModel.HasStopDim && !concreteViewModel.StopDim.Value.Equals(concreteViewModel.StopDimDisabledValue) &&
                    concreteViewModel.StopDim.Value + concreteViewModel.StopDimShutdownMinimumMargin > concreteViewModel.ShutDown.Value)
                {
                    concreteViewModel.StopDim.Status = ParameterStatus.Invalid;
                    concreteViewModel.StopDim.StatusMessage = string.Format(Strings.LocalizedText3,
                        concreteViewModel.StopDimShutdownMinimumMargin);
                }
            }
        }
        /// <summary>
        /// Clamps an enabled ShutDown down to ShutDownMaxValue and clears its message, and leaves a
        /// disabled or absent shutdown alone.
        /// </summary>
        private static void ValidateShutDownDependencies(DriverTemperatureProtectionViewModelData tempModel)
        {
            if (tempModel.HasShutdown && !tempModel.ShutDown.Value.Equals(tempModel.ShutDownDisabledValue))
            {
                if (tempModel.ShutDown.Value > tempModel.ShutDownMaxValue)
                {
                    tempModel.ShutDown.Value = tempModel.ShutDownMaxValue;
                    tempModel.ShutDown.Status = ParameterStatus.Warning;
                    tempModel.ShutDown.StatusMessage = string.Empty;
                }
            }
        }

        private static void ValidateStopDimDependencies(DriverTemperatureProtectionViewModelData tempModel)
        {
            if (tempModel.HasStopDim)
            {
                // First stage: clamp an enabled StopDim to StopDimMaxValue, before it is compared
                // against the already clamped ShutDown.
                if (!tempModel.StopDim.Value.Equals(tempModel.StopDimDisabledValue))
                {
                    if (tempModel.StopDim.Value > tempModel.StopDimMaxValue)
                    {
                        tempModel.StopDim.Value = tempModel.StopDimMaxValue;
                        tempModel.StopDim.Status = ParameterStatus.Warning;
                        tempModel.StopDim.StatusMessage = string.Empty;
                    }
                }
            }
            if (tempModel.HasStopDim && !tempModel.StopDim.Value.Equals(tempModel.StopDimDisabledValue))
            {
                // Only the disabled value of ShutDown is checked here, not HasShutdown.
                if (!tempModel.ShutDown.Value.Equals(tempModel.ShutDownDisabledValue))
                {
                    if (tempModel.StopDim.Value + tempModel.StopDimShutdownMinimumMargin > tempModel.ShutDown.Value)
                    {
                        // Guards against a negative result: e.g. ShutDown 20, margin 5, StopDim 18
                        // gives 23 > 20, so StopDim becomes 15, but with ShutDown 3 and margin 5
                        // StopDim stays unchanged.
                        if (tempModel.ShutDown.Value >= tempModel.StopDimShutdownMinimumMargin)
                        {
                            // Convert.ToByte throws OverflowException for results outside 0–255,
                            // so the guard above keeps the lower bound.
                            tempModel.StopDim.Value = Convert.ToByte(tempModel.ShutDown.Value - tempModel.StopDimShutdownMinimumMargin);
                            tempModel.StopDim.Status = ParameterStatus.Warning;
                            tempModel.StopDim.StatusMessage = string.Empty;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Lowers StartDim by exactly the shortfall against the final StopDim; this step checks
        /// only HasStopDim, not StopDim's disabled value.
        /// </summary>
        private static void ValidateStartDimDependencies(DriverTemperatureProtectionViewModelData tempModel)
        {
            if (tempModel.HasStopDim)
            {
                if (tempModel.StartDim.Value + tempModel.DimDistance > tempModel.StopDim.Value)
                {
                    // diff is how far StartDim + DimDistance overshoots StopDim, e.g. StartDim 10,
                    // DimDistance 5, StopDim 12 gives diff 3.
                    var diff = tempModel.StartDim.Value + tempModel.DimDistance - tempModel.StopDim.Value;
                    // Adjusts only when StartDim can absorb the whole shortfall (10 ≥ 3 gives
                    // StartDim 7, so 7 + 5 = 12); otherwise StartDim keeps its value and status.
                    if (tempModel.StartDim.Value >= diff)
                    {
                        tempModel.StartDim.Value = Convert.ToByte(tempModel.StartDim.Value - diff);
                        tempModel.StartDim.Status = ParameterStatus.Warning;
                        tempModel.StartDim.StatusMessage = string.Empty;
                    }

                }
            }
        }
        #endregion
    }
}
