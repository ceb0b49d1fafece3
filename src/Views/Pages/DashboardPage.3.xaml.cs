using DrameMex.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPage : ContentPage
	{
		#region Properties

		public DashboardViewModel VM
		{
			// Null until a DashboardViewModel is set as the binding context.
			get => BindingContext as DashboardViewModel;
		}

		#endregion

		#region Methods

		public DashboardPage() =>
			InitializeComponent();

		/// <summary>
		/// Builds one list row: finished badge in column 0, deadline in column 1, arrow in column
		/// 2, all on one 40-high row.
		/// </summary>
		View LoadDataTemplate()
		{
			// Row views get the round item as binding context, so page-level values (command,
			// theme, label text) are found by walking up to the nearest ancestor whose context is
			// a DashboardViewModel.
			Binding AncestorBinding(string path) =>
				new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(DashboardViewModel)));

			var grid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition
					{
						Height = 40
					}
				},

				ColumnDefinitions =
				{
					new ColumnDefinition
					{
						// Auto outer columns size to the badge and the arrow; the star column
						// takes the rest for the deadline.
						Width = GridLength.Auto
					},
					new ColumnDefinition
					{
						Width = new GridLength(1, GridUnitType.Star)
					},
					new ColumnDefinition
					{
						Width = GridLength.Auto
					}
				}
			};

			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, AncestorBinding("FinishedRoundTappedCommand"));
			// Relative to the row's own context, so each tap passes that row's round identifier to
			// the ancestor command.
			tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("QuestionnaireRoundID"));
			// Attached to the whole grid so a tap anywhere on the row opens the round, not only on
			// the arrow.
			grid.GestureRecognizers.Add(tapGestureRecognizer);

			//Finished
			var finishedFrame = new Frame
			{
				Margin = new Thickness(20,0,0,0),
				Padding = 0,
				CornerRadius = 10,
				HeightRequest = 25,
				HasShadow = false,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = 80
			};
			finishedFrame.SetBinding(VisualElement.BackgroundColorProperty, AncestorBinding("Theme.DashboardItemFinishedColor"));

			var finishedLabel = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
			};
			finishedLabel.SetBinding(VisualElement.StyleProperty, AncestorBinding("Theme.DashboardItemLabelStyle"));
			finishedLabel.SetBinding(Label.TextProperty, AncestorBinding("TxtFinished"));
			finishedFrame.Content = finishedLabel;
			grid.Children.Add(finishedFrame);

			//Deadline
			var deadlineLabel = new Label
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(70,0,0,0),
				FontSize = 14,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetColumn(deadlineLabel, 1);
			deadlineLabel.SetBinding(VisualElement.StyleProperty, AncestorBinding("Theme.DashboardItemTextStyle"));
			deadlineLabel.SetBinding(Label.TextProperty, new Binding("EndDateDisplay"));
			grid.Children.Add(deadlineLabel);

			//Arrow
			var arrowLabel = new Label
			{
				Text = "\uF054",
				FontFamily = (string)Application.Current.Resources["FontAwesomeProSolid"],
				FontSize = 30,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(0,0,20,0)
			};
			Grid.SetColumn(arrowLabel, 2);
			arrowLabel.SetBinding(Label.TextColorProperty, AncestorBinding("Theme.DashboardItemButtonColor"));
			grid.Children.Add(arrowLabel);

			return grid;
		}
		#endregion
	}
}
