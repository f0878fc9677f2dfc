/*
 * Holds an account's mobile and customer ids, when it last passed auth verification, and its
 * opt-in flag.
 */
using System;

namespace DallaTo.Models
{
    public class Account
    {
        public string MobileUniqueid { get; set; }
        public string CustomerUniqueid { get; set; }
        public DateTime LastAuthVerification { get; set; }
        public bool IsOptedIn { get; set; }
    }
}
