/*
 * Holds the web address for a web page, filled from a Shell query parameter named Url, and a back
 * command that returns to the app shell or to the login page.
 */
using DrameMex.Mobile.Views;
using System.Windows.Input;
using Xamarin.Forms;

namespace DrameMex.Mobile.ViewModels
{
    [QueryProperty(nameof(Url), nameof(Url))]
    public class WebViewPageViewModel : ViewModelBase
    {
        private string _url;

        public ICommand BackCommand => new Command(OnBack);
        public string Url { get => _url; set { SetProperty(ref _url, value); } }
        public bool InAppNavigation { get; set; }

        private void OnBack(object obj)
        {
            Application.Current.MainPage = (InAppNavigation ? (Page)new AppShell() : new LogInPage());
        }
    }
}
