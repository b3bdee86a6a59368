namespace FeatureDriverTemperatureProtection
{
    /// <summary>
    /// The ids the host asks GetScript for: the get id gives the primary layout, the set id the
    /// secondary one.
    /// </summary>
    public static class FDTP
    {
        public const string ScriptIdGetDriverTemperatureProtectionStatus = "GetDriverTemperatureProtectionStatus";

        public const string ScriptIdSetDriverTemperatureProtectionStatus = "SetDriverTemperatureProtectionStatus";
    }
}
