/*
 * Holds one text entry, stamped with the local time at which the object is created.
 */
using System;

namespace DrameMex.Mobile.Models
{
    public class Log
    {
        public DateTime Created { get; set; } = DateTime.Now;
        public string Text { get; set; }
    }
}
