// The example host: does the configuration tool's part, and no more, against the simulated driver.
using System;
using DriverSimulation;
using FeatureDriverTemperatureProtection;
using FeatureGenerics.DataHandler;
using FeatureGenerics.ViewModel;
using Plugin = FeatureDriverTemperatureProtection.FeatureDriverTemperatureProtection;

var plugin = new Plugin();
// The driver has banks 9 and 10, which the two script layouts write. Its properties are what
// InitializeViewModel copies into the model, and HideEnable false keeps the model's enabled flag.
var driver = new SimulatedDriver(9, 10)
{
    HideEnable = false,
    DtlHideShutdown = false,
    DtlHideStopDim = false,
    MaxStartDim = 120,
    MaxStopDim = 130,
    MaxShutDown = 131,
    MinimumDimLevel = 80
};

// Version 2 starts the thresholds at the device maxima, here 120, 130 and 131.
var model = plugin.GetViewModel(2);
plugin.InitializeViewModel(driver, model);
Print("Model after the driver's properties", model);
// With these maxima the correction pulls StopDim down to 129 and StartDim down to 89, and marks
// both Warning. Validate then turns each status back to Valid or Invalid.
model.CorrectModelDelegate(model);
Print("Model after the correction", model);
model.Validate();
Print("Model after Validate", model);

var handler = plugin.GetDataHandler(model);
handler.ErrorMessage += (message, exception) => Console.WriteLine($"Error: {message}");
// The get id selects the bank 9 layout: DimLevel, StartDim, StopDim and ShutDown go at offsets 5,
// 7, 9 and 11, and the enable byte goes at 12.
handler.Script = plugin.GetScript(FDTP.ScriptIdGetDriverTemperatureProtectionStatus, driver);
handler.WriteEnabled();
handler.WriteConfiguration();
Console.WriteLine($"Bytes written to the driver's bank 9: {BitConverter.ToString(driver.Bank(9))}");
handler.ReadEnabled();
handler.ReadConfiguration();
// Reads land in TempModel, a clone of model, so model keeps its own values.
Print("Values read back from the driver", handler.TempModel);
Console.WriteLine($"Model equals the driver's: {model.EqualsViewModelFromDevice(handler.TempModel, true, true)}");

var fileHandler = (IFileDataHandler)handler;
var data = fileHandler.GetFeatureData(true);
Console.WriteLine($"Data saved for {data.FeatureId} version {data.FeatureVersion}:");
foreach (var item in data.ItemData.Values)
{
    // Each item holds a single row, and its first column is the value.
    Console.WriteLine($"  {item.ItemName} = {item.FeatureData.Rows[0][0]}");
}

// SetFeatureData returns a validated clone and leaves model untouched; the Copy call is what
// applies it.
model.Copy(fileHandler.SetFeatureData(data, true, true));
Print("Model loaded back from the data", model);

static void Print(string title, FeatureViewModel model)
{
    Console.WriteLine($"{title}: enabled {model.FeatureEnabled}, valid {model.IsValid}");
    foreach (var parameter in model.Parameters.Values)
    {
        var value = (Parameter<byte>)parameter;
        Console.WriteLine($"  {parameter.ReadableValueName} ({parameter.ValueName}) = {value.Value} in {value.Min}..{value.Max}, {parameter.Status}");
    }
}
