/*
 * Holds an access token with its type, lifetime and user name.
 */
namespace DallaTo.Models
{
    public class Token
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }
        public string userName { get; set; }

    }
}
