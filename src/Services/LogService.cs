/*
 * Collects log text in memory: Add wraps each string in a Log and appends it to the static Logs
 * list, which starts empty.
 */
using DrameMex.Mobile.Models;
using System.Collections.Generic;

namespace DrameMex.Mobile.Services
{
    public static class LogService
    {
        public static void Add(string text)
        {
            Logs.Add(
             new Log()
             {
                 Text = text,
             });
        }

        public static List<Log> Logs { get; set; } = new List<Log>();
    }
}
