// Stands in for the phone's display and touch screen: draws what a page shows as text, one element
// a line (a page's and a button's colour beside it, a picture as a file in the data folder's screen/
// folder), and numbers what a finger could touch. Items of lists are built from their templates
// here, as a renderer would, with the item as binding context and parented to their list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DrameMex.Phone
{
    /// <summary>
    /// Draw clears the previous result and rebuilds it in one pass: the page, then each popup on
    /// its own layer, then the shell's flyout menu. Because of this, a target's number is its
    /// 1-based position in Targets and holds only until the next Draw. Walk recurses through
    /// logical children and skips invisible elements. Labels under a tap gesture are folded into
    /// that gesture's line, and lists go to DrawList or DrawItems instead of their children. Views
    /// built for collection items are kept per collection in a weak table, so an item keeps its
    /// view across draws and loses it once it leaves the source. Tap, Type, Pick and SetDate act on
    /// a Target from Get and return an error text, or null when they succeed.
    /// </summary>
    public sealed class Screen
    {
        /// <summary>What a number touches: an element, or an item of a list.</summary>
        public sealed record Target(Element Element, object Item = null, int Group = -1, int Index = -1, Cell Cell = null)
        {
            /// <summary>0 for the page (and menu), n for the n-th popup.</summary>
            public int Layer { get; set; }
        }

        private static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> s_itemViews = new();
        private readonly StringBuilder _text = new StringBuilder();
        private int _layer;

        public List<Target> Targets { get; } = new List<Target>();
        public List<Element> Menu { get; } = new List<Element>();

        public string Draw(Page page, IEnumerable<Page> popups, Shell shell)
        {
            _text.Clear();
            Targets.Clear();
            Menu.Clear();
            _layer = 0;
            _text.Append("==== ").Append(page?.GetType().Name ?? "(no page)").Append(" ====").Append(Hex(page?.BackgroundColor ?? Color.Default)).Append('\n');
            if (page != null) DrawPage(page);
            foreach (var popup in popups)
            {
                _layer++;
                _text.Append("---- popup ").Append(popup.GetType().Name).Append(" ----\n");
                DrawPage(popup);
            }
            _layer = 0;
            if (shell != null) DrawMenu(shell);
            return _text.ToString();
        }

        private void DrawPage(Page page)
        {
            if (!string.IsNullOrEmpty(page.Title)) Line(0, "title: " + Clean(page.Title));
            if (Shell.GetTitleView(page) is View titleView) Walk(titleView, 0, false);
            Walk(page, 0, false);
        }

        private void DrawMenu(Shell shell)
        {
            _text.Append("---- menu ----\n");
            var current = new List<object> { shell.CurrentItem, shell.CurrentItem?.CurrentItem, shell.CurrentItem?.CurrentItem?.CurrentItem };
            foreach (var group in ((IShellController)shell).GenerateFlyoutGrouping())
                foreach (var element in group)
                {
                    Menu.Add(element);
                    var title = element is MenuItem m ? m.Text : (element as BaseShellItem)?.Title;
                    var mark = current.Contains(element) && element is not MenuItem ? " (current)" : "";
                    Line(0, "[menu " + Menu.Count + "] " + Clean(title) + mark);
                }
        }

        private void Line(int depth, string text) => _text.Append(' ', 2 * depth + 2).Append(text).Append('\n');

        private string Number(Target target)
        {
            target.Layer = _layer;
            Targets.Add(target);
            return "[" + Targets.Count + "] ";
        }

        /// <summary>Private-use glyphs (icon fonts) show as \uXXXX; line breaks as spaces.</summary>
        public static string Clean(string text)
        {
            if (text == null) return "";
            var sb = new StringBuilder();
            foreach (var c in text)
                sb.Append(c >= '\ue000' && c <= '\uf8ff' ? "\\u" + ((int)c).ToString("x4") : c == '\n' || c == '\r' ? " " : c.ToString());
            return sb.ToString().Trim();
        }

        /// <summary>" (#RRGGBB)" for a colour that is set (#AARRGGBB when not opaque), else nothing.</summary>
        private static string Hex(Color color) =>
            color.IsDefault ? "" : " (" + (color.A == 1 ? "#" + color.ToHex().Substring(3) : color.ToHex()) + ")";

        /// <summary>A file or address by its name; a stream's bytes as a file in the data folder's
        /// screen/ folder, named by their hash, so a new picture gets a new name.</summary>
        private static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                case StreamImageSource stream:
                    var copy = new MemoryStream();
                    using (var s = stream.Stream(CancellationToken.None).GetAwaiter().GetResult()) s.CopyTo(copy);
                    var bytes = copy.ToArray();
                    var name = "screen/" + Convert.ToHexString(SHA256.HashData(bytes))[..16].ToLowerInvariant() + ".png";
                    var path = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, name);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    if (!File.Exists(path)) File.WriteAllBytes(path, bytes);
                    return name;
                default: return source.GetType().Name;
            }
        }

        private static string LabelText(Label label) =>
            Clean(label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text);

        private static bool Visible(Element element) => element is not VisualElement v || v.IsVisible;

        /// <summary>The text of the visible labels and buttons inside, for a touchable's line.</summary>
        private static IEnumerable<string> Texts(Element element)
        {
            if (!Visible(element)) yield break;
            if (element is Label l && LabelText(l) is { Length: > 0 } t) yield return t;
            if (element is Button b && !string.IsNullOrEmpty(b.Text)) yield return Clean(b.Text);
            foreach (var child in Children(element))
                foreach (var s in Texts(child))
                    yield return s;
        }

        private static IEnumerable<Element> Children(Element element) => element switch
        {
            ItemsView or ListView => Enumerable.Empty<Element>(),
            ViewCell cell => cell.View != null ? new[] { cell.View } : Enumerable.Empty<Element>(),
            _ => ((IElementController)element).LogicalChildren.ToArray()
        };

        private void Walk(Element element, int depth, bool inTappable)
        {
            if (!Visible(element)) return;
            string line = null;
            var view = element as View;
            var tap = view?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            var disabled = element is VisualElement { IsEnabled: false } ? " (disabled)" : "";
            switch (element)
            {
                case Label label:
                    if (tap == null && inTappable) return;
                    var text = LabelText(label);
                    if (text.Length > 0 || tap != null) line = text;
                    break;
                case Button button:
                    line = Number(new Target(button)) + "button " + Clean(button.Text) + Hex(button.BackgroundColor) + disabled;
                    break;
                case Entry entry:
                    line = Number(new Target(entry)) + "entry " + Clean(entry.Placeholder) + ": " + Clean(entry.Text)
                        + (entry.IsPassword ? " (password)" : "") + disabled;
                    break;
                case Editor editor:
                    line = Number(new Target(editor)) + "editor " + Clean(editor.Placeholder) + ": " + Clean(editor.Text) + disabled;
                    break;
                case Picker picker:
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "-";
                    line = Number(new Target(picker)) + "picker " + Clean(picker.Title) + ": " + Clean(selected)
                        + " {" + string.Join(" | ", picker.Items.Select(Clean)) + "}" + disabled;
                    break;
                case DatePicker datePicker:
                    line = Number(new Target(datePicker)) + "date " + datePicker.Date.ToString("yyyy-MM-dd") + disabled;
                    break;
                case CheckBox checkBox:
                    line = Number(new Target(checkBox)) + "checkbox " + (checkBox.IsChecked ? "[x]" : "[ ]") + disabled;
                    break;
                case Switch @switch:
                    line = Number(new Target(@switch)) + "switch " + (@switch.IsToggled ? "on" : "off") + disabled;
                    break;
                case Image image:
                    if (image.Source != null) line = "image " + ImageName(image.Source);
                    break;
                case WebView web:
                    // A real WebView shows the loaded page; here only the source's URL or its raw
                    // HTML text is printed, and any other kind of source prints nothing after
                    // "web: ".
                    line = "web: " + (web.Source as UrlWebViewSource)?.Url + (web.Source as HtmlWebViewSource)?.Html;
                    break;
                case ActivityIndicator busy:
                    if (busy.IsRunning) line = "(busy)";
                    break;
                case ProgressBar progress:
                    line = "progress " + Math.Round(progress.Progress * 100) + "%";
                    break;
            }
            if (tap != null)
                line = Number(new Target(view)) + "tap: " + (element is Label ? line : string.Join(" ", Texts(element)));
            if (line != null) Line(depth, line);
            var childDepth = line != null ? depth + 1 : depth;
            inTappable |= tap != null;
            try
            {
                if (element is ListView listView) DrawList(listView, childDepth, inTappable);
                else if (element is ItemsView itemsView) DrawItems(itemsView, childDepth, inTappable);
            }
            catch (Exception e)
            {
                Line(childDepth, "!! the list could not be drawn: " + e.GetType().Name + ": " + e.Message);
            }
            if (element is not (ListView or ItemsView))
                foreach (var child in Children(element))
                    Walk(child, childDepth, inTappable);
        }

        private void DrawList(ListView list, int depth, bool inTappable)
        {
            var selectable = list.SelectionMode != ListViewSelectionMode.None;
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (!list.IsGroupingEnabled)
            {
                for (var i = 0; i < items.Count; i++)
                    DrawRow(list, items[i], -1, i, selectable, depth, inTappable);
                return;
            }
            for (var g = 0; g < items.Count; g++)
            {
                var group = items.GetGroup(g);
                if (group.HeaderContent is TextCell header) Line(depth, "group: " + Clean(header.Text));
                else if (group.HeaderContent != null) Walk(group.HeaderContent, depth, inTappable);
                for (var i = 0; i < group.Count; i++)
                    DrawRow(list, group[i], g, i, selectable, depth + 1, inTappable);
            }
        }

        private void DrawRow(ListView list, Cell cell, int group, int index, bool selectable, int depth, bool inTappable)
        {
            if (!cell.IsEnabled) selectable = false;
            if (selectable)
                Line(depth, Number(new Target(list, cell.BindingContext, group, index, cell)) + "item"
                    + (Equals(list.SelectedItem, cell.BindingContext) ? " (selected)" : ""));
            var inner = selectable ? depth + 1 : depth;
            if (cell is TextCell text)
            {
                Line(inner, Clean(text.Text));
                if (!string.IsNullOrEmpty(text.Detail)) Line(inner, Clean(text.Detail));
            }
            else Walk(cell, inner, inTappable);
        }

        private void DrawItems(ItemsView itemsView, int depth, bool inTappable)
        {
            var source = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (itemsView is CarouselView carousel && source.Count > 0) source = new List<object> { source[Math.Clamp(carousel.Position, 0, source.Count - 1)] };   // one item is in sight
            var views = s_itemViews.GetOrCreateValue(itemsView);
            foreach (var gone in views.Keys.Where(k => !source.Contains(k)).ToList())
            {
                itemsView.RemoveLogicalChild(views[gone]);
                views.Remove(gone);
            }
            if (source.Count == 0)
            {
                if (itemsView.EmptyView is string empty) Line(depth, Clean(empty));
                else if (itemsView.EmptyView is View emptyView) Walk(emptyView, depth, inTappable);
                return;
            }
            var selectable = itemsView as SelectableItemsView;
            var grouped = itemsView is GroupableItemsView { IsGrouped: true };
            foreach (var item in source)
            {
                if (grouped)
                {
                    Line(depth, "group: " + Clean((item.GetType().GetProperty("Key")?.GetValue(item) ?? item).ToString()));
                    foreach (var inner in (IEnumerable)item)
                        DrawItem(itemsView, views, inner, selectable, depth + 1, inTappable);
                }
                else DrawItem(itemsView, views, item, selectable, depth, inTappable);
            }
        }

        private void DrawItem(ItemsView itemsView, Dictionary<object, View> views, object item, SelectableItemsView selectable, int depth, bool inTappable)
        {
            if (!views.TryGetValue(item, out var view))
            {
                var template = itemsView.ItemTemplate;
                if (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, itemsView);
                var content = template?.CreateContent();
                view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                itemsView.AddLogicalChild(view);
                views[item] = view;
            }
            if (selectable != null && selectable.SelectionMode != SelectionMode.None)
            {
                var chosen = selectable.SelectionMode == SelectionMode.Single
                    ? Equals(selectable.SelectedItem, item)
                    : selectable.SelectedItems?.Contains(item) == true;
                Line(depth, Number(new Target(itemsView, item)) + "item" + (chosen ? " (selected)" : ""));
                depth++;
            }
            Walk(view, depth, inTappable);
        }

        // ---- touch ----

        public Target Get(int number) => number >= 1 && number <= Targets.Count ? Targets[number - 1] : null;

        /// <summary>A finger on the element (the caller checked it is enabled): returns an error text, or null.</summary>
        public static string Tap(Target target)
        {
            switch (target.Element)
            {
                case ListView list when target.Group >= 0: list.NotifyRowTapped(target.Group, target.Index, target.Cell); break;
                case ListView list: list.NotifyRowTapped(target.Index, target.Cell); break;
                case SelectableItemsView items when items.SelectionMode == SelectionMode.Single: items.SelectedItem = target.Item; break;
                case SelectableItemsView items:
                    if (!items.SelectedItems.Remove(target.Item)) items.SelectedItems.Add(target.Item);
                    break;
                case Button button: button.SendClicked(); break;
                case CheckBox checkBox: checkBox.IsChecked = !checkBox.IsChecked; break;
                case Switch @switch: @switch.IsToggled = !@switch.IsToggled; break;
                // On a phone a touch on an entry or editor focuses it and brings up the keyboard;
                // here the touch changes nothing and the text has to come through Type instead.
                case InputView: return "type into it instead";
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap:
                    tap.SendTapped(view);
                    break;
                default: return "nothing to tap there";
            }
            return null;
        }

        public static string Type(Target target, string text)
        {
            if (target.Element is not (Entry or Editor)) return "not an entry or editor";
            ((InputView)target.Element).Text = text;
            if (target.Element is Entry entry) entry.SendCompleted();
            else ((Editor)target.Element).SendCompleted();
            return null;
        }

        public static string Pick(Target target, string text)
        {
            if (target.Element is not Picker picker) return "not a picker";
            var index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => Clean(i) == text)
                ?? picker.Items.FirstOrDefault(i => string.Equals(Clean(i), text, StringComparison.OrdinalIgnoreCase)));
            if (index < 0) return "no such item: " + text;
            picker.SelectedIndex = index;
            return null;
        }

        public static string SetDate(Target target, string text)
        {
            if (target.Element is not DatePicker picker) return "not a date picker";
            if (!DateTime.TryParseExact(text, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out var date))
                return "not a date (yyyy-mm-dd): " + text;
            picker.Date = date;
            return null;
        }
    }
}
