using System;
using System.Collections.Generic;

namespace DallaTo.Models
{
    /// <summary>
    /// Consumer record that holds its demographic, contact and account lists. A list that is not
    /// supplied stays null rather than empty. consumerEulaDate is not nullable, so it reads as
    /// DateTime.MinValue when unset.
    /// </summary>
    public class CubicCustomer
    {
        /// <summary>
        /// ConsumerId - associated with a particular consumer or called the Cubic Ticketing Management Consumer Identifier (c-tmId).
        /// </summary>
        public string consumerId { get; set; }
        /// <summary>
        /// ConsumerEulaId - associated with the EndUserLicense Agreement of the consumer.
        /// </summary>
        public string consumerEulaId { get; set; }
        /// <summary>
        /// ConsumerEulaDate - date of the consumer EUA
        /// </summary>
        public DateTime consumerEulaDate { get; set; }
        /// <summary>
        /// ConsumerDemographicInfo - container for consumer demographic information.
        /// </summary>
        public ConsumerDemographicInfo consumerDemographicInfo { get; set; }
        /// <summary>
        /// ContactInfo (Optional) container for consumer primary, postal and alternate contact information.
        /// </summary>
        public ContactInfo contactInfo { get; set; }
        /// <summary>
        /// List of any STARS EVPS accounts associated with the consumer.
        /// </summary>
        public List<StarsAccountInfo> starsAccountInfo { get; set; }
        /// <summary>
        /// List of any Transit accounts associated with the consumer.
        /// </summary>
        public List<TransitAccountInfo> transitAccountInfo { get; set; }
    }
}
