/*
 * Groups alert, facility and parking message strings with a garage parking record and an alert
 * list.
 */
using System.Collections.Generic;

namespace DallaTo.Models
{
    public class FacilityAlert
    {
        public string MessageAlert { get; set; }
        public string MessageFacilities { get; set; }
        public string MessageParking { get; set; }

        public GarageParking GarageParking { get; set; }
        public List<Alert> Alerts { get; set; }
    }



}
