using System;
using MvvmCross;

namespace TorriRen.Core.Models.Locale
{
    /// <summary>
    /// A platform culture such as "de_CH" or "de-CH", split into language and locale codes.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class PlatformCulture
    {
        public string LanguageCode { get; }

        public string LocaleCode { get; }

        public PlatformCulture(string platformCultureString)
        {
            if (string.IsNullOrEmpty(platformCultureString))
            {
                throw new ArgumentException("A culture identifier is expected.", nameof(platformCultureString));
            }

            var parts = platformCultureString.Replace("_", "-").Split('-');
            LanguageCode = parts[0];
            LocaleCode = parts.Length > 1 ? parts[1] : string.Empty;
        }
    }
}
