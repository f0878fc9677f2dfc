using System;
using System.Linq;

namespace DallaTo.Models
{
    /// <summary>
    /// Results from positive load, negative load, add value, debit and credit type transactions for STARS Accounts for several of the API calls and for all transaction types for Transit accounts.
    /// </summary>
    public class Transaction
    {
        /// <summary>
        /// ConsumerId - associated with a particular consumer or called the Cubic Ticketing Management Consumer Identifier (c-tmId)
        /// </summary>
        public string consumerId { get; set; }
        /// <summary>
        /// (Required) AccountId - account identifier
        /// </summary>
        public string accountId { get; set; }
        /// <summary>
        /// (Required) TransactionId - unique identifier of the transaction
        /// </summary>
        public string transactionId { get; set; }
        /// <summary>
        /// (Required) TransactionType - POSITIVE_LOAD, NEGATIVE_LOAD, DEBIT, CREDIT or ADD_VALUE
        /// </summary>
        public string transactionType { get; set; }
        /// <summary>
        /// (Required) TransactionDate - date of the transaction using DateTime format.
        /// </summary>
        public DateTime? transactionDate { get; set; }
        /// <summary>
        /// (Required) TransactionPostedDate - date the transaction was entered into the FMS Financial Management System<br />
        /// </summary>
        public DateTime? transactionPostedDate { get; set; }
        /// <summary>
        /// TransactionDescription - description of the transaction. (source TAG feeUsageCode)
        /// </summary>
        public string transactionDescription { get; set; }
        /// <summary>
        /// TransactionMemo - additional description of the transaction.
        /// </summary>
        public string transactionMemo { get; set; }
        /// <summary>
        /// TransactionReason - reason code for the transaction. (source TAG Reason Code)
        /// </summary>
        public string transactionReason { get; set; }
        /// <summary>
        /// (Required) TransactionAmount - amount of the transaction, zero or positive number<br />
        /// </summary>
        public int? transactionAmount { get; set; }

        /// <summary>
        /// TransactionBalance - The balance of the account resulting from this transaction. <br />
        /// </summary>
        public int? transactionBalance { get; set; }
        /// <summary>
        /// TransactionSettlementParty - Settlement Account Class. Indicates the class of the account subject to settlement and the associated settlement party for the transaction. <br />
        /// </summary>
        public string transactionSettlementParty { get; set; }
        /// <summary>
        /// TransactionSettlementPeriodId - the Settlement Period when the transaction posted (in FMS Financial Management System) and should be settled. <br />
        /// </summary>
        public string transactionSettlementPeriodId { get; set; }
        /// <summary>
        /// Unique identifier of the Transit account (case sensitive).
        /// </summary>
        public string transitAccountId { get; set; }
        /// <summary>
        /// Value of the discount in exchange for the token. TransitRedemptionCurrency specifies whether the value is a dollar amount or a percentage.
        /// </summary>
        public int? transitRedemptionValue { get; set; }
        /// <summary>
        /// Value indicates the transit reward redemption currency. $ indicates dollars. % indicates percent.
        /// </summary>
        public string transitRedemptionCurrency { get; set; }
        /// <summary>
        /// Advice response ID received from a settlement system.
        /// </summary>
        public string adResponseId { get; set; }

    }
}
