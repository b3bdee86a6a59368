/*
 * Bounds and starting values for the feature's parameters. The thresholds start at 70, 90 and 110
 * and DimLevel at 95, and all of them share a lower bound of 0 except DimLevel, whose range is 90
 * to 100. A device can replace these bounds with its own when InitializeViewModel runs.
 */
namespace FeatureDriverTemperatureProtection
{
    internal partial class Strings
    {
        /// <summary>
        /// Ranges and defaults of the feature's parameters.
        /// </summary>
        internal static class DriverTemperatureProtection
        {
            internal const int DriverTemperatureProtectionParameterRangesMinimumValue = 0;
            internal const int DriverTemperatureProtectionStartDimParameterRangesMaximumValue = 150;
            internal const int DriverTemperatureProtectionStartDimParameterDefaultValue = 70;
            internal const int DriverTemperatureProtectionStopDimParameterDefaultValue = 90;
            internal const int DriverTemperatureProtectionShutDownParameterDefaultValue = 110;
            /// <summary>
            /// A device's MinimumDimLevel takes the place of this lower bound; 80 gives
            /// DimLevel.Min 80 in PluginTests.
            /// </summary>
            internal const int DriverTemperatureProtectionDimLevelParameterRangesMinimumValue = 90;
            internal const int DriverTemperatureProtectionDimLevelParameterRangesMaximumValue = 100;
            internal const int DriverTemperatureProtectionDimLevelParameterDefaultValue = 95;
        }
    }
}
