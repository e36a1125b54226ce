using MvvmCross;

namespace TorriRen.Core.Models.Base
{
    /// <summary>
    /// Boxes a value type as a navigation result. A null wrapper (screen closed without a result)
    /// converts to default(T).
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ValueWrapper<T>
    {
        public T Value { get; }

        public ValueWrapper(T value)
        {
            Value = value;
        }

        public static explicit operator T(ValueWrapper<T> wrapper) => wrapper == null ? default : wrapper.Value;
    }
}
