/*
 * Wraps a Parameter so that it can be hidden at run time. While hidden, reads return a fixed
 * disabled value and writes are ignored, so the stored value is kept until the parameter is shown
 * again.
 */
using System;
using FeatureGenerics.ViewModel;

namespace FeatureDriverTemperatureProtection
{
    public class DynamicVisibilityParameter<T> : Parameter<T>
        where T : IComparable, IEquatable<T>
    {
        private readonly T _disabledValue;
        private bool _hasParameter = true;

        public DynamicVisibilityParameter(string valueName, string readableValueName, T disabledValue) : base(valueName, readableValueName)
        {
            _disabledValue = disabledValue;
        }

        /// <summary>
        /// A value written while hidden is dropped, not saved for later.
        /// </summary>
        public override T Value { get => _hasParameter ? base.Value : _disabledValue; set { if(_hasParameter) base.Value = value; } }

        public void SetHasParameter(bool hasParameter) => _hasParameter = hasParameter;
    }
}
