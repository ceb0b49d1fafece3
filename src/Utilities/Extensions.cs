/*
 * General helpers: a hashed, URL-encoded string, an eager for-each over sequences, a blank-string
 * test and an awaitable height animation.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameMex.Mobile.Utilities
{


    public static class Extensions
    {
        public static string GetUrlEncodedHashString(this string target)
        {
            using var sha = SHA1.Create();
            var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(target));
            return WebUtility.UrlEncode(Encoding.UTF8.GetString(hash, 0, hash.Length));
        }

        /// <summary>
        /// Runs the action over every item at once, not lazily, and returns the same sequence
        /// object.
        /// </summary>
        public static IEnumerable<T> Do<T>(this IEnumerable<T> seq, Action<T> action)
        {
            foreach (var item in seq)
                action(item);

            return seq;
        }

        public static bool HasValue(this string s)
        {
            return !string.IsNullOrWhiteSpace(s);
        }

        public static async Task<bool> HeightTo(this View view, double height, uint duration = 250, Easing easing = null)
        {
            var tcs = new TaskCompletionSource<bool>();
            // Animates HeightRequest from the current rendered Height in 10 ms steps; the task
            // ends with the flag the animation passes to its finished callback.
            new Animation(d => view.HeightRequest = d, view.Height, height).Commit(view, "HeightAnimation", 10, duration, easing, (v, c) => tcs.SetResult(c));
            return await tcs.Task;
        }
    }


}
