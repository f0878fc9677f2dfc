/*
 * Popup message with id, text, type, and Repeat and Displayed flags.
 */
using System;

namespace DallaTo.Models
{
    public class PopupMsg
    {
        public int Id { get; set; }
        public string Msg { get; set; }
        public string Type { get; set; }
        public bool Repeat { get; set; }
        public bool Displayed { get; set; }
    }


}
