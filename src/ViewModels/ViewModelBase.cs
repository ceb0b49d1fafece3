/*
 * Base for the app's view models. It resolves LanguageService, ApiService and LazyText from
 * DependencyService and translates with a fallback. It holds notifying Title and IsBusy, and reads
 * Theme and the organization names live from App.CurrentUser. Shell navigation sets the OnNavigate
 * query parameter, which passes the NavigationData service's payload to OnPageEntered once per
 * instance. GotoPage forwards to a Shell extension.
 */
using System;
using System.Threading.Tasks;
using DrameMex.Mobile.Extensions;
using DrameMex.Mobile.Models;
using DrameMex.Mobile.Models.Navigation;
using DrameMex.Mobile.Services;
using DrameMex.Mobile.Utilities;
using DrameMex.Mobile.ViewModels.Base;
using MvvmHelpers;
using Xamarin.Forms;

namespace DrameMex.Mobile.ViewModels
{
    /// <summary>
    /// The query value itself is ignored. The page data always comes from the shared NavigationData
    /// service.
    /// </summary>
    [QueryProperty(nameof(OnNavigate), "OnNavigate")]
    public class ViewModelBase : ObservableObject
    {
        protected readonly LanguageService LangService;
        protected readonly ApiService ApiService;
        protected readonly LazyText LazyText;
        public string TxtLoading => Translate("Loading...");

        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }
        protected bool IsInitialized = false;

        /// <summary>
        /// Computed on each read without change notification, so bound pages show a new style only
        /// when they are rebuilt.
        /// </summary>
        public StyleTheme Theme => App.CurrentUser.StyleTheme;

        public string CompanyName => App.CurrentUser.Organization.Name;

        public string TeamName => App.CurrentUser.Organization.TeamName;
        public string OnNavigate
        {
            set
            {
                if(!IsInitialized)
                {
                    // IsInitialized is set only after OnPageEntered returns. If OnPageEntered
                    // throws, the next navigation runs it again.
                    OnPageEntered(DependencyService.Get<NavigationData>().Data);
                    IsInitialized = true;
                }
            }
        }

        public ViewModelBase()
        {
            LangService = DependencyService.Get<LanguageService>();
            ApiService = DependencyService.Get<ApiService>();
            LazyText = DependencyService.Get<LazyText>();
        }

        public string Translate(string text)
        {
            var translation = LangService.Translate(text);
            // Translate("Help") returns "Help" itself when the language service has no translation
            // (null).
            return translation ?? text;
        }

        protected virtual void OnPageEntered(object pageData)
        {
        }
        protected async Task GotoPage<TPage>(object pageData)
        {
            await Shell.Current.GotoPage<TPage>(pageData);
        }
    }
}
