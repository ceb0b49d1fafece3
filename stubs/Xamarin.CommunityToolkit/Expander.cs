// Stand-in for Xamarin.CommunityToolkit's Expander: a header that toggles its content when tapped.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// A vertical stack of a header and its content that flips IsExpanded when the header is tapped
    /// and shows or hides the content through IsVisible; unlike the toolkit's Expander, the change
    /// happens at once, with no animation.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class Expander : StackLayout
    {
        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), propertyChanged: OnPartChanged);

        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), propertyChanged: OnPartChanged);

        public static readonly BindableProperty IsExpandedProperty =
            BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, propertyChanged: (b, o, n) => ((Expander)b).ShowContent());

        private readonly TapGestureRecognizer _headerTap = new TapGestureRecognizer();

        public Expander()
        {
            Spacing = 0;
            _headerTap.Tapped += (s, e) => IsExpanded = !IsExpanded;
        }

        public View Header
        {
            get => (View)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        private static void OnPartChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var expander = (Expander)bindable;
            if (oldValue is View old)
            {
                old.GestureRecognizers.Remove(expander._headerTap);
                expander.Children.Remove(old);
            }
            expander.Children.Clear();
            if (expander.Header != null)
            {
                if (!expander.Header.GestureRecognizers.Contains(expander._headerTap))
                    expander.Header.GestureRecognizers.Add(expander._headerTap);
                expander.Children.Add(expander.Header);
            }
            if (expander.Content != null)
                expander.Children.Add(expander.Content);
            expander.ShowContent();
        }

        private void ShowContent()
        {
            if (Content != null)
                Content.IsVisible = IsExpanded;
        }
    }
}
