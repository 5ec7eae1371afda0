/*
 * Creates a value from a factory on the first read of Value and returns that same value
 * afterwards. A flag, not a null test, marks creation, so a null result is cached too.
 */
using System;

namespace Ralsanex.Mvvm {

    public sealed class Lazy<T> {
        private readonly Func<T> _createValue;
        private T _value;

        public Lazy(Func<T> createValue) {
            _createValue = createValue;
        }

        public T Value {
            get {
                if (!IsValueCreated) {
                    _value = _createValue();
                    IsValueCreated = true;
                }

                return _value;
            }
        }

        public bool IsValueCreated { get; private set; }
    }
}
