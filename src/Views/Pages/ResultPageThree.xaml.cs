/*
 * Fades the DetailsView element in or out over 500 milliseconds whenever its IsVisible property
 * changes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ResultPageThree : ContentView
	{
		public ResultPageThree()
		{
			InitializeComponent();

			// The handler is attached after InitializeComponent because that call is what assigns
			// the named DetailsView element from the XAML.
			DetailsView.PropertyChanged += DetailsView_PropertyChanged;
        }

		async void DetailsView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(DetailsView.IsVisible))
			{
				if (DetailsView.IsVisible)
				{
					await DetailsView.FadeTo(1, 500, null);
				}
				else
				{
					await DetailsView.FadeTo(0, 500, null);
				}
			}
		}
	}
}
