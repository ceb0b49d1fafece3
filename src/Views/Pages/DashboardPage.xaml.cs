/*
 * Code-built dashboard page that binds to a DashboardViewModel and renders its questionnaire list
 * entirely from C# templates rather than XAML templates. The constructor creates the view model
 * and assigns the list's item template; every appearance then awaits the view model's Init. Each
 * questionnaire item gets one tree holding both a purchased card and a locked card, whose
 * visibility comes from the item's IsPurchased value. A purchased card shows an ongoing-round row
 * and a nested list of finished rounds built by a second template. Taps on any card are bound to
 * commands on the page view model through ancestor lookups.
 */
using DrameMex.Mobile.Helpers;
using DrameMex.Mobile.ViewModels;
using DrameMex.Mobile.Views.Components;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPage : ContentPage
    {
        /// <summary>
        /// Keeps the instance created in the constructor, so OnAppearing always initializes that
        /// object even if BindingContext is later replaced.
        /// </summary>
        private DashboardViewModel _vm;

		#region Properties

		/// <summary>
		/// Reads BindingContext on every access instead of using _vm, so it yields null if the
		/// context is set to something that is not a DashboardViewModel.
		/// </summary>
		public DashboardViewModel VM
		{
			get => BindingContext as DashboardViewModel;
		}

		#endregion

        public DashboardPage()
        {
            // Must run first: QuestionnaireList is created by the XAML load, and touching it
            // before this call would hit a null field.
            InitializeComponent();
            BindingContext = _vm = new DashboardViewModel();
            // The Func-based DataTemplate calls CreateQuestionnaireTemplate once per realized
            // item, so each questionnaire gets its own fresh view tree.
            QuestionnaireList.ItemTemplate = new DataTemplate(CreateQuestionnaireTemplate);
        }

        /// <summary>
        /// Runs on every appearance, not just the first, so Init is awaited again each time the
        /// user returns to this page.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await _vm.Init();

        }

		/// <summary>
		/// Builds the view for one finished round; its binding context is a single entry from
		/// FinishedQuestionnaireRoundData, not the questionnaire or the page view model.
		/// </summary>
		View CreateFinishedRoundTemplate()
		{
			// Plain paths here resolve against the round entry, so this local helper walks up the
			// visual tree to the first binding context of type DashboardViewModel to reach
			// page-level commands, texts and theme values.
			Binding AncestorBinding(string path) =>
				new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(DashboardViewModel)));

			// One fixed 40-unit row with three columns: badge (auto), deadline text (star) and
			// arrow (auto).
			var grid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition
					{
						// Assigning a double converts to an absolute GridLength of 40 units.
						Height = 40
					}
				},

				ColumnDefinitions =
				{
					new ColumnDefinition
					{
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
			// The command comes from the page view model, while the parameter on the next line is
			// the round's own QuestionnaireRoundID, so the handler learns which round was tapped.
			tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, AncestorBinding("FinishedRoundTappedCommand"));
			tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("QuestionnaireRoundID"));
			// Attached to the whole grid so a tap anywhere on the row triggers the command.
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
			// Badge colour and text come from the view model's theme, so every finished badge
			// follows a theme change without the template being rebuilt.
			finishedFrame.SetBinding(VisualElement.BackgroundColorProperty, AncestorBinding("Theme.DashboardItemFinishedColor"));

			var finishedLabel = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
			};
			finishedLabel.SetBinding(VisualElement.StyleProperty, AncestorBinding("Theme.DashboardItemLabelStyle"));
			finishedLabel.SetBinding(Label.TextProperty, AncestorBinding("TxtFinished"));
			finishedFrame.Content = finishedLabel;
			// No column is set, so the badge sits in column 0 by default.
			grid.Children.Add(finishedFrame);

			//Deadline
			var deadlineLabel = new Label
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(70,0,0,0),
				FontSize = 14,
				VerticalOptions = LayoutOptions.Center
			};
			// Column 1 is the star column and absorbs the remaining width between the badge and
			// the arrow.
			Grid.SetColumn(deadlineLabel, 1);
			deadlineLabel.SetBinding(VisualElement.StyleProperty, AncestorBinding("Theme.DashboardItemTextStyle"));
			// EndDateDisplay is read from the round entry itself, not from the view model.
			deadlineLabel.SetBinding(Label.TextProperty, new Binding("EndDateDisplay"));
			grid.Children.Add(deadlineLabel);

			//Arrow
			var arrowLabel = new Label
			{
				Text = "\uF054",
				FontFamily = (string)(OnPlatform<string>)Application.Current.Resources["FontAwesomeProSolid"],
				FontSize = 30,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(0,0,20,0)
			};
			// Column 2 is auto-sized, so the arrow takes only its glyph width at the right edge.
			Grid.SetColumn(arrowLabel, 2);
			arrowLabel.SetBinding(Label.TextColorProperty, AncestorBinding("Theme.DashboardItemButtonColor"));
			grid.Children.Add(arrowLabel);

			return grid;
		}

        /// <summary>
        /// Same ancestor lookup as the local helper in CreateFinishedRoundTemplate, shared by every
        /// view-model-level binding in the questionnaire template.
        /// </summary>
        private static Binding ViewModelBinding(string path)
        {
            return new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(DashboardViewModel)));
        }

        /// <summary>
        /// Looks up the page's own ResourceDictionary first and falls back to the application
        /// dictionary, so a page-level entry shadows an application entry with the same key.
        /// </summary>
        private object FindStaticResource(string key)
        {
            // Resources may be null on the page, so it is checked before TryGetValue.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Returns object because the DataTemplate factory expects Func&lt;object&gt;; the root
        /// Grid holds both cards overlaid in the same cell, and bindings decide which one is shown.
        /// </summary>
        private object CreateQuestionnaireTemplate()
        {
            var root = new Grid();

            // Purchased questionnaire
            var unlockedCell = new PancakeView
            {
                StyleId = "UnlockedCell",
                Margin = new Thickness(20, 10, 20, 0),
                CornerRadius = new CornerRadius(10)
            };
            // Background comes from the view model theme, while visibility on the next line comes
            // from the questionnaire item, which is the default binding source here.
            unlockedCell.SetBinding(VisualElement.BackgroundColorProperty, ViewModelBinding("Theme.DashboardItemBackgroundColor"));
            unlockedCell.SetBinding(VisualElement.IsVisibleProperty, "IsPurchased");

            var unlockedLayout = new Grid();
            // Row 0 takes the remaining height for header and rounds, and row 1 is a fixed 50-unit
            // strip for the new-round button.
            unlockedLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            unlockedLayout.RowDefinitions.Add(new RowDefinition { Height = 50 });

            var content = new StackLayout { Orientation = StackOrientation.Vertical };
            Grid.SetRow(content, 0);

            var header = new Grid
            {
                Margin = new Thickness(5),
                Padding = new Thickness(0)
            };
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var icon = new Label
            {
                Margin = new Thickness(20, 10, 20, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontSize = 45
            };
            Grid.SetRow(icon, 0);
            Grid.SetColumn(icon, 0);
            icon.SetBinding(Label.TextColorProperty, ViewModelBinding("Theme.DashboardItemButtonColor"));
            // IconFont feeds two converters from the page or application resources: one picks the
            // font family and the next picks the glyph text, so both must exist under these keys.
            icon.SetBinding(Label.FontFamilyProperty, new Binding("IconFont", converter: (IValueConverter)FindStaticResource("FontFamilyConverter")));
            icon.SetBinding(Label.TextProperty, new Binding("IconFont", converter: (IValueConverter)FindStaticResource("FontConverter")));
            header.Children.Add(icon);

            var name = new Label
            {
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(name, 0);
            Grid.SetColumn(name, 1);
            name.SetBinding(VisualElement.StyleProperty, ViewModelBinding("Theme.DashboardItemHeaderStyle"));
            name.SetBinding(Label.TextProperty, "QuestionnaireName");
            header.Children.Add(name);

            content.Children.Add(header);

            // Holds the ongoing row and the finished list one below the other; their own IsVisible
            // bindings decide which parts show.
            var rounds = new StackLayout();

            // Ongoing round
            var ongoingRound = new Grid();
            // The whole ongoing block, including its tap handler, is hidden when the item's
            // IsOngoing is false.
            ongoingRound.SetBinding(VisualElement.IsVisibleProperty, "IsOngoing");
            var roundTap = new TapGestureRecognizer();
            roundTap.SetBinding(TapGestureRecognizer.CommandProperty, ViewModelBinding("RoundTappedCommand"));
            // The parameter is the questionnaire's QuestionnaireID, unlike the finished rows,
            // which pass a round ID.
            roundTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "QuestionnaireID");
            ongoingRound.GestureRecognizers.Add(roundTap);
            // Row 0 is one unit tall for the separator, row 1 auto-sizes to the round info, and
            // row 2 takes the rest for the progress bar.
            ongoingRound.RowDefinitions.Add(new RowDefinition { Height = 1 });
            ongoingRound.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            ongoingRound.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var separator = new ThinSeparator();
            separator.SetBinding(ThinSeparator.LineColorProperty, ViewModelBinding("Theme.Colors.SeparatorLineColor"));
            // No row is set, so the separator lands in row 0, the one-unit row.
            ongoingRound.Children.Add(separator);

            var roundInfo = new Grid();
            Grid.SetRow(roundInfo, 1);
            roundInfo.RowDefinitions.Add(new RowDefinition { Height = 40 });
            roundInfo.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            roundInfo.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            roundInfo.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var ongoingBadge = new Frame
            {
                Margin = new Thickness(20, 0, 0, 0),
                Padding = new Thickness(0),
                CornerRadius = 10f,
                HeightRequest = 25,
                HasShadow = false,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 80
            };
            Grid.SetColumn(ongoingBadge, 0);
            ongoingBadge.SetBinding(VisualElement.BackgroundColorProperty, ViewModelBinding("Theme.DashboardItemOngoingColor"));
            var ongoingLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            ongoingLabel.SetBinding(VisualElement.StyleProperty, ViewModelBinding("Theme.DashboardItemLabelStyle"));
            ongoingLabel.SetBinding(Label.TextProperty, ViewModelBinding("TxtOngoing"));
            ongoingBadge.Content = ongoingLabel;
            roundInfo.Children.Add(ongoingBadge);

            // Two labels side by side give the item's DaysLeft value followed by the view model's
            // TxtDaysLeft text.
            var daysLeftLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(70, 0, 0, 0)
            };
            Grid.SetColumn(daysLeftLayout, 1);
            var daysLeft = new Label { HorizontalOptions = LayoutOptions.Start };
            daysLeft.SetBinding(VisualElement.StyleProperty, ViewModelBinding("Theme.DashboardItemTextStyle"));
            daysLeft.SetBinding(Label.TextProperty, "DaysLeft");
            daysLeftLayout.Children.Add(daysLeft);
            var daysLeftText = new Label { HorizontalOptions = LayoutOptions.Center };
            daysLeftText.SetBinding(VisualElement.StyleProperty, ViewModelBinding("Theme.DashboardItemTextStyle"));
            daysLeftText.SetBinding(Label.TextProperty, ViewModelBinding("TxtDaysLeft"));
            daysLeftLayout.Children.Add(daysLeftText);
            roundInfo.Children.Add(daysLeftLayout);

            var chevron = new Label
            {
                Text = "\uF054",
                FontFamily = (string)(OnPlatform<string>)FindStaticResource("FontAwesomeProSolid"),
                FontSize = 30,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 20, 0)
            };
            Grid.SetColumn(chevron, 2);
            chevron.SetBinding(Label.TextColorProperty, ViewModelBinding("Theme.DashboardItemButtonColor"));
            roundInfo.Children.Add(chevron);

            ongoingRound.Children.Add(roundInfo);

            var progressLayout = new Grid
            {
                HeightRequest = 4,
                Margin = new Thickness(20, 0),
                BackgroundColor = Color.FromHex("#F1F1F1")
            };
            Grid.SetRow(progressLayout, 2);
            var progress = new ProgressBar();
            // ProgressBar expects a fraction from 0 to 1 in Progress, so the item's Progress value
            // is read on that scale.
            progress.SetBinding(ProgressBar.ProgressProperty, "Progress");
            progress.SetBinding(ProgressBar.ProgressColorProperty, ViewModelBinding("Theme.ProgressBarColor"));
            progressLayout.Children.Add(progress);
            ongoingRound.Children.Add(progressLayout);

            rounds.Children.Add(ongoingRound);

            // Finished rounds
            var finishedRounds = new Grid();
            // Shown only when the item's IsFinished is true; row 0 is a one-unit row and row 1
            // takes the remaining height.
            finishedRounds.SetBinding(VisualElement.IsVisibleProperty, "IsFinished");
            finishedRounds.RowDefinitions.Add(new RowDefinition { Height = 1 });
            finishedRounds.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var finishedRoundsHost = new Grid();
            Grid.SetRow(finishedRoundsHost, 1);
            var finishedRoundList = new StackLayout();
            // BindableLayout on a StackLayout creates one child per entry in
            // FinishedQuestionnaireRoundData, each built by CreateFinishedRoundTemplate on the
            // next line.
            finishedRoundList.SetBinding(BindableLayout.ItemsSourceProperty, "FinishedQuestionnaireRoundData");
            BindableLayout.SetItemTemplate(finishedRoundList, new DataTemplate(CreateFinishedRoundTemplate));
            finishedRoundsHost.Children.Add(finishedRoundList);
            finishedRounds.Children.Add(finishedRoundsHost);

            rounds.Children.Add(finishedRounds);

            content.Children.Add(rounds);
            unlockedLayout.Children.Add(content);

            // New round button
            var newRoundButton = new PancakeView
            {
                Padding = new Thickness(0),
                CornerRadius = new CornerRadius(0, 0, 10, 10)
            };
            Grid.SetRow(newRoundButton, 1);
            Grid.SetColumn(newRoundButton, 0);
            newRoundButton.SetBinding(VisualElement.BackgroundColorProperty, ViewModelBinding("Theme.DashboardItemButtonColor"));
            // Only opacity follows the item's IsOngoingOpacity; the tap recognizer below stays
            // attached whatever that value is.
            newRoundButton.SetBinding(VisualElement.OpacityProperty, "IsOngoingOpacity");
            var newRoundTap = new TapGestureRecognizer();
            newRoundTap.SetBinding(TapGestureRecognizer.CommandProperty, ViewModelBinding("NewRoundCommand"));
            // The parameter is the questionnaire's QuestionnaireID, the same value the ongoing-row
            // tap sends.
            newRoundTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "QuestionnaireID");
            newRoundButton.GestureRecognizers.Add(newRoundTap);

            var newRoundLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            var plus = new Label
            {
                Text = "+",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 10, 0),
                FontSize = 30
            };
            plus.SetBinding(VisualElement.StyleProperty, ViewModelBinding("Theme.DashboardItemButtonStyle"));
            newRoundLayout.Children.Add(plus);
            var startNewRound = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            startNewRound.SetBinding(VisualElement.StyleProperty, ViewModelBinding("Theme.DashboardItemButtonStyle"));
            startNewRound.SetBinding(Label.TextProperty, ViewModelBinding("TxtStartNewRound"));
            newRoundLayout.Children.Add(startNewRound);
            newRoundButton.Content = newRoundLayout;
            unlockedLayout.Children.Add(newRoundButton);

            unlockedCell.Content = unlockedLayout;
            // The purchased card is added first, so the locked card, added later to the same grid
            // cell, is drawn above it when both are visible.
            root.Children.Add(unlockedCell);

            // Locked questionnaire
            var lockedCell = new Frame
            {
                CornerRadius = 10f,
                HeightRequest = 95,
                Margin = new Thickness(20, 20, 20, 0),
                BackgroundColor = Color.Transparent
            };
            // Visibility is IsPurchased passed through BooleanConverter, while the purchased card
            // binds IsPurchased directly; the two cards depend on this one value.
            lockedCell.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPurchased", converter: new BooleanConverter()));
            lockedCell.SetBinding(Frame.BorderColorProperty, ViewModelBinding("Theme.DashboardItemLockedBorderColor"));

            var lockedLayout = new Grid { Margin = new Thickness(5) };
            lockedLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            lockedLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            lockedLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var purchaseTap = new TapGestureRecognizer();
            purchaseTap.SetBinding(TapGestureRecognizer.CommandProperty, ViewModelBinding("PurchaseCommand"));
            purchaseTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "QuestionnaireID");
            // The tap sits on the inner grid, so it fires on the card's content area inside the
            // 5-unit margin.
            lockedLayout.GestureRecognizers.Add(purchaseTap);

            var lockedIcon = new Label
            {
                Margin = new Thickness(0, 0, 20, 0),
                FontSize = 45,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Uses the same IconFont converters as the purchased header, so locked and purchased
            // cards show the same icon.
            lockedIcon.SetBinding(Label.TextProperty, new Binding("IconFont", converter: (IValueConverter)FindStaticResource("FontConverter")));
            Grid.SetColumn(lockedIcon, 0);
            lockedIcon.SetBinding(Label.FontFamilyProperty, new Binding("IconFont", converter: (IValueConverter)FindStaticResource("FontFamilyConverter")));
            lockedIcon.SetBinding(Label.TextColorProperty, ViewModelBinding("Theme.DashboardItemButtonColor"));
            lockedLayout.Children.Add(lockedIcon);

            var lockedName = new Label
            {
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                FontSize = 20,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(lockedName, 1);
            lockedName.SetBinding(VisualElement.StyleProperty, ViewModelBinding("Theme.DashboardItemLockedTextStyle"));
            lockedName.SetBinding(Label.TextProperty, "QuestionnaireName");
            lockedLayout.Children.Add(lockedName);

            var padlock = new Label
            {
                Text = "\uF30D",
                Margin = new Thickness(10),
                FontSize = 30,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = (string)(OnPlatform<string>)FindStaticResource("FontAwesomeProSolid")
            };
            Grid.SetColumn(padlock, 2);
            padlock.SetBinding(Label.TextColorProperty, ViewModelBinding("Theme.DashboardItemButtonColor"));
            lockedLayout.Children.Add(padlock);

            lockedCell.Content = lockedLayout;
            root.Children.Add(lockedCell);

            // The root grid holds both cards; which one appears for a given item depends only on
            // the bindings above.
            return root;
        }
    }
}
