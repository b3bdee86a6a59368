// Stand-in for the configuration tool's framework (FeatureGenerics.ViewModel): the members the
// plug-in uses, written from its calls.
using System;
using System.Collections.Generic;
using System.Linq;
using FeatureGenerics.Validator;

namespace FeatureGenerics.ViewModel
{
    public enum ParameterStatus
    {
        Valid,
        Warning,
        Invalid
    }

    /// <summary>
    /// One value of a feature: its name, the name shown to the user and its validation state.
    /// </summary>
    public abstract class Parameter
    {
        protected Parameter(string valueName, string readableValueName)
        {
            ValueName = valueName;
            ReadableValueName = readableValueName;
        }

        public string ValueName { get; }

        public string ReadableValueName { get; }

        public ParameterStatus Status { get; set; }

        public string StatusMessage { get; set; }

        internal abstract bool IsInRange();

        internal abstract bool ValueEquals(Parameter other);

        /// <summary>
        /// Takes over the range, value and state of a parameter of the same type.
        /// </summary>
        internal virtual void CopyFrom(Parameter other)
        {
            Status = other.Status;
            StatusMessage = other.StatusMessage;
        }
    }

    public class Parameter<T> : Parameter
        where T : IComparable, IEquatable<T>
    {
        public Parameter(string valueName, string readableValueName) : base(valueName, readableValueName)
        {
        }

        public virtual T Value { get; set; }

        public T Min { get; set; }

        public T Max { get; set; }

        internal override bool IsInRange() => Value.CompareTo(Min) >= 0 && Value.CompareTo(Max) <= 0;

        internal override bool ValueEquals(Parameter other) => other is Parameter<T> parameter && Value.Equals(parameter.Value);

        internal override void CopyFrom(Parameter other)
        {
            base.CopyFrom(other);
            var source = (Parameter<T>)other;
            Min = source.Min;
            Max = source.Max;
            Value = source.Value;
        }
    }

    /// <summary>
    /// The values of one feature, keyed by their names, with the feature's enabled flags, its
    /// validation and a change event.
    /// </summary>
    public abstract class FeatureViewModel
    {
        protected bool _enabled;
        private bool _subscribed;
        private bool _suspended;

        protected FeatureViewModel(string featureId, string readableName, int featureVersion, int? featureIdExtension)
        {
            FeatureId = featureId;
            ReadableName = readableName;
            FeatureVersion = featureVersion;
            FeatureIdExtension = featureIdExtension;
            HasEnabled = true;
        }

        /// <summary>
        /// Raised with false when the model was taken over from elsewhere rather than changed by
        /// the user.
        /// </summary>
        public event EventHandler<bool> ViewModelChanged;

        public string FeatureId { get; }

        public string ReadableName { get; }

        public int FeatureVersion { get; }

        public int? FeatureIdExtension { get; }

        public bool HasEnabled { get; set; }

        public bool FeatureEnabled { get => _enabled; set => _enabled = value; }

        public Dictionary<string, Parameter> Parameters { get; protected set; }

        public bool IsValid => Parameters.Values.All(parameter => parameter.Status != ParameterStatus.Invalid);

        public ViewModelValidator ValidateModelDelegate { get; protected set; }

        public ViewModelValidator CorrectModelDelegate { get; protected set; }

        public abstract object Clone();

        public abstract void InitializeParameterDictionary();

        /// <summary>
        /// Marks every parameter outside its range Invalid and the others Valid, then runs the
        /// feature's own validation.
        /// </summary>
        public void Validate()
        {
            foreach (var parameter in Parameters.Values)
            {
                parameter.Status = parameter.IsInRange() ? ParameterStatus.Valid : ParameterStatus.Invalid;
                parameter.StatusMessage = string.Empty;
            }

            ValidateModelDelegate?.Invoke(this);
        }

        public virtual void Copy(FeatureViewModel model)
        {
            HasEnabled = model.HasEnabled;
            _enabled = model._enabled;
            foreach (var pair in model.Parameters)
            {
                Parameters[pair.Key].CopyFrom(pair.Value);
            }
        }

        public virtual bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            return EqualsWithParams(other, compareEnable, compareConfiguration);
        }

        protected bool EqualsWithParams(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            return (!compareEnable || FeatureEnabled == other.FeatureEnabled)
                && (!compareConfiguration || ParametersAreEqualExcept(Enumerable.Empty<string>(), other));
        }

        /// <summary>
        /// Compares the values of every parameter whose readable name is not in the list.
        /// </summary>
        protected bool ParametersAreEqualExcept(IEnumerable<string> readableNames, FeatureViewModel other)
        {
            return Parameters.Values
                .Where(parameter => !readableNames.Contains(parameter.ReadableValueName))
                .All(parameter => other.Parameters.TryGetValue(parameter.ValueName, out var otherParameter) && parameter.ValueEquals(otherParameter));
        }

        public void SubscribeEvents() => _subscribed = true;

        public void UnsubscribeEvents() => _subscribed = false;

        public void SuspendEvents() => _suspended = true;

        public void ResumeEvents() => _suspended = false;

        protected void InvokeViewModelChanged(bool isUserChange)
        {
            if (_subscribed && !_suspended)
            {
                ViewModelChanged?.Invoke(this, isUserChange);
            }
        }
    }
}
