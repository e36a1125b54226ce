/*
 * Mutable struct holding four edge values, such as insets; any edge not set stays default(T).
 */
using MvvmCross;

namespace TorriRen.Core.Models.Device
{
    [Preserve(AllMembers = true)]
    public struct Thickness<T>
    {
        public T Left;
        public T Top;
        public T Right;
        public T Bottom;
    }
}
