/*
 * Gives shared code the culture to use for formatting and localization.
 */
using System.Globalization;
using MvvmCross;

namespace TorriRen.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface ILocaleAdapter
    {
        CultureInfo CurrentCultureInfo { get; }
    }
}
