/*
 * Immutable request for a lost password, holding the user name or e-mail and whether the reply
 * should go by SMS.
 */
using Newtonsoft.Json;

namespace TorriRen.Core.Models.API
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class UserPasswordLostRequestModel
    {
        [JsonProperty("userName_or_email")]
        public string UserNameOrEmail { get; }
        [JsonProperty("send2sms")]
        public bool Send2Sms { get; }

        /// <summary>
        /// sendToSms is stored in Send2Sms and serialized under send2sms.
        /// </summary>
        public UserPasswordLostRequestModel(string userNameOrEmail, bool sendToSms)
        {
            UserNameOrEmail = userNameOrEmail;
            Send2Sms = sendToSms;
        }
    }
}
