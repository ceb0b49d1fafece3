/*
 * Adds a bindable QuestionnaireName to ViewModelBase, plus an empty virtual Initialize hook that
 * subclasses may override.
 */
namespace DrameMex.Mobile.ViewModels
{
    public class ShellViewModelBase : ViewModelBase
    {
        #region Properties
        private string _questionnaireName;       

        public string QuestionnaireName
        {
            get => _questionnaireName;
            set => SetProperty(ref _questionnaireName, value);
        }
        #endregion Properties

        protected virtual void Initialize()
        { }
    }
}
