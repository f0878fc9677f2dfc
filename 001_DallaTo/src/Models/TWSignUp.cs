/*
 * Carries a sign-up result's id, email, username and email-verified flag.
 */
namespace DallaTo.Models
{
    public class TWSignUp
    {
        public string _id { get; set; }
        public bool email_verified { get; set; }
        public string email { get; set; }
        public string username { get; set; }
    }
}
