/*
 * Finishes the driver temperature protection view model. The constructor subscribes to events, and
 * Copy removes that subscription around the copy, restores it afterwards and then raises a change
 * notification.
 */
namespace FeatureDriverTemperatureProtection
{
    public sealed class DriverTemperatureProtectionViewModel : DriverTemperatureProtectionViewModelData
    {
        public DriverTemperatureProtectionViewModel(
            string featureId,
            string readableName,
            int featureVersion = 1,
            int? featureIdExtension = null)
            : base(featureId, readableName, featureVersion, featureIdExtension)
        {
            SubscribeEvents();
        }

        public override void Copy(FeatureGenerics.ViewModel.FeatureViewModel model)
        {
            UnsubscribeEvents();
            base.Copy(model);
            SubscribeEvents();
            // The base Copy has already raised this notification with false, so it is raised again
            // once events are resubscribed.
            InvokeViewModelChanged(false);
        }
    }
}
