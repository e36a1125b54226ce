/*
 * Contract for user, account and trip-view settings: one property per value, plus bulk operations
 * that save, clear or switch the domain.
 */
using TorriRen.Core.Models.API;
using System;

namespace TorriRen.Core.Adapters
{
    public interface ISettingsAdapter
    {
        /// <summary>
        /// In SettingsAdapter this flag picks whether every read and write goes to persistent or
        /// in-memory storage.
        /// </summary>
        bool UsePermanentSettings { get; set; }

        string UserFullName { get; }

        string UserId { get; }

        string SeldenorDataUsername { get; }

        string SeldenorDomain { get; }

        string SeldenorWebserviceURL { get; }

        string SeldenorAdrNr { get; }

        string Login { get; }

        string Password { get; }

        string[] Domains { get; }

        string UsergroupMaster { get; }

        string[] Usergroups { get; }

        double TripMapWidth { get; set; }

        double TripMapHeight { get; set; }

        bool UpgradedFromDevExpress { get; set; }

        DateTime LastCredentialsCheckUtc { get; set; }

        void RemoveUserInformation();

        /// <summary>
        /// All five arguments are required; SettingsAdapter throws on any null before it writes
        /// anything.
        /// </summary>
        void SaveUserInformation(string login, string password, LoginResponseModel model,
                                 LoginResponseModel.DomainModel domain, UsergroupResponseModel usergroup);

        /// <summary>
        /// Rewrites only the domain and usergroup values and leaves the login data untouched.
        /// </summary>
        void UpdateDomain(string domain, UsergroupResponseModel usergroup);

        bool SyncMeasurementsAutomatically { get; set; }

        TimeSpan MinDurationForTrip { get; set; }
    }
}
