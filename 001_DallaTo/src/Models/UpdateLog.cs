using System;

namespace DallaTo.Models
{
    /// <summary>
    /// Class to store update type and last update date
    /// </summary>
    public class UpdateLog
    {
        /// <summary>
        /// Id to control up saving
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Date of last uopdate
        /// </summary>
        public DateTime? DateUpdated { get; set; }
        /// <summary>
        /// type of update
        /// </summary>
        public string UpdateType { get; set; }

    }
}
