/*
 * Backs a Shell page that either adds a new rater or edits an existing one. Navigation data
 * arrives once through OnPageEntered as a RaterPageData. Its RaterID decides edit mode, and it
 * fills the name and email fields and both pickers. Name and email can also be taken from a device
 * contact. SendInvitation validates the form and writes the values back onto the same RaterDto it
 * received. It then calls UpdateRater or AddRater and returns to OnGoingRoundPage with the round
 * data it was given.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameMex.Mobile.Extensions;
using DrameMex.Mobile.Models;
using DrameMex.Mobile.Models.Api;
using DrameMex.Mobile.Models.Messages;
using DrameMex.Mobile.Models.Navigation;
using DrameMex.Mobile.Utilities;
using DrameMex.Mobile.Views;
using DrameMex.Mobile.Views.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DrameMex.Mobile.ViewModels
{
    public class AddOrUpdateRaterViewModel : ShellViewModelBase
    {
        #region Texts

        public string TxtImportContact => Translate("Import contact");
        /// <summary>
        /// Reads the plain field _isEditing, which raises no change notification, so OnPageEntered
        /// raises OnPropertyChanged for this text itself after setting the flag.
        /// </summary>
        public string TxtSendInvitation => _isEditing ? Translate("Update rater") : Translate("Send invitation");
        public string TxtRaterType => Translate("Rater type");
        public string TxtName => Translate("Name");
        public string TxtEmail => Translate("Mail");
        public string TxtAddRater => Translate("Add rater");
        public string TxtEnterName => Translate("[Enter name]");
        public string TxtEnterEmail => Translate("[Enter email]");
        public string TxtLanguage => Translate("Language");

        #endregion Texts

        #region Commands

        /// <summary>
        /// Each read of the property builds a new Command that calls the same handler.
        /// </summary>
        public ICommand ImportContactCommand => new Command(OnImportContact);

        public ICommand SendInvitationCommand => new Command(OnSendInvitation);

        #endregion Commands

        #region Property

        private string _raterName;
        private string _raterEmail;
        /// <summary>
        /// The RaterDto object taken from the page data; OnSendInvitation changes its fields in
        /// place before sending it.
        /// </summary>
        private RaterDto _rater;     
        private bool _isEditing;
        /// <summary>
        /// Held so QuestionnaireName can be set and so the same round data can be passed back to
        /// OnGoingRoundPage after saving.
        /// </summary>
        private QuestionnaireRoundDto _onGoingPageData;
        public OnGoingRoundDto OnGoingRound { get; set; } = new OnGoingRoundDto();
        /// <summary>
        /// These two auto-properties raise no change notification, so LoadPickers calls
        /// OnPropertyChanged for each after assigning it.
        /// </summary>
        public IdValue SelectedRaterType { get; set; }
        public IdValue SelectedLanguage { get; set; }
        public ObservableCollection<IdValue> RaterTypeNames { get; set; } = new ObservableCollection<IdValue>();
        public ObservableCollection<IdValue> Languages { get; set; } = new ObservableCollection<IdValue>();
        public string RaterName
        {
            get => _raterName;
            set => SetProperty(ref _raterName, value);
        }
        public string RaterEmail
        {
            get => _raterEmail;
            set => SetProperty(ref _raterEmail, value);
        }
        #endregion Property

        public AddOrUpdateRaterViewModel()
        {
            // The title is the add text whether the page is used to add or to update a rater.
            Title = Translate("Add rater");
            
        }

        #region OnNavigate
        
        protected override void OnPageEntered(object pageData)
        {
            var data = (RaterPageData)pageData;
            // A RaterID of 0 or less counts as a new rater. With RaterID 0 the button reads "Send
            // invitation"; with RaterID 12 it reads "Update rater".
            _isEditing = data.Rater.RaterID > 0;

            OnPropertyChanged(nameof(TxtSendInvitation));
            _onGoingPageData = data.OnGoingPageData;
            QuestionnaireName = _onGoingPageData.Description;
            _rater = data.Rater;
            RaterEmail = data.Rater.Email;
            // A new rater with no names gives " ", which IsNullOrWhiteSpace rejects later, so an
            // untouched name field still fails validation.
            RaterName = $"{data.Rater.FirstName} {data.Rater.LastName}";
            // The picker collections are added to without being cleared; this is safe because
            // OnPageEntered runs only once per view model instance.
            LoadPickers(data.Rater);
        }

        #endregion OnNavigate

        #region Pickers
        private void LoadPickers(RaterDto rater)
        {
            // Languages
            foreach (var availableLanguage in App.CurrentUser.AvailableLanguages)
            {
                // Value is the Language enum name for the id. An id with no enum member becomes
                // its number as text.
                Languages.Add(new IdValue
                {
                    Id = availableLanguage,
                    Value = ((Language)availableLanguage).ToString()
                });
            }

            // First throws InvalidOperationException when the rater's LanguageID is not among the
            // current user's available languages.
            SelectedLanguage = Languages.First(x => x.Id == rater.LanguageID);
            OnPropertyChanged(nameof(SelectedLanguage));

            // Rater types
            
            Enum.GetValues(typeof(RaterTypes))
                .Cast<RaterTypes>()
                .Do(id =>
                {
                    // Self is never offered, so a rater whose type is Self finds no match in the
                    // lookup below.
                    if (id != RaterTypes.Self)
                    {
                        RaterTypeNames.Add(new IdValue { Id = (int)id, Value = id.ToString() });
                    }
                });
           
            // FirstOrDefault leaves SelectedRaterType null when the rater's type is not in the
            // list. OnSendInvitation allows for that case.
            SelectedRaterType = RaterTypeNames.FirstOrDefault(x => x.Id == rater.RaterTypeID);
            OnPropertyChanged(nameof(SelectedRaterType));
        }
        #endregion Pickers

        #region Import contact
        private async void OnImportContact(object obj)
        {
            try
            {
                // A null contact returns early and leaves both fields unchanged.
                var contact = await Contacts.PickContactAsync();

                if (contact == null)
                    return;
                
                RaterName = $"{contact.GivenName} {contact.FamilyName}";
                // Only the contact's first address is used. A contact without addresses sets
                // RaterEmail to null, which then fails the email check on send.
                RaterEmail = contact.Emails.FirstOrDefault()?.EmailAddress;
               
            }
            catch (TaskCanceledException)
            {
                // A cancelled pick is ignored without a message. Any other exception shows the
                // generic could-not-fetch alert.
                return;
            }
            catch
            {
                Alert.Show(LazyText.TxtError, LazyText.TxtCouldNotFetch);
            }
        }
        #endregion Import contact

        #region SendInvitation
        private async void OnSendInvitation(object obj)
        {
            // The checks run in order: name, then email format, then the user's own address. The
            // first one that fails posts a single ErrorMessage and stops.
            if (string.IsNullOrWhiteSpace(RaterName))
            {
                MessagingCenter.Send(new ErrorMessage()
                {
                    Title = TxtAddRater,
                    Message = LazyText.TxtEnterName
                }, string.Empty);
                return;
            }
            if (!RaterEmail.IsValidEmailAddress())
            {
                MessagingCenter.Send(new ErrorMessage()
                {
                    Title = TxtAddRater,
                    Message = LazyText.TxtIncorrectEmail
                }, string.Empty);
                return;
            }
            // Compared ignoring case, so the same address in different case is caught too.
            if (RaterEmail.Equals(App.CurrentUser.Participant.Email, StringComparison.OrdinalIgnoreCase))
            {
                MessagingCenter.Send(new ErrorMessage()
                {
                    Title = TxtAddRater,
                    Message = LazyText.TxtCantAddYourself
                }, string.Empty);
                return;
            }

            // "  Anna Maria Berg " trims and splits to ["Anna","Maria","Berg"], giving FirstName
            // "Anna" and LastName "Berg", so middle words are dropped. "Anna  Berg" splits to
            // ["Anna","","Berg"] and still gives "Berg".
            var names = RaterName.Trim().Split(' ');

            _rater.FirstName = names?.FirstOrDefault();
            // With a single word the previous LastName on _rater is cleared.
            _rater.LastName = names.Count() > 1 ? names.LastOrDefault() : string.Empty;
            _rater.Email = RaterEmail;

            // SelectedLanguage cannot be null here, because LoadPickers would have thrown rather
            // than leave it unset.
            _rater.LanguageID = SelectedLanguage.Id;
            // SelectedRaterType may be null here, see LoadPickers; the rater then keeps its type.
            _rater.RaterTypeID = SelectedRaterType?.Id ?? _rater.RaterTypeID;

            if(_isEditing)
            {
                await ApiService.UpdateRater(_rater);
            }
            else
            {
                await ApiService.AddRater(_rater);
            }
            // Navigation back to the round page follows whichever call ran. The value those calls
            // return is not looked at here.
            await GotoPage<OnGoingRoundPage>(_onGoingPageData);
        }
        #endregion SendInvitation
    }
}
