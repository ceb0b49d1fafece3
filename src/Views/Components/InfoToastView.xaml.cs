/*
 * Transient message overlay: Text is copied into the inner text view, and setting Show to true
 * runs a fade-in, hold and fade-out sequence that hides the view again afterwards.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoToastView : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
               propertyName: "Text",
               returnType: typeof(string),
               declaringType: typeof(InfoToastView),
               defaultValue: default(string),
               propertyChanged: OnTextChanged);

        static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as InfoToastView).TextView.Text = (string)newValue;
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }


        public static readonly BindableProperty ShowProperty = BindableProperty.Create(
               propertyName: "Show",
               returnType: typeof(bool),
               declaringType: typeof(InfoToastView),
               defaultValue: null,
               propertyChanged: OnShowChanged);

        /// <summary>
        /// Only a change to true starts the toast; because change callbacks fire only when the
        /// value changes, Show must go back to false before another true can replay it.
        /// </summary>
        static void OnShowChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool)newValue)
            {
                (bindable as InfoToastView).ShowToast();
            }
        }

        public bool Show
        {
            get => (bool)GetValue(ShowProperty);
            set => SetValue(ShowProperty, value);
        }


        /// <summary>
        /// Timeline: made visible and faded in over 200 ms, held for 2000 ms, faded out over 1000
        /// ms, then hidden, about 3.2 s in all; it is async void, so the caller does not wait for
        /// it.
        /// </summary>
        async void ShowToast()
        {
            IsVisible = true;
            await ToastPane.FadeTo(1, 200);
            await Task.Delay(2000);
            await ToastPane.FadeTo(0, 1000);
            IsVisible = false;
        }


        public InfoToastView()
        {
            InitializeComponent();
        }
    }

}
