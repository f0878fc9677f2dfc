using System.Collections.Generic;

namespace DallaTo.Models
{
    /// <summary>
    /// balance is in cents, so 1250 means $12.50. A null balance or count means the value was not
    /// supplied.
    /// </summary>
    public class StarsAccount
    {
        /// <summary>
        /// (Required) AccountId - account identifier
        /// </summary>
        public string accountId { get; set; }
        /// <summary>
        /// ID of the consumer associated with the account
        /// </summary>
        public string consumerId { get; set; }
        /// <summary>
        /// Previous consumer associated with the account
        /// </summary>
        public string issuerId { get; set; }
        /// <summary>
        /// Balance the account in cents
        /// </summary>
        public int? balance { get; set; }
        /// <summary>
        /// Total number of transactions associated with the account
        /// </summary>
        public int? transactionCount { get; set; }

        /// <summary>
        /// Ignored by SQLite, so a database read leaves this list null. It has to be filled
        /// separately.
        /// </summary>
        [SQLite.Ignore]
        public List<Transaction> transactions { get; set; }
    }
}
