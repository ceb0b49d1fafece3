/*
 * Passes arguments between Shell pages through one shared NavigationData object from
 * DependencyService. GotoPage stores the argument and then navigates, and PageData reads it back
 * with a cast.
 */
using System;
using System.Threading.Tasks;
using DrameMex.Mobile.Models;
using Xamarin.Forms;

namespace DrameMex.Mobile.Extensions
{
    public static class ShellExtensions
    {
        public static async Task GotoPage<TPage>(this Shell shell, object args)
        {
            NavigationData navData = DependencyService.Get<NavigationData>();
            navData.Data = args;
            // The route is the page's type name, so a route must be registered under that exact
            // name.
            await shell.GoToAsync($"{typeof(TPage).Name}?OnNavigate=true");
        }

        public static T PageData<T>(this Shell shell)
        {
            // The cast throws if the stored value is not a T.
            return (T)DependencyService.Get<NavigationData>().Data;
        }

    }
}
