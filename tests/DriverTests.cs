/*
 * Writes a model through each script layout into a simulated driver, then checks the bytes in the
 * driver's bank and reads them back. The first test reads with a fresh model and handler, so only
 * the driver's bytes carry the values across. The second test shows that a model without the
 * enabled flag never touches the enable byte.
 */
using System.Linq;
using DriverSimulation;
using FeatureDriverTemperatureProtection;
using Xunit;
using Plugin = FeatureDriverTemperatureProtection.FeatureDriverTemperatureProtection;

public class DriverTests
{
    private readonly Plugin _plugin = new Plugin();
    private readonly SimulatedDriver _driver = new SimulatedDriver(9, 10);

    private DriverTemperatureProtectionViewModelData Model() => (DriverTemperatureProtectionViewModelData)_plugin.GetViewModel(1);

    [Theory]
    [InlineData(FDTP.ScriptIdGetDriverTemperatureProtectionStatus, 9, new[] { 5, 7, 9, 11 }, 12)]
    [InlineData(FDTP.ScriptIdSetDriverTemperatureProtectionStatus, 10, new[] { 4, 5, 6, 7 }, 8)]
    public void WriteThenRead_PutsValuesAtTheLayoutsOffsetsAndReadsThemBack(string scriptId, int bank, int[] valueOffsets, int enableOffset)
    {
        var written = Model();
        written.StartDim.Value = 60;
        written.StopDim.Value = 85;
        written.ShutDown.Value = 100;
        written.DimLevel.Value = 92;
        var writer = _plugin.GetDataHandler(written);
        writer.Script = _plugin.GetScript(scriptId, _driver);

        writer.WriteEnabled();
        writer.WriteConfiguration();

        var bytes = _driver.Bank((ushort)bank);
        Assert.Equal(new byte[] { 92, 60, 85, 100 }, valueOffsets.Select(offset => bytes[offset]));
        Assert.Equal(1, bytes[enableOffset]);
        // Four values plus the enable byte of 1 make five non-zero bytes, so nothing else in the
        // bank may be written.
        Assert.Equal(5, bytes.Count(b => b != 0));

        var read = Model();
        // The clone that TempModel makes starts disabled, so the enabled comparison passes only if
        // ReadEnabled takes the 1 from the driver.
        read.FeatureEnabled = false;
        var reader = _plugin.GetDataHandler(read);
        reader.Script = _plugin.GetScript(scriptId, _driver);
        reader.ReadEnabled();
        reader.ReadConfiguration();

        Assert.True(written.EqualsViewModelFromDevice(reader.TempModel, true, true));
        Assert.Equal(60, ((DriverTemperatureProtectionViewModelData)reader.TempModel).StartDim.Value);
    }

    [Fact]
    public void ModelWithoutEnabled_NeitherWritesNorReadsTheEnableByte()
    {
        var model = Model();
        // HideEnable true gives a model without the enabled flag; this bankless driver only
        // supplies properties.
        _plugin.InitializeViewModel(new SimulatedDriver { HideEnable = true }, model);
        // The 7 stays in place only if neither the write nor the read of the enable byte happens.
        _driver.Bank(9)[12] = 7;
        var handler = _plugin.GetDataHandler(model);
        handler.Script = _plugin.GetScript(FDTP.ScriptIdGetDriverTemperatureProtectionStatus, _driver);

        handler.WriteEnabled();
        handler.WriteConfiguration();
        handler.ReadEnabled();
        handler.ReadConfiguration();

        Assert.Equal(7, _driver.Bank(9)[12]);
        Assert.Equal(70, ((DriverTemperatureProtectionViewModelData)handler.TempModel).StartDim.Value);
        // A script id the plug-in does not know gives null.
        Assert.Null(_plugin.GetScript("another script", _driver));
    }
}
