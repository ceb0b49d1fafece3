/*
 * Stores a color theme as JSON and a logo as Base64 text in Xamarin.Essentials Preferences, then
 * rebuilds both into App.CurrentUser.StyleTheme on demand. SaveStyle must run before ApplyStyle,
 * which throws when either stored value is missing. The service also reads a default logo from an
 * embedded resource and gets a default color theme from ApiService.
 */
using DrameMex.Mobile.Models;
using DrameMex.Mobile.Models.Api;
using DrameMex.Mobile.Utilities;
using Newtonsoft.Json;
using System;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DrameMex.Mobile.Services
{
    public class StyleService
    {
        public void SaveStyle(ColorThemeDto colorTheme, Byte[] logo)
        {
            Preferences.Set("theme.json", JsonConvert.SerializeObject(colorTheme));
            // Convert.ToBase64String throws on a null logo, and by then the theme is already
            // stored.
            Preferences.Set("logo.png", Convert.ToBase64String(logo));
        }

        public void ApplyStyle()
        {
            var themeJson = Preferences.Get("theme.json", null);
            if (themeJson == null)
                throw new Exception("No style saved!");

            var colorThemeDto = JsonConvert.DeserializeObject<ColorThemeDto>(themeJson);
            // The theme is replaced before the logo is checked, so a missing logo throws after the
            // new colors are already applied.
            App.CurrentUser.StyleTheme = new StyleTheme(colorThemeDto);

            var logoBase64 = Preferences.Get("logo.png", null);
            if (logoBase64 == null)
                throw new Exception("No logo saved!");

            var logo = Convert.FromBase64String(logoBase64);
            // The factory makes a fresh stream over the same decoded bytes each time the image
            // source opens it.
            App.CurrentUser.StyleTheme.Logo = ImageSource.FromStream(() => new System.IO.MemoryStream(logo));
        }


        internal byte[] GetDefaultLogo()
        {
            return ExtractResource("DrameMex.Mobile.Images.logoTransparent.png");
        }

        private byte[] ExtractResource(String filename)
        {
            Assembly assembly = typeof(StyleTheme).GetTypeInfo().Assembly;
            using (System.IO.Stream resFilestream = assembly.GetManifestResourceStream(filename))
            {
                // A resource name that does not exist gives null here rather than an exception.
                if (resFilestream == null) return null;
                byte[] buffer = new byte[resFilestream.Length];
                resFilestream.Read(buffer, 0, buffer.Length);
                return buffer;
            }
        }

        public async Task<ColorThemeDto> GetDefaultColorTheme(AppType appType)
        {
            ApiService apiService = DependencyService.Get<ApiService>();
            return await apiService.GetDefaultColorTheme(appType);
        }
    }
}
