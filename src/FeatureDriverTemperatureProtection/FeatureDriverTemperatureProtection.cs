using CommLayer;
using FeatureGenerics.Interfaces;
using FeatureGenerics;
using FeatureGenerics.DataHandler;
using Utility;
using FeatureGenerics.ViewModel;
using NetworkLayout;
using DeviceLayerInterface;

namespace FeatureDriverTemperatureProtection
{
    /// <summary>
    /// Plugin entry point for driver temperature protection; hands out the read and write scripts,
    /// the view model, its initializer and the data handler for this one feature.
    /// </summary>
    public class FeatureDriverTemperatureProtection : IFeaturePlugin
    {
        #region Public Properties

        /// <summary>
        /// Get the featureId of the feature
        /// </summary>
        public string FeatureId
        {
            get
            {
                return FeatureSet.DriverTemperatureProtection.FeatureId;
            }
        }

        /// <summary>
        /// Get the scripts to be used in the plugin
        /// </summary>
        /// <param name="scriptId"></param>
        /// <param name="commManager"></param>
        /// <param name="specialParametersObject"></param>
        /// <returns></returns>
        public FeatureGenerics.Scripts.FeatureScript GetScript(string scriptId, ICommunicationManager commManager, object specialParametersObject = null)
        {
            // The get script id maps to the primary layer and the set script id to the secondary
            // layer, so swapping these would read with the write script.
            if (scriptId == FDTP.ScriptIdGetDriverTemperatureProtectionStatus)
            {
                return new PrimaryTemperatureProtectionLayer(commManager);
            }
            else if (scriptId == FDTP.ScriptIdSetDriverTemperatureProtectionStatus)
            {
                return new SecondaryTemperatureProtectionLayer(commManager);
            }
            else
            {
                // Any other script id yields null, so callers must check the result before running
                // it.
                return null;
            }
        }

        /// <summary>
        /// Get the view model to set values.
        /// </summary>
        /// <param name="featureVersion"> Feature version</param>
        /// <param name="featureId"> Feature ID</param>
        /// <param name="readableName"> Readable name</param>
        /// <param name="specialParametersObject"> Any special parameters required for this feature.</param>
        /// <returns></returns>
        public FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object specialParametersObject = null)
        {
            // The feature id and name always come from FeatureSet, ignoring the featureId and
            // readableName arguments; only featureVersion is taken from the caller.
            return new DriverTemperatureProtectionViewModel(FeatureSet.DriverTemperatureProtection.FeatureId,
                                                            FeatureSet.DriverTemperatureProtection.ShortName,
                                                            featureVersion);
        }

        /// <summary>
        /// Initialize the viewmodel with the properties.
        /// </summary>
        /// <param name="properties"></param>
        /// <param name="viewModel"></param>
        public void InitializeViewModel(IDeviceProperties properties, FeatureViewModel viewModel, NetworkNode readNode = null)
        {
            DriverTemperatureMapper.ApplyDevicePropertiesToViewModel(properties, viewModel);
        }

        /// <summary>
        /// Get the FeatureDataHandler for this Feature.
        /// </summary>
        /// <param name="viewModel"> View Model </param>
        /// <param name="featureSet">FeatureSet for handlers</param>
        /// <param name="privilegesData">PrivilegesData for handlers</param>
        /// <returns></returns>
        public FeatureDataHandlerBase GetDataHandler(FeatureViewModel viewModel, IFeatures featureSet = null, PrivilegesData privilegesData = null)
        {
            // The cast gives null when the view model is not a
            // DriverTemperatureProtectionViewModel, and the handler then receives null.
            return new DriverTemperatureProtectionHandler(viewModel as DriverTemperatureProtectionViewModel);
        }

        #endregion Public Properties
    }
}
