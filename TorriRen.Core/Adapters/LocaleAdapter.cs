/*
 * Works out the app's culture from the device language that IDeviceInfoAdapter reports. The raw
 * platform code is first normalized and remapped to a .NET culture name. If .NET rejects that
 * name, a language-only fallback is tried. If the fallback also fails, the culture becomes "en"
 * and the error goes to the exception reporter. The result is computed on the first read of
 * CurrentCultureInfo and kept for the adapter's lifetime.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Microsoft.Extensions.Logging;
using MvvmCross;
using TorriRen.Core.Models.Locale;

namespace TorriRen.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public class LocaleAdapter : ILocaleAdapter
    {
        #region Fields

        /// <summary>
        /// Filled on the first read of CurrentCultureInfo and never cleared, so a later change of
        /// the device language goes unnoticed.
        /// </summary>
        private CultureInfo _cachedCulture;
        private readonly ILogger<LocaleAdapter> _log;
        private readonly IDeviceInfoAdapter _deviceInfoAdapter;
        private readonly IExceptionReporterAdapter _exceptionReporterAdapter;

        #endregion

        #region Constructor and destructor

        public LocaleAdapter(
            IDeviceInfoAdapter deviceInfoAdapter,
            IExceptionReporterAdapter exceptionReporterAdapter,
            ILogger<LocaleAdapter> log)
        {
            _deviceInfoAdapter = deviceInfoAdapter;
            _exceptionReporterAdapter = exceptionReporterAdapter;
            _log = log;
        }

        #endregion

        #region Interface impl. of ILocaleAdapter

        public CultureInfo CurrentCultureInfo => _cachedCulture ?? (_cachedCulture = FindCurrentCultureInfo());

        #endregion

        public CultureInfo FindCurrentCultureInfo()
        {
            var dotnetLanguage = ToDotnetLanguage(_deviceInfoAdapter.DeviceLanguage);
            CultureInfo ci = null;
            try
            {
                // Only CultureNotFoundException is caught; any other exception from this
                // constructor propagates to the caller.
                ci = new CultureInfo(dotnetLanguage);
            }
            catch (CultureNotFoundException e1)
            {
                // try parent-language only as fallback
                try
                {
                    // PlatformCulture is used here only for its LanguageCode.
                    var dotnetLanguageFallback = ToDotnetFallbackLanguage(new PlatformCulture(dotnetLanguage));
                    _log.LogDebug($"{dotnetLanguage} failed, trying {dotnetLanguageFallback} ({e1.Message})");
                    ci = new CultureInfo(dotnetLanguageFallback);
                }
                catch (CultureNotFoundException e2)
                {
                    _log.LogError($"{dotnetLanguage} couldn't be set, using 'en' ({e2.Message})");
                    // Called with no tags, so the params overload receives an empty array.
                    _exceptionReporterAdapter.Log(e2);
                    // Locale not available at all, just use "en" as fallback
                    ci = new CultureInfo("en");
                }
            }

            return ci;
        }

        public string ToDotnetLanguage(string platformLanguage)
        {
            _log.LogDebug($"Platform Language:{platformLanguage}");
            // Example: "ms_MY" becomes "ms-MY" and then matches a case below, giving "ms". The
            // switch is an ordinal, case-sensitive string match.
            platformLanguage = platformLanguage.Replace("_", "-");
            var netLanguage = platformLanguage;
            switch (platformLanguage)
            {
            case "ms-BN":
            case "ms-MY":
            case "ms-SG":
                netLanguage = "ms"; // closest supported
                break;
            // "in", "in-ID" and, after the underscore swap, "in_ID" all map to "id-ID".
            case "in-ID":
            case "in":
                netLanguage = "id-ID"; // fix bad code for Indonesian (in)
                break;
            case "gsw-CH":
                netLanguage = "de-CH"; // closest supported
                break;
            case "ae":
                netLanguage = "ar-AE"; // fix bad code for Arabic (ae)
                break;
            }

            _log.LogDebug($".NET Language/Locale: {netLanguage}");
            return netLanguage;
        }

        public string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            // Fallbacks for bad/missing Mono Cultures
            _log.LogDebug($".NET Fallback Language: {platCulture.LanguageCode}");
            // Example: a culture whose language is "pt" yields "pt-PT", while an unlisted language
            // such as "fr" passes through unchanged.
            var netLanguage = platCulture.LanguageCode;
            switch (platCulture.LanguageCode)
            {
            case "pt":
                netLanguage = "pt-PT"; // fallback to Portuguese (Portugal)
                break;
            case "gsw":
                netLanguage = "de-CH"; // closest supported
                break;
            default: //Fallback to OS Value as last resort
                netLanguage = platCulture.LanguageCode;
                break;
            }

            _log.LogDebug($".NET Fallback Language/Locale: {netLanguage} (application-specific)");
            return netLanguage;
        }
    }
}
