/*
 * Looks up UI strings in this assembly's embedded AppStrings resources, using the culture the
 * locale adapter reports, and falls back to the key when no string is found.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;

using MvvmCross;

using TorriRen.Core.Adapters;

namespace TorriRen.Core.Localization
{
    [Preserve(AllMembers = true)]
    public sealed class LocalizedResources
    {
        const string ResourceId = "TorriRen.Core.Localization.AppStrings";

        readonly ResourceManager _resourceManager;
        readonly CultureInfo _cultureInfo;

        public string this[string key]
        {
            get
            {
                return _resourceManager.GetString(key, _cultureInfo) ?? key;
            }
        }

        public LocalizedResources(ILocaleAdapter localeAdapter)
        {
            _resourceManager = new ResourceManager(ResourceId, typeof(LocalizedResources).GetTypeInfo().Assembly);
            // The culture is read once, so a later change in the adapter is not seen by this
            // instance.
            _cultureInfo = localeAdapter.CurrentCultureInfo;
        }
    }
}
