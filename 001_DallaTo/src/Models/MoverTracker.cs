/*
 * Holds arrival data for one loop and direction. Two numbered sets each give an estimate string,
 * minutes, arrival time, a train value and an out-of-service int. These sit beside a
 * minutes-to-arrive count, alert and facility messages, and an alert list.
 */
using System;
using System.Collections.Generic;

namespace DallaTo.Models
{
    public class MoverTracker
    {
        public string LoopID { get; set; }
        public string LoopName { get; set; }
        public string Color { get; set; }
        public string Direction { get; set; }
        public string Estimate1 { get; set; }
        public int Time1Est { get; set; }
        public DateTime ArrivalTime1 { get; set; }
        public double Time1_Train { get; set; }
        /// <summary>
        /// An int rather than a bool, so it can hold values other than 0 and 1.
        /// </summary>
        public int Time1_Train_OutOfService { get; set; }
        public string Estimate2 { get; set; }
        public int Time2Est { get; set; }
        public DateTime ArrivalTime2 { get; set; }
        public double Time2_Train { get; set; }
        public int Time2_Train_OutOfService { get; set; }
        /// <summary>
        /// A separate field; nothing here computes it from Time1Est or Time2Est.
        /// </summary>
        public int MinutesToArrive { get; set; }
        public string MessageAlert { get; set; }
        public string MessageFacilities { get; set; }
        public List<Alert> Alerts { get; set; }
    }



}
