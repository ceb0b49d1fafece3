/*
 * Backs the profile form in two steps. Init fills the form from the server's copy of the
 * participant, falling back to the cached App.CurrentUser.Participant, and selects the list items
 * whose IDs match the stored ones. Save checks the passwords, writes the form into
 * App.CurrentUser.Participant in place and sends it. On success it stores the participant locally
 * and reloads the texts if the language changed. Errors reach the page as ErrorMessage sends on
 * MessagingCenter; success shows as a toast.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameMex.Mobile.Extensions;
using DrameMex.Mobile.Models.Api;
using DrameMex.Mobile.Models.Messages;
using DrameMex.Mobile.Services;
using DrameMex.Mobile.Utilities;
using Xamarin.Forms;

namespace DrameMex.Mobile.ViewModels
{
    /// <summary>
    /// Backs the edit profile page: names, a new password and the profile choices of the signed-in
    /// participant.
    /// </summary>
    public class EditProfileViewModel : ViewModelBase
    {
        #region Texts

        public string TxtFirstName => Translate("First name");
        public string TxtLastName => Translate("Last name");
        public string TxtPassword => Translate("Password");
        public string TxtConfirmPassword => Translate("Confirm password");
        public string TxtPasswordsDiffer => Translate("Passwords are not the same");
        public string TxtLanguages => Translate("Language");
        public string TxtGenders => Translate("Gender");
        public string TxtAges => Translate("Age");
        public string TxtIndustries => Translate("Industry");
        public string TxtCountries => Translate("Country");
        public string TxtSave => Translate("Save");

        #endregion Texts

        #region Properties

        private string _email;
        private string _firstName;
        private string _lastName;
        private bool _isLoading;
        private List<SelectItemDto> _languages, _genders, _ages, _industries, _countries;
        private SelectItemDto _selectedLanguage, _selectedGender, _selectedAge, _selectedIndustry, _selectedCountry;

        public string Email { get => _email; set => SetProperty(ref _email, value); }
        public string FirstName { get => _firstName; set => SetProperty(ref _firstName, value); }
        public string LastName { get => _lastName; set => SetProperty(ref _lastName, value); }
        /// <summary>
        /// Plain auto-properties: the entries write them and Save reads them, so nothing needs to
        /// notify the page when they change.
        /// </summary>
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
        public bool IsLoading { get => _isLoading; set => SetProperty(ref _isLoading, value); }

        public List<SelectItemDto> Languages { get => _languages; set => SetProperty(ref _languages, value); }
        public List<SelectItemDto> Genders { get => _genders; set => SetProperty(ref _genders, value); }
        public List<SelectItemDto> Ages { get => _ages; set => SetProperty(ref _ages, value); }
        public List<SelectItemDto> Industries { get => _industries; set => SetProperty(ref _industries, value); }
        public List<SelectItemDto> Countries { get => _countries; set => SetProperty(ref _countries, value); }

        public SelectItemDto SelectedLanguage { get => _selectedLanguage; set => SetProperty(ref _selectedLanguage, value); }
        public SelectItemDto SelectedGender { get => _selectedGender; set => SetProperty(ref _selectedGender, value); }
        public SelectItemDto SelectedAge { get => _selectedAge; set => SetProperty(ref _selectedAge, value); }
        public SelectItemDto SelectedIndustry { get => _selectedIndustry; set => SetProperty(ref _selectedIndustry, value); }
        public SelectItemDto SelectedCountry { get => _selectedCountry; set => SetProperty(ref _selectedCountry, value); }

        #endregion Properties

        public ICommand SaveCommand => new Command(async () => await Save());

        public EditProfileViewModel()
        {
            Title = Translate("Edit profile");
        }

        /// <summary>
        /// Loads the participant from the server and the choice lists in the current language.
        /// </summary>
        public async Task Init()
        {
            IsLoading = true;
            // A null reply falls back to the cached participant, so the form still fills.
            var participant = await ApiService.GetParticipant(App.CurrentUser.Participant.ParticipantID) ?? App.CurrentUser.Participant;
            // A null reply gives empty lists, so the lookups below find nothing instead of
            // throwing.
            var items = await ApiService.GetEditProfileSelectItems(App.CurrentUser.EffectiveLanguage) ?? new EditProfileSelectItemsDto();

            Email = participant.Email;
            FirstName = participant.FirstName;
            LastName = participant.LastName;
            Languages = items.Languages;
            Genders = items.Genders;
            Ages = items.Ages;
            Industries = items.Industries;
            Countries = items.Countries;
            // The language is matched against EffectiveLanguage, not against the participant's
            // LanguageID.
            SelectedLanguage = Languages.FirstOrDefault(x => x.Id == App.CurrentUser.EffectiveLanguage);
            // A null ID matches no item, because comparing an int with a null int? is false; a
            // null GenderID, for example, leaves SelectedGender null and the picker empty.
            SelectedGender = Genders.FirstOrDefault(x => x.Id == participant.GenderID);
            SelectedAge = Ages.FirstOrDefault(x => x.Id == participant.AgeID);
            SelectedIndustry = Industries.FirstOrDefault(x => x.Id == participant.IndustryID);
            SelectedCountry = Countries.FirstOrDefault(x => x.Id == participant.CountryID);
            IsLoading = false;
        }

        /// <summary>
        /// A password is sent only when both entries match; the texts reload when the language
        /// changed.
        /// </summary>
        private async Task Save()
        {
            // Text in either box counts as a password change; with both empty the password is left
            // out.
            var changePassword = Password.HasValue() || ConfirmPassword.HasValue();
            if (changePassword && !Password.IsValidPasswordCombination(ConfirmPassword))
            {
                // Sent under an empty message name, so receivers must subscribe with string.Empty
                // to get it.
                MessagingCenter.Send(new ErrorMessage
                {
                    Title = TxtPassword,
                    Message = TxtPasswordsDiffer
                }, string.Empty);
                return;
            }

            IsLoading = true;
            var participant = App.CurrentUser.Participant;
            // Kept before the edits so that a language change can be detected after the save.
            var oldLanguage = participant.LanguageID;
            participant.FirstName = FirstName;
            participant.LastName = LastName;
            // Password is filled only for this call and cleared on the line after it, so the
            // participant passed to SetUser never holds it.
            participant.Password = changePassword ? Password : null;
            // With no language picked the old one stays; the other choices below, by contrast,
            // become null when nothing is picked.
            participant.LanguageID = SelectedLanguage?.Id ?? oldLanguage;
            participant.GenderID = SelectedGender?.Id;
            participant.AgeID = SelectedAge?.Id;
            participant.IndustryID = SelectedIndustry?.Id;
            participant.CountryID = SelectedCountry?.Id;

            // The reply is only checked for null; the participant stored afterwards is the local
            // one, not the reply.
            var result = await ApiService.UpdateParticipant(participant);
            participant.Password = null;
            IsLoading = false;
            // On failure the shared participant keeps the edited fields; only Password has been
            // cleared.
            if (result == null)
            {
                MessagingCenter.Send(new ErrorMessage
                {
                    Title = LazyText.TxtCommonError,
                    Message = ApiService.LastApiError
                }, string.Empty);
                return;
            }

            LocalStorage.SetUser(participant);
            // Texts reload only after a successful save that changed the ID, for example from 1 to
            // 2; picking the same language again skips the reload.
            if (participant.LanguageID != oldLanguage)
            {
                await DependencyService.Get<CurrentUserService>().ReloadLanguage();
            }
            Toast.Show(LazyText.TxtSaveSuccess);
        }
    }
}
