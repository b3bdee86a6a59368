// Stand-in for the configuration tool's framework (FeatureGenerics, its Validator and Interfaces):
// the members the plug-in uses, written from its calls.
using System.Collections.Generic;
using System.Data;
using CommLayer;
using DeviceLayerInterface;
using FeatureGenerics.DataHandler;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;
using NetworkLayout;
using Utility;

namespace FeatureGenerics
{
    public static class FeatureGenericStrings
    {
        public const string Validator_ViewModelIsNull = "The view model is null.";
        public const string Validator_ViewModelTypeIncorrect = "The view model of feature {0} is not of the feature's type.";
        public const string Validator_IncorrectModelProvided = "The view model is not a {0}.";
        public const string DataHandler_Error_WhileLoadingFeatureValues = "The values of feature {0} could not be loaded.";
        public const string DataHandler_Error_FeatureDataIsInvalid = "The values of feature {0} are invalid and cannot be saved.";
    }

    /// <summary>
    /// The data of one feature as saved to a file: its items by name.
    /// </summary>
    public class FeatureData
    {
        public FeatureData(string featureId, int? featureIdExtension, int featureVersion)
        {
            FeatureId = featureId;
            FeatureIdExtension = featureIdExtension;
            FeatureVersion = featureVersion;
        }

        public string FeatureId { get; }

        public int? FeatureIdExtension { get; }

        public int FeatureVersion { get; }

        public Dictionary<string, FeatureItemData> ItemData { get; } = new Dictionary<string, FeatureItemData>();
    }

    public class FeatureItemData
    {
        public string ItemName { get; set; }

        public DataTable FeatureData { get; set; }
    }

    public class PrivilegesData
    {
    }
}

namespace FeatureGenerics.Validator
{
    public delegate void ViewModelValidator(FeatureViewModel viewModel);
}

namespace FeatureGenerics.Interfaces
{
    /// <summary>
    /// What the configuration tool asks of a feature plug-in.
    /// </summary>
    public interface IFeaturePlugin
    {
        string FeatureId { get; }

        FeatureScript GetScript(string scriptId, ICommunicationManager commManager, object specialParametersObject = null);

        FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object specialParametersObject = null);

        void InitializeViewModel(IDeviceProperties properties, FeatureViewModel viewModel, NetworkNode readNode = null);

        FeatureDataHandlerBase GetDataHandler(FeatureViewModel viewModel, IFeatures featureSet = null, PrivilegesData privilegesData = null);
    }
}
