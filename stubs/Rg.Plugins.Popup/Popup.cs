// Stand-in for Rg.Plugins.Popup: popup pages kept on a stack above the main page. There is no
// native layer; the phone's screen shows the stack on top of the current page.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations
{
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }

    public class ScaleAnimation
    {
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public ScaleAnimation Animation { get; set; }
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;
        public bool BackgroundInputTransparent { get; set; }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        private readonly List<PopupPage> _stack = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        /// <summary>
        /// Bottom first; a copy, so it can be read while popups come and go.
        /// </summary>
        public IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (_stack) return _stack.ToArray(); }
        }

        /// <summary>
        /// Changes run on the UI thread, as a popup shown from a timer's thread would on the phone.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                lock (_stack) _stack.Add(page);
                page.Parent = Application.Current;
                page.SendAppearing();
            });
        }

        public Task PopAsync(bool animate = true)
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                PopupPage page;
                lock (_stack)
                {
                    if (_stack.Count == 0)
                        return;
                    page = _stack[_stack.Count - 1];
                    _stack.RemoveAt(_stack.Count - 1);
                }
                page.SendDisappearing();
            });
        }

        /// <summary>
        /// Takes this page off the stack wherever it lies.
        /// </summary>
        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                lock (_stack)
                {
                    if (!_stack.Remove(page))
                        return;
                }
                page.SendDisappearing();
            });
        }

        public async Task PopAllAsync(bool animate = true)
        {
            while (PopupStack.Count > 0)
                await PopAsync(animate);
        }
    }
}
