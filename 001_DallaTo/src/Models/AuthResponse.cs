/*
 * Holds an auth reply: customer id, auth code, unique customer id, opt-in flag and username error
 * text.
 */
namespace DallaTo.Models
{
    public class AuthResponse
    {
        public string customerId { get; set; }
        public string authCode { get; set; }

        public string CustomerUniqueid { get; set; }
        public bool IsOptedIn { get; set; }
        public string usernameErrors { get; set; }
    }
}
