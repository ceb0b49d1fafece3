/*
 * Shows a yes/no question popup and passes the answer back through a TaskCompletionSource the
 * caller awaits. Either button sets the result and then closes every popup; any other way of
 * closing resolves it as false.
 */
namespace DrameMex.Mobile.Views.Popups;

using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using DrameMex.Mobile.Services;

public partial class QuestionDialog : PopupPage
{
	protected readonly LanguageService LangService;
	private TaskCompletionSource<bool> _proceed;

	public QuestionDialog(string message, TaskCompletionSource<bool> proceed)
	{
		InitializeComponent();

		LangService = DependencyService.Get<LanguageService>();
		QuestionText.Text = message;
			
		YesButton.Text = LangService.Translate("Yes");
		NoButton.Text = LangService.Translate("No");
		_proceed = proceed;
	}

	private async void YesButton_Clicked(object sender, EventArgs e)
	{
		// The result is set before popping because PopAllAsync triggers OnDisappearing, which then
		// finds the task completed and leaves true in place.
		_proceed.TrySetResult(true);
		await PopupNavigation.Instance.PopAllAsync(true);
	}

	private async void NoButton_Clicked(object sender, EventArgs e)
	{
		_proceed.TrySetResult(false);
		await PopupNavigation.Instance.PopAllAsync(true);
	}

	protected override void OnDisappearing()
	{
		base.OnDisappearing();
		// Only an unanswered dialog gets a default of false here, so a button's answer is never
		// overwritten.
		if (_proceed != null && !_proceed.Task.IsCanceled && !_proceed.Task.IsFaulted && !_proceed.Task.IsCompleted)
        {
            _proceed.SetResult(false);
        }
	}
}
