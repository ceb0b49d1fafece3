// Stands in for the phone's operating system: boots the app on the UI thread, puts pages on the
// screen (layout at screen size, Appearing/Disappearing as they come and go), hands the user's
// commands to them and waits until the app has settled. Usable in-process (tests) or from
// Program (standard input). One phone runs at a time in a process; Start waits for the last Stop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DrameMex.Mobile;
using DrameMex.Mobile.Models;
using DrameMex.Mobile.Utilities;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DrameMex.Phone
{
    public sealed class PhoneHost : IDisposable
    {
        private static readonly SemaphoreSlim s_onePhone = new SemaphoreSlim(1, 1);
        private readonly ConcurrentQueue<string> _messages = new ConcurrentQueue<string>();
        private readonly Screen _screen = new Screen();
        private UiThread _ui;
        private Page _shownMain, _shownPage;
        private TaskCompletionSource<Contact> _choice;
        private IReadOnlyList<Contact> _book;

        /// <summary>How long the app must stay quiet (no UI work, no HTTP) to count as settled.</summary>
        public int SettleMs { get; set; } = Setting("DRAMEMEX_PHONE_SETTLE_MS", 300);
        /// <summary>The longest a command waits for the app to settle.</summary>
        public int MaxWaitMs { get; set; } = Setting("DRAMEMEX_PHONE_MAX_WAIT_MS", 15000);
        public App App { get; private set; }
        public bool Running => App != null;

        private static int Setting(string name, int fallback) =>
            int.TryParse(Environment.GetEnvironmentVariable(name), out var value) ? value : fallback;

        /// <summary>
        /// Boots a fresh app (as a new process would), optionally opened by a link; returns the
        /// first screen once the app has settled.
        /// </summary>
        public string Start(string link = null)
        {
            if (Running) throw new InvalidOperationException("this phone is already running");
            if (!s_onePhone.Wait(TimeSpan.FromMinutes(2)))
                throw new InvalidOperationException("another PhoneHost is still running: Stop it first");
            _ui = Platform.Init();
            _ui.Generation++;
            _ui.Report = Say;
            _ui.AfterWork = ShowPages;
            Contacts.Chooser = Choose;
            try
            {
                _ui.Invoke(() =>
                {
                    Platform.ResetDependencyService();
                    App.CurrentUser = new CurrentUser();
                    var app = new App(UrlConverter.PrepareRaterPageData(link));
                    if (Application.Current != app) Application.Current = app;
                    App = app;
                    app.SendStart();
                });
            }
            catch
            {
                Stop();
                throw;
            }
            Settle();
            return Screen();
        }

        /// <summary>Closes the app: popups gone, its messages unsubscribed, its pending work dropped.</summary>
        public void Stop()
        {
            if (_ui == null) return;
            try
            {
                // Closed from off the UI thread and waited for: pops queued from the app's own work
                // would be dropped with it below, leaving its popups on the next app's screen.
                Task.Run(() => PopupNavigation.Instance.PopAllAsync(false)).Wait();
                _ui.Invoke(() =>
                {
                    _choice?.TrySetResult(null);
                    _book = null;
                    _shownPage?.SendDisappearing();
                    _shownMain?.SendDisappearing();
                    typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static)
                        ?.Invoke(null, null);
                    if (Application.Current == App) Application.ClearCurrent();
                });
            }
            finally
            {
                _ui.Generation++;
                _ui.AfterWork = null;
                Contacts.Chooser = null;
                App = null;
                _shownMain = _shownPage = null;
                _choice = null;
                _ui = null;
                s_onePhone.Release();
            }
        }

        public void Dispose() => Stop();

        /// <summary>Carries out one command (or answers the contact chooser), then returns the screen.</summary>
        public string Run(string command)
        {
            if (!Running) throw new InvalidOperationException("the phone is not running");
            command = command.Trim();
            if (command == "quit")
            {
                Stop();
                return "(the phone is off)\n";
            }
            if (_choice != null) Answer(command);
            else if (command.StartsWith("wait"))
                Thread.Sleep(int.TryParse(command.Substring(4), out var ms) ? ms : 1000);
            else
                try { _ui.Invoke(() => Do(command)); }
                catch (Exception e) { Say("!! " + e.GetType().Name + ": " + (e.InnerException ?? e).Message); }
            Settle();
            return Screen();
        }

        /// <summary>What is on screen now: messages since the last screen, then the page, popups, menu.</summary>
        public string Screen()
        {
            if (!Running) return "(the phone is off)\n";
            string screen;
            try
            {
                screen = Draw();
            }
            catch (Exception e)
            {
                screen = "!! the screen could not be drawn: " + e.GetType().Name + ": " + e.Message + "\n";
            }
            var messages = new StringBuilder();
            while (_messages.TryDequeue(out var line)) messages.Append(line).Append('\n');
            return messages + screen;
        }

        private string Draw() =>
            _ui.Invoke(() =>
            {
                var main = App.MainPage;
                var text = _screen.Draw(CurrentPage(), PopupNavigation.Instance.PopupStack, main as Shell);
                if (_book == null) return text;
                var sb = new StringBuilder(text).Append("---- contacts (a number or cancel) ----\n");
                for (var i = 0; i < _book.Count; i++)
                    sb.Append("  [").Append(i + 1).Append("] ").Append(_book[i].GivenName).Append(' ').Append(_book[i].FamilyName)
                      .Append(" <").Append(string.Join(", ", _book[i].Emails?.Select(e => e.EmailAddress) ?? new string[0])).Append(">\n");
                return sb.ToString();
            });

        /// <summary>Waits until the app is quiet (see UiThread.Settle); says so when it never was.</summary>
        public void Settle()
        {
            if (_ui != null && !_ui.Settle(SettleMs, MaxWaitMs))
                Say("(still busy after " + MaxWaitMs + " ms)");
        }

        private void Say(string line) => _messages.Enqueue(line);

        private void Do(string command)
        {
            var parts = command.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var verb = parts.Length > 0 ? parts[0] : "";
            var arg = parts.Length > 1 ? parts[1] : null;
            var rest = parts.Length > 2 ? parts[2] : "";
            Screen.Target target = null;
            if (verb is "tap" or "type" or "pick" or "date" && (target = _screen.Get(int.TryParse(arg, out var n) ? n : 0)) == null)
            {
                Say("?? no element [" + arg + "] on the screen");
                return;
            }
            var popups = PopupNavigation.Instance.PopupStack;
            var covered = popups.Select((p, i) => p.BackgroundInputTransparent ? 0 : i + 1).DefaultIfEmpty(0).Max();
            if (target?.Layer < covered || verb == "menu" && covered > 0)
            {
                Say("?? a popup covers that");
                return;
            }
            if (target?.Element is VisualElement { IsEnabled: false } or InputView { IsReadOnly: true })
            {
                Say("?? [" + arg + "] is disabled");
                return;
            }
            string error = null;
            switch (verb)
            {
                case "": return;
                case "tap": error = Phone.Screen.Tap(target); break;
                case "type": error = Phone.Screen.Type(target, rest); break;
                case "pick": error = Phone.Screen.Pick(target, rest); break;
                case "date": error = Phone.Screen.SetDate(target, rest); break;
                case "menu": error = Menu(arg); break;
                case "back": Back(); break;
                case "look": break;
                case "link":
                    if (!Uri.TryCreate(command.Substring(4).Trim(), UriKind.Absolute, out var uri)) error = "not a link: " + arg;
                    else App.SendOnAppLinkRequestReceived(uri);
                    break;
                case "linkedin" when arg == "cancel":
                    MessagingCenter.Send(new LinkedInLoginCancelledMsg(), string.Empty);
                    break;
                case "linkedin" when arg != null:
                    MessagingCenter.Send(new LinkedInLoginMsg { LinkedInAccessToken = arg, LinkedInAccessTokenExpTime = rest }, string.Empty);
                    break;
                default:
                    error = "unknown command: " + command
                        + " (tap N, type N text, pick N item, date N yyyy-mm-dd, menu N, back, link URL, linkedin TOKEN SECONDS, linkedin cancel, look, wait MS, quit)";
                    break;
            }
            if (error != null) Say("?? " + error);
        }

        private string Menu(string arg)
        {
            if (App.MainPage is not Shell shell) return "there is no menu on this screen";
            if (!int.TryParse(arg, out var n) || n < 1 || n > _screen.Menu.Count) return "no menu item " + arg;
            shell.FlyoutIsPresented = false;
            ((IShellController)shell).OnFlyoutItemSelected(_screen.Menu[n - 1]);
            return null;
        }

        /// <summary>
        /// Back: closes the top popup; else, under a Shell with pages pushed, the navigation bar's
        /// back arrow (its BackButtonBehavior command, or a pop); else the device's back key.
        /// </summary>
        private void Back()
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                Watch(PopupNavigation.Instance.PopAsync());
                return;
            }
            if (App.MainPage is Shell shell && shell.CurrentPage is Page page && shell.CurrentItem?.CurrentItem?.Stack.Count > 1)
            {
                var behavior = Shell.GetBackButtonBehavior(page);
                if (behavior != null && (!behavior.IsEnabled || behavior.Command?.CanExecute(behavior.CommandParameter) == false))
                    Say("?? the back arrow is disabled here");
                else if (behavior?.Command != null)
                    behavior.Command.Execute(behavior.CommandParameter);
                else
                    Watch(shell.GoToAsync(".."));
                return;
            }
            if (App.MainPage?.SendBackButtonPressed() != true)
                Say("(back: nothing to go back to; the app would close)");
        }

        private void Watch(Task task) =>
            task.ContinueWith(t => Say("!! " + t.Exception.GetBaseException().Message), TaskContinuationOptions.OnlyOnFaulted);

        /// <summary>The page the user sees (popups aside): the Shell's current page, or MainPage.</summary>
        private Page CurrentPage()
        {
            var main = App?.MainPage;
            if (main is not Shell shell) return main;
            if (shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content && content.Page == null)
                content.GetOrCreateContent();
            return shell.CurrentPage ?? shell;
        }

        /// <summary>
        /// After each piece of UI work: a page that came on screen is laid out and gets Appearing
        /// once; the one it replaced gets Disappearing (Page ignores repeats of either).
        /// </summary>
        private void ShowPages()
        {
            if (App == null || Application.Current != App) return;
            for (var i = 0; i < 5; i++)
            {
                var main = App.MainPage;
                var page = CurrentPage();
                if (main == _shownMain && page == _shownPage) break;
                if (page != _shownPage) _shownPage?.SendDisappearing();
                if (main != _shownMain) _shownMain?.SendDisappearing();
                var mainChanged = main != _shownMain;
                _shownMain = main;
                _shownPage = page;
                if (mainChanged && main != page) Show(main);
                Show(page);
            }
            foreach (var popup in PopupNavigation.Instance.PopupStack) Layout(popup);
        }

        private static void Show(Page page)
        {
            if (page == null) return;
            Layout(page);
            page.SendAppearing();
        }

        private static void Layout(Page page)
        {
            var bounds = Platform.ScreenBounds;
            if (page.Bounds != bounds) page.Layout(bounds);
        }

        /// <summary>The Essentials contact chooser: shows the address book; the next command line answers.</summary>
        private Task<Contact> Choose(IReadOnlyList<Contact> book)
        {
            _book = book;
            _choice = new TaskCompletionSource<Contact>(TaskCreationOptions.RunContinuationsAsynchronously);
            return _choice.Task;
        }

        private void Answer(string line)
        {
            Contact picked = null;
            if (line != "cancel")
            {
                if (!int.TryParse(line, out var n) || n < 1 || n > _book.Count)
                {
                    Say("?? choose a contact by number, or cancel");
                    return;
                }
                picked = _book[n - 1];
            }
            var choice = _choice;
            _choice = null;
            _book = null;
            _ui.Enqueue(() => choice.TrySetResult(picked));
        }
    }
}
