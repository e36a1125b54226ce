/*
 * Stores the signed-in user's account data and the trip view settings as key-value preferences.
 * Every property reads and writes through Preferences. Preferences points to the persistent store
 * while UsePermanentSettings is true, which the constructor sets, and to the in-memory store
 * otherwise. Flipping the flag changes which values are seen, and nothing is copied between the
 * two stores. Values the store cannot hold directly are encoded: string arrays as JSON text, the
 * credentials-check time as ticks, and the minimum trip duration as minutes.
 */
using System;
using System.Linq;
using MvvmCross;
using Newtonsoft.Json;
using TorriRen.Core.Models.API;
using Xamarin.Essentials.Interfaces;

namespace TorriRen.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public class SettingsAdapter : ISettingsAdapter
    {
        #region Fields

        private readonly IPreferences _persistentPreferences;
        private readonly IInMemoryPreferences _inMemoryPreferences;

        /// <summary>
        /// Resolved on every access, so each get or set uses whichever store the flag selects at
        /// that moment.
        /// </summary>
        private IPreferences Preferences => UsePermanentSettings ? _persistentPreferences : _inMemoryPreferences;

        /// <summary>
        /// Storage keys: if any of these strings changes, values stored under the old key can no
        /// longer be reached, and reads fall back to the defaults below.
        /// </summary>
        private const string LoginKey = "TorriRen.v1.Login";
        private const string PasswordKey = "TorriRen.v1.Password";
        private const string UserFullNameKey = "TorriRen.v1.UserFullName";
        private const string UserIdKey = "TorriRen.v1.UserId";
        private const string SeldenorDataUsernameKey = "TorriRen.v1.SeldenorDataUsername";
        private const string SeldenorDomainKey = "TorriRen.v1.SeldenorDomain";
        private const string SeldenorWebserviceURLKey = "TorriRen.v1.SeldenorWebserviceURL";
        private const string SeldenorAdrNrKey = "TorriRen.v1.SeldenorAdrNr";
        private const string UsergroupMasterKey = "TorriRen.v1.UsergroupMaster";
        private const string UsergroupsKey = "TorriRen.v1.Usergroups";
        private const string DomainsKey = "TorriRen.v1.Domains";
        private const string UpgradedFromDevExpressKey = "TorriRen.v1.DevExpressUpgraded";
        private const string LastCredentialsCheckUtcKey = "TorriRen.v1.LastCredentialsCheckUtc";
        private const string SyncMeasurementsAutomaticallyKey = "v1.SyncMeasurementsAutomatically";
        private const string MinDurationForTripKey = "v1.MinDurationForTripInMinutes";
        private const string TripMapWidthKey = "v1.TripMapWidth";
        private const string TripMapHeightKey = "v1.TripMapHeight";

        /// <summary>
        /// Returned when a key is absent; RemoveUserInformation also writes most of these back when
        /// it clears values.
        /// </summary>
        private static readonly string LoginDefault = string.Empty;
        private static readonly string PasswordDefault = string.Empty;
        private static readonly string UserFullNameDefault = string.Empty;
        private static readonly string UserIdDefault = string.Empty;
        private static readonly string SeldenorDataUsernameDefault = string.Empty;
        private static readonly string SeldenorDomainDefault = string.Empty;
        private static readonly string SeldenorWebserviceURLDefault = string.Empty;
        private static readonly string SeldenorAdrNrDefault = string.Empty;
        private static readonly string UsergroupMasterDefault = string.Empty;
        private static readonly string UsergroupsDefault = string.Empty;
        private static readonly string DomainsDefault = string.Empty;
        private static readonly bool UpgradedFromDevExpressDefault = false;
        /// <summary>
        /// DateTime.MinValue has zero ticks, so this default is zero.
        /// </summary>
        private static readonly long LastCredentialsCheckUtcDefault = DateTime.MinValue.Ticks;
        private static readonly bool SyncMeasurementsAutomaticallyDefault = true;
        /// <summary>
        /// In minutes: the default of 3 reads back as a TimeSpan of three minutes.
        /// </summary>
        private static readonly double MinDurationForTripDefault = 3d;
        /// <summary>
        /// A map size reads as -1 until one is stored, and RemoveUserInformation writes -1 back.
        /// </summary>
        private static readonly double TripMapWidthDefault = -1d;
        private static readonly double TripMapHeightDefault = -1d;

        #endregion

        #region Interface impl. of ISettingsAdapter

        /// <summary>
        /// Plain auto-property with no storage key, so its value lives only in this instance.
        /// </summary>
        public bool UsePermanentSettings { get; set; }

        public string Login
        {
            get => Preferences.Get(LoginKey, LoginDefault);
            // Private setters like this one mean the value changes only through
            // SaveUserInformation, UpdateDomain or RemoveUserInformation.
            private set => Preferences.Set(LoginKey, value);
        }

        public string Password
        {
            get => Preferences.Get(PasswordKey, PasswordDefault);
            private set => Preferences.Set(PasswordKey, value);
        }

        public string UserFullName
        {
            get => Preferences.Get(UserFullNameKey, UserFullNameDefault);
            private set => Preferences.Set(UserFullNameKey, value);
        }

        public string UserId
        {
            get => Preferences.Get(UserIdKey, UserIdDefault);
            private set => Preferences.Set(UserIdKey, value);
        }

        public string SeldenorDataUsername
        {
            get => Preferences.Get(SeldenorDataUsernameKey, SeldenorDataUsernameDefault);
            // Unlike most of its neighbours this setter is public, though ISettingsAdapter exposes
            // only the getter.
            set => Preferences.Set(SeldenorDataUsernameKey, value);
        }

        public string SeldenorDomain
        {
            get => Preferences.Get(SeldenorDomainKey, SeldenorDomainDefault);
            private set => Preferences.Set(SeldenorDomainKey, value);
        }

        public string SeldenorWebserviceURL
        {
            get => Preferences.Get(SeldenorWebserviceURLKey, SeldenorWebserviceURLDefault);
            set => Preferences.Set(SeldenorWebserviceURLKey, value);
        }

        public string SeldenorAdrNr
        {
            get => Preferences.Get(SeldenorAdrNrKey, SeldenorAdrNrDefault);
            private set => Preferences.Set(SeldenorAdrNrKey, value);
        }

        public string UsergroupMaster
        {
            get => Preferences.Get(UsergroupMasterKey, UsergroupMasterDefault);
            private set => Preferences.Set(UsergroupMasterKey, value);
        }

        /// <summary>
        /// Stored as JSON text, for example ["a","b"]. A null or empty array is saved as the
        /// empty-string default and read back as an empty array.
        /// </summary>
        public string[] Usergroups
        {
            get
            {
                var serialized = Preferences.Get(UsergroupsKey, UsergroupsDefault);
                if (string.IsNullOrEmpty(serialized))
                {
                    return Array.Empty<string>();
                }

                // If the stored text is not valid JSON for a string array, Json.NET throws here.
                return JsonConvert.DeserializeObject<string[]>(serialized);
            }
            set
            {
                if (value is null || !value.Any())
                {
                    Preferences.Set(UsergroupsKey, UsergroupsDefault);
                    return;
                }

                var serialized = JsonConvert.SerializeObject(value);
                Preferences.Set(UsergroupsKey, serialized);
            }
        }

        /// <summary>
        /// Same JSON encoding and the same empty-value handling as Usergroups.
        /// </summary>
        public string[] Domains
        {
            get
            {
                var serialized = Preferences.Get(DomainsKey, DomainsDefault);
                if (string.IsNullOrEmpty(serialized))
                {
                    return Array.Empty<string>();
                }

                return JsonConvert.DeserializeObject<string[]>(serialized);
            }
            set
            {
                if (value is null || !value.Any())
                {
                    Preferences.Set(DomainsKey, DomainsDefault);
                    return;
                }

                var serialized = JsonConvert.SerializeObject(value);
                Preferences.Set(DomainsKey, serialized);
            }
        }

        public bool UpgradedFromDevExpress
        {
            get => Preferences.Get(UpgradedFromDevExpressKey, UpgradedFromDevExpressDefault);
            set => Preferences.Set(UpgradedFromDevExpressKey, value);
        }

        public DateTime LastCredentialsCheckUtc
        {
            get
            {
                // The key is checked first so that a missing key reads as MinValue; the default
                // passed to Get below matters only if the key exists.
                if (!Preferences.ContainsKey(LastCredentialsCheckUtcKey))
                {
                    return DateTime.MinValue;
                }

                // The stored ticks become a DateTime of Kind Unspecified; the Utc kind of the
                // written value is not kept.
                return new DateTime(Preferences.Get(LastCredentialsCheckUtcKey,
                                                    LastCredentialsCheckUtcDefault));
            }
            set => Preferences.Set(LastCredentialsCheckUtcKey, value.Ticks);
        }

        public bool SyncMeasurementsAutomatically
        {
            get => Preferences.Get(SyncMeasurementsAutomaticallyKey, SyncMeasurementsAutomaticallyDefault);
            set => Preferences.Set(SyncMeasurementsAutomaticallyKey, value);
        }

        public TimeSpan MinDurationForTrip
        {
            // Stored as a double of minutes: 90 seconds is saved as 1.5 and reads back as 90
            // seconds.
            get => TimeSpan.FromMinutes(Preferences.Get(MinDurationForTripKey, MinDurationForTripDefault));
            set => Preferences.Set(MinDurationForTripKey, value.TotalMinutes);
        }

        public double TripMapWidth
        {
            get => Preferences.Get(TripMapWidthKey, TripMapWidthDefault);
            set => Preferences.Set(TripMapWidthKey, value);
        }

        public double TripMapHeight
        {
            get => Preferences.Get(TripMapHeightKey, TripMapHeightDefault);
            set => Preferences.Set(TripMapHeightKey, value);
        }

        #endregion

        #region Constructor and destructor

        public SettingsAdapter(IPreferences persistentPreferences, IInMemoryPreferences inMemoryPreferences)
        {
            // Both stores are required because Preferences can switch between them at any time.
            _persistentPreferences = persistentPreferences ?? throw new ArgumentNullException(nameof(persistentPreferences));
            _inMemoryPreferences = inMemoryPreferences ?? throw new ArgumentNullException(nameof(inMemoryPreferences));

            // Starts on the persistent store; a caller switches to the in-memory store by clearing
            // this flag.
            UsePermanentSettings = true;
        }

        #endregion

        #region Interface impl. of ISettingsAdapter

        /// <summary>
        /// Writes defaults rather than removing keys, except for the credentials-check time, whose
        /// removal makes it read as MinValue. Login, Domains, the usergroups and
        /// MinDurationForTrip are left untouched.
        /// </summary>
        public void RemoveUserInformation()
        {
            // The writes go only to the store UsePermanentSettings currently selects, so the other
            // store keeps its values; UpgradedFromDevExpress is also left as it is.
            Password = PasswordDefault;
            UserFullName = UserFullNameDefault;
            UserId = UserIdDefault;
            SeldenorDataUsername = SeldenorDataUsernameDefault;
            SeldenorDomain = SeldenorDomainDefault;
            SeldenorWebserviceURL = SeldenorWebserviceURLDefault;
            SeldenorAdrNr = SeldenorAdrNrDefault;

            TripMapWidth = TripMapWidthDefault;
            TripMapHeight = TripMapHeightDefault;
            SyncMeasurementsAutomatically = SyncMeasurementsAutomaticallyDefault;

            Preferences.Remove(LastCredentialsCheckUtcKey);
        }

        public void SaveUserInformation(string login, string password, LoginResponseModel model,
                                        LoginResponseModel.DomainModel domain,
                                        UsergroupResponseModel usergroup)
        {
            // Every argument is checked before any write, so a null argument leaves the stored
            // settings unchanged.
            if (login is null)
            {
                throw new ArgumentNullException(nameof(login));
            }

            if (password is null)
            {
                throw new ArgumentNullException(nameof(password));
            }

            if (model is null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (domain is null)
            {
                throw new ArgumentNullException(nameof(domain));
            }

            if (usergroup is null)
            {
                throw new ArgumentNullException(nameof(usergroup));
            }

            // Values are written one key at a time, so an exception part way through leaves the
            // keys already written updated.
            Login = login;
            Password = password;
            // Example: Prename "X" and Name "Y" give "X Y".
            UserFullName = $"{model.Data.Prename} {model.Data.Name}";
            UserId = model.Data.Username;
            // UserId and SeldenorDataUsername both receive the same Username.
            SeldenorDataUsername = model.Data.Username;
            SeldenorDomain = domain.Name;
            SeldenorWebserviceURL = model.Data.DblibWebSrvcURI;
            SeldenorAdrNr = model.Data.AdrNr.ToString();
            UsergroupMaster = usergroup.Data.ValueText;
            Usergroups = usergroup.Data.ValueArray;

            // A null Domains list gives null here, and the Domains setter then stores the empty
            // default.
            Domains = model.Data.Domains?.Select(d => d.Name).ToArray();

            // Stamps the current UTC time, so the last credentials check counts from this save.
            LastCredentialsCheckUtc = DateTime.UtcNow;
        }

        public void UpdateDomain(string domain, UsergroupResponseModel usergroup)
        {
            if (domain is null)
            {
                throw new ArgumentNullException(nameof(domain));
            }

            if (usergroup is null)
            {
                throw new ArgumentNullException(nameof(usergroup));
            }

            // Only the domain and the usergroups change; the login data, the Domains list and the
            // check time stay as they were.
            SeldenorDomain = domain;
            UsergroupMaster = usergroup.Data.ValueText;
            Usergroups = usergroup.Data.ValueArray;
        }

        #endregion
    }
}
