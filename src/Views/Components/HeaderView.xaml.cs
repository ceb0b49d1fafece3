/*
 * Header bar whose title and back action come in through bindable properties: change callbacks
 * push the title into the header label and cache the back command, which the back click handler
 * then runs with a null parameter.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeaderView : ContentView
    {
        /// <summary>
        /// The change callback copies the bound command into _backCommand, and the click handler
        /// uses that field rather than the property.
        /// </summary>
        public static readonly BindableProperty BackCommandProperty = BindableProperty.Create(
               propertyName: "BackCommand",
               returnType: typeof(ICommand),
               declaringType: typeof(HeaderView),
               defaultValue: default(ICommand),
               propertyChanged: OnBackCommandChanged);
        ICommand _backCommand;

        static void OnBackCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null new value is ignored, so clearing the binding leaves the previously cached
            // command in place and clicks keep running it.
            if (newValue != null)
            {
                (bindable as HeaderView)._backCommand = newValue as ICommand;
            }
        }

        public ICommand BackCommand
        {
            get { return (ICommand)GetValue(BackCommandProperty); }
            set { SetValue(BackCommandProperty, value); }
        }


        public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(
               propertyName: "HeaderText",
               returnType: typeof(string),
               declaringType: typeof(HeaderView),
               defaultValue: default(string),
               propertyChanged: OnHeaderTextChanged);

        /// <summary>
        /// Writes straight to the label instead of binding it in XAML; a null value gives a null
        /// label text.
        /// </summary>
        static void OnHeaderTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as HeaderView).HeaderTextLabel.Text = newValue?.ToString();
        }

        public string HeaderText
        {
            get { return (string)GetValue(HeaderTextProperty); }
            set { SetValue(HeaderTextProperty, value); }
        }

        public HeaderView()
        {
            InitializeComponent();
        }

        void OnBackClicked(object sender, EventArgs e)
        {
            // With no cached command a click does nothing.
            if (_backCommand != null)
            {
                _backCommand.Execute(null);
            }
        }
    }
}
