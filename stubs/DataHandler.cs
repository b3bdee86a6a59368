// Stand-in for the configuration tool's framework (FeatureGenerics.DataHandler): the members the
// plug-in uses, written from its calls.
using System;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;
using NetworkLayout;
using Utility;

namespace FeatureGenerics.DataHandler
{
    /// <summary>
    /// Saves a feature's values to a file's data and loads them back.
    /// </summary>
    public interface IFileDataHandler
    {
        bool IsDataValidForSaving();

        FeatureViewModel SetFeatureData(FeatureData data, bool allowLoadingEnabled, bool allowLoadingConfiguration);

        FeatureData GetFeatureData(bool allowSaving);
    }

    /// <summary>
    /// Joins a feature's view model to the script that reads and writes the driver.
    /// </summary>
    public abstract class FeatureDataHandlerBase
    {
        private FeatureViewModel _tempModel;

        protected FeatureDataHandlerBase(FeatureViewModel model, IFeatures featureSet)
        {
            Model = model;
            FeatureId = featureSet.FeatureId;
        }

        /// <summary>
        /// Raised with a message, and the exception if there is one, when the handler meets an error.
        /// </summary>
        public event Action<string, Exception> ErrorMessage;

        public FeatureViewModel Model { get; }

        /// <summary>
        /// The model that values read from the driver go to: a clone of Model made when first used.
        /// </summary>
        public FeatureViewModel TempModel => _tempModel ??= (FeatureViewModel)Model.Clone();

        public string FeatureId { get; }

        public FeatureScript Script { get; set; }

        public NetworkNode ReadNode { get; set; }

        public NetworkNode WriteNode { get; set; }

        public abstract void HandleFeatureDataReceived(string featureName);

        public abstract void ReadEnabled();

        public abstract void WriteEnabled();

        public abstract void ReadConfiguration();

        public abstract void WriteConfiguration();

        protected void InvokeErrorMessage(string message, Exception exception)
        {
            ErrorMessage?.Invoke(message, exception);
        }

        /// <summary>
        /// Queues the operation on the script and runs the script's queue; each read done hands its
        /// name to HandleFeatureDataReceived.
        /// </summary>
        protected void ExecuteReadWriteFunction(Action queueAction, string featureName)
        {
            queueAction();
            Script.RunQueue(HandleFeatureDataReceived);
        }
    }
}
