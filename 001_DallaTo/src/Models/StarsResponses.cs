/*
 * Holds account reply shapes. These cover demographic info, a contact address, a stars account
 * with balance and transactions, and a transit account. The transit account links consumer,
 * agency, loyalty tier and stars account ids.
 */
using System.Collections.Generic;

namespace DallaTo.Models
{
    public class ConsumerDemographicInfo
    {
        public string consumerAge { get; set; }
        public string consumerGender { get; set; }
    }

   
    public class ContactAddress
    {
        public string contactStreet1 { get; set; }
        public string contactStreet2 { get; set; }
        public string contactCity { get; set; }
        public string contactState { get; set; }
        public string contactPostalCode { get; set; }
        public string contactCountry { get; set; }
    }

    public class StarsAccountInfo
    {
        public string accountId { get; set; }
        public string consumerId { get; set; }
        public string issuerId { get; set; }
        /// <summary>
        /// An int, so balances are whole numbers.
        /// </summary>
        public int balance { get; set; }
        /// <summary>
        /// Set on its own; nothing here ties it to the length of starsTransaction.
        /// </summary>
        public int transactionCount { get; set; }
        public List<Transaction> starsTransaction { get; set; }
    }

    public class TransitAccountInfo
    {
        public string transitAccountId { get; set; }
        public string consumerId { get; set; }
        public string transitAgencyId { get; set; }
        public string transitLoyaltyTierId { get; set; }
        /// <summary>
        /// A plain string; nothing here links it to a StarsAccountInfo object.
        /// </summary>
        public string starsAccountId { get; set; }
    }


}
