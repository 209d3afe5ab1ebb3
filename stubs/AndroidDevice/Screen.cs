// The device's screen as text: the page on top (title, toolbar, tabs, every visible view with the
// text a person reads), with a number on each thing that can be tapped, typed into, picked or toggled,
// and the open alert, action sheet or prompt at the bottom.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Android.StandIn;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidDevice
{
    public sealed partial class Phone
    {
        sealed class Target
        {
            public int Number;
            public string Text;
            public bool Enabled = true;
            public Action Tap, Hold, Toggle;
            public Action<string> Type, Pick;
            public Action<SwipeDirection> Swipe;
        }

        readonly ConditionalWeakTable<ItemsView, List<(object Item, View View)>> itemViews = new ConditionalWeakTable<ItemsView, List<(object, View)>>();
        List<string> lines;
        List<Target> next;

        /// <summary>The screen as text; numbers from it are what Tap(int), Type(int, ...) and the rest refer to.</summary>
        public string Screen() => Get(() =>
        {
            lines = new List<string>();
            next = new List<Target>();
            Draw();
            targets = next;
            stale = false;
            return string.Join("\n", lines);
        });

        void Line(int depth, string text) => lines.Add(new string(' ', 2 * depth) + text);

        string Number(Target target, string text)
        {
            next.Add(target);
            target.Number = next.Count;
            target.Text = target.Text ?? text;
            return "[" + target.Number + "] ";
        }

        static string Clean(string text) => text == null ? null : Regex.Replace(text, @"\s+", " ").Trim();

        static string Short(string text) => text.Length > 120 ? text.Substring(0, 117) + "..." : text;

        void Draw()
        {
            var top = Top();
            if (away != null)
            {
                Line(0, "(another app in front: " + Short(away) + "; back returns to the app)");
                return;
            }
            if (Closed || top == null)
            {
                Line(0, Closed ? "(the app is closed)" : "(blank screen)");
                return;
            }
            var chain = Chain(top);
            var leaf = chain.Last();
            var titled = chain.OfType<NavigationPage>().LastOrDefault()?.CurrentPage ?? leaf;
            var menu = chain.OfType<FlyoutPage>().Any(f => f.IsPresented);
            Line(0, "== " + Clean(titled.Title ?? leaf.Title ?? "") + " ==" + (menu ? " (menu)" : "") + (top != FormsPlatform.Application.MainPage ? " (modal)" : ""));
            foreach (var item in chain.SelectMany(p => p.ToolbarItems))
            {
                var target = new Target { Tap = ((IMenuItemController)item).Activate, Enabled = item.IsEnabled };
                var text = Clean(item.Text) ?? "(" + ImageName(item.IconImageSource) + ")";
                Line(0, Number(target, text) + "toolbar: " + text + (item.IsEnabled ? "" : " (disabled)"));
            }
            foreach (var tabs in chain.OfType<TabbedPage>())
                Line(0, "tabs: " + string.Join(" | ", tabs.Children.Select(p =>
                    Number(new Target { Tap = () => tabs.CurrentPage = p }, TabTitle(p)) + (p == tabs.CurrentPage ? "*" : "") + TabTitle(p))));
            foreach (var child in Ordered(leaf))
                Walk(child, 0, false);
            if (FormsPlatform.Dialogs.Count > 0)
            {
                Line(0, "");
                foreach (var line in DialogLines(FormsPlatform.Dialogs.Last()))
                    Line(0, line);
            }
        }

        static string TabTitle(Page page) => Clean(page.Title ?? (page as NavigationPage)?.RootPage?.Title ?? ImageName(page.IconImageSource));

        static string LabelText(Label label) =>
            Clean(label.TextType == TextType.Html && label.Text != null ? string.Join(" ", HtmlLines(label.Text)) : label.FormattedText?.ToString() ?? label.Text);

        static IEnumerable<string> DialogLines(object dialog)
        {
            IEnumerable<string> Text(string message) => (message ?? "").Split('\n').Select(l => l.Trim()).Where(l => l != "");
            string Buttons(params string[] buttons) => string.Join(" | ", buttons.Where(b => b != null));
            switch (dialog)
            {
                case AlertArguments a:
                    return new[] { "-- alert: " + a.Title + " --" }.Concat(Text(a.Message)).Concat(new[] { "buttons: " + Buttons(a.Accept, a.Cancel) });
                case ActionSheetArguments s:
                    return new[] { "-- choose: " + s.Title + " --", "choices: " + Buttons(s.Buttons.Concat(new[] { s.Destruction, s.Cancel }).ToArray()) };
                case PromptArguments p:
                    return new[] { "-- prompt: " + p.Title + " --" }.Concat(Text(p.Message))
                        .Concat(new[] { "text: " + (string.IsNullOrEmpty(p.InitialValue) ? "(" + p.Placeholder + ")" : p.InitialValue), "buttons: " + Buttons(p.Accept, p.Cancel) });
            }
            return new string[0];
        }

        static IEnumerable<Element> Ordered(Element e)
        {
            var children = Children(e).Where(c => !(c is Page));
            return e is Grid ? children.OrderBy(c => Grid.GetRow(c)).ThenBy(c => Grid.GetColumn(c)).ToList() : children.ToList();
        }

        static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource f: return f.File;
                case UriImageSource u: return u.Uri?.Segments.LastOrDefault();
                case FontImageSource _: return "icon";
                case null: return "no image";
            }
            return "image";
        }

        // The text a person reads in a view and everything inside it.
        static string Summary(Element e)
        {
            var texts = new List<string>();
            Image first = null;
            void Collect(Element x)
            {
                if (x is VisualElement v && !v.IsVisible)
                    return;
                first = first ?? x as Image;
                var text = x is Label l ? LabelText(l)
                    : x is Button b ? Clean(b.Text)
                    : x is Entry en ? Clean(en.IsPassword ? null : en.Text)
                    : x is Editor ed ? Clean(ed.Text) : null;
                if (!string.IsNullOrEmpty(text))
                    texts.Add(text);
                if (!(x is ItemsView) && !(x is ListView))
                    foreach (var child in Ordered(x))
                        Collect(child);
            }
            Collect(e);
            // A view showing only a picture (an image button, an icon) reads as that picture.
            if (texts.Count == 0 && first != null)
                texts.Add("(image " + ImageName(first.Source) + ")");
            return Short(texts.Count == 0 ? "(" + e.GetType().Name + ")" : string.Join(" | ", texts));
        }

        static Target Gestures(View view)
        {
            if (view == null || view.GestureRecognizers.Count == 0)
                return null;
            var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault(g => g.NumberOfTapsRequired <= 1);
            // Hold fires the first recognizer that needs two taps, whereas on a device a
            // TapGestureRecognizer with NumberOfTapsRequired 2 fires on a double tap, not on a
            // long press.
            var hold = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault(g => g.NumberOfTapsRequired == 2);
            var swipes = view.GestureRecognizers.OfType<SwipeGestureRecognizer>().ToList();
            if (tap == null && hold == null && swipes.Count == 0)
                return null;
            return new Target
            {
                Tap = tap == null ? (Action)null : () => tap.SendTapped(view),
                Hold = hold == null ? (Action)null : () => hold.SendTapped(view),
                Swipe = swipes.Count == 0 ? (Action<SwipeDirection>)null : d => swipes.Where(s => s.Direction.HasFlag(d)).ToList().ForEach(s => s.SendSwiped(view, d)),
            };
        }

        /// <summary>
        /// The whole text is set in one assignment, so TextChanged fires once, not once per key as
        /// with typing on a device. Completed then fires every time, whereas on a device it fires
        /// only when the return key is pressed.
        /// </summary>
        static void TypeInto(VisualElement view, Action set, Action completed)
        {
            ((IElementController)view).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            set();
            completed();
            ((IElementController)view).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        }

        static string Limit(InputView view, string text) => view.MaxLength >= 0 && text.Length > view.MaxLength ? text.Substring(0, view.MaxLength) : text;

        static string Typed(string text, string placeholder, bool password) =>
            string.IsNullOrEmpty(text) ? "(" + Clean(placeholder) + ")" : password ? new string('*', text.Length) : Clean(text);

        static T Choose<T>(IEnumerable<T> choices, Func<T, string> text, string wanted) =>
            choices.FirstOrDefault(c => Matches(text(c), wanted, true)) ?? choices.FirstOrDefault(c => Matches(text(c), wanted, false))
            ?? throw new ArgumentException("no choice " + wanted);

        static DateTime ParseDate(string text) =>
            DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out var d) ? d : DateTime.Parse(text, CultureInfo.InvariantCulture);

        void Walk(Element e, int depth, bool quiet)
        {
            if (e is VisualElement visual && !visual.IsVisible || e is Page)
                return;
            var view = e as View;
            var target = Gestures(view);
            string text;
            switch (e)
            {
                case ListView list:
                    DrawList(list, depth, quiet);
                    return;
                case ItemsView items:
                    DrawItems(items, depth, quiet);
                    return;
                case WebView web:
                    DrawWeb(web, depth, quiet);
                    return;
                case Label label:
                    text = LabelText(label);
                    if (string.IsNullOrEmpty(text) && target == null)
                        return;
                    break;
                case Button button:
                    target = target ?? new Target();
                    target.Tap = button.SendClicked;
                    target.Text = Clean(button.Text) ?? ImageName(button.ImageSource);
                    text = "button: " + target.Text;
                    break;
                case ImageButton button:
                    target = target ?? new Target();
                    target.Tap = button.SendClicked;
                    target.Text = ImageName(button.Source);
                    text = "button: (" + target.Text + ")";
                    break;
                case Entry entry:
                    target = target ?? new Target();
                    target.Type = s => TypeInto(entry, () => entry.Text = Limit(entry, s), entry.SendCompleted);
                    target.Text = entry.Placeholder;
                    text = "entry: " + Typed(entry.Text, entry.Placeholder, entry.IsPassword);
                    break;
                case Editor editor:
                    target = target ?? new Target();
                    target.Type = s => TypeInto(editor, () => editor.Text = Limit(editor, s), editor.SendCompleted);
                    target.Text = editor.Placeholder;
                    text = "editor: " + Typed(editor.Text, editor.Placeholder, false);
                    break;
                case SearchBar search:
                    target = target ?? new Target();
                    target.Type = s => TypeInto(search, () => search.Text = s, search.OnSearchButtonPressed);
                    target.Text = search.Placeholder;
                    text = "search: " + Typed(search.Text, search.Placeholder, false);
                    break;
                case Picker picker:
                    target = target ?? new Target();
                    target.Pick = c => picker.SelectedIndex = picker.Items.IndexOf(Choose(picker.Items, s => s, c));
                    target.Text = picker.Title;
                    var chosen = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "-";
                    text = "picker " + Clean(picker.Title) + ": " + chosen + "  {" + Short(string.Join(" | ", picker.Items)) + "}";
                    break;
                case DatePicker date:
                    target = target ?? new Target();
                    target.Pick = c => date.Date = ParseDate(c);
                    text = "date: " + date.Date.ToString(date.Format);
                    break;
                case TimePicker time:
                    target = target ?? new Target();
                    target.Pick = c => time.Time = ParseDate(c).TimeOfDay;
                    text = "time: " + DateTime.Today.Add(time.Time).ToString(time.Format);
                    break;
                case Switch toggle:
                    target = target ?? new Target();
                    target.Toggle = () => toggle.IsToggled = !toggle.IsToggled;
                    text = "switch: " + (toggle.IsToggled ? "on" : "off");
                    break;
                case CheckBox check:
                    target = target ?? new Target();
                    target.Toggle = () => check.IsChecked = !check.IsChecked;
                    text = "check: " + (check.IsChecked ? "[x]" : "[ ]");
                    break;
                case RadioButton radio:
                    target = target ?? new Target();
                    target.Tap = () => radio.IsChecked = true;
                    target.Text = Clean(radio.Content?.ToString());
                    text = "radio: " + (radio.IsChecked ? "(o) " : "( ) ") + target.Text;
                    break;
                case Slider slider:
                    target = target ?? new Target();
                    target.Pick = c => slider.Value = double.Parse(c, CultureInfo.InvariantCulture);
                    text = "slider: " + slider.Value.ToString(CultureInfo.InvariantCulture);
                    break;
                case Stepper stepper:
                    text = "stepper: " + stepper.Value.ToString(CultureInfo.InvariantCulture);
                    break;
                case ProgressBar progress:
                    text = "progress: " + Math.Round(progress.Progress * 100) + "%";
                    break;
                case ActivityIndicator busy:
                    if (!busy.IsRunning)
                        return;
                    text = "(busy)";
                    break;
                case Image image:
                    text = "(image " + ImageName(image.Source) + ")";
                    break;
                default:
                    var children = Ordered(e);
                    if (target != null)
                    {
                        var summary = Summary(e);
                        Line(depth, Number(target, summary) + summary + (view.IsEnabled ? "" : " (disabled)"));
                        target.Enabled = view.IsEnabled;
                        depth++;
                        quiet = true;
                    }
                    foreach (var child in children)
                        Walk(child, depth, quiet);
                    return;
            }
            if (target == null)
            {
                if (!quiet)
                    Line(depth, text);
                return;
            }
            target.Enabled = view.IsEnabled && !(view is InputView input && input.IsReadOnly);
            Line(depth, Number(target, Clean(text)) + text + (view.IsEnabled ? "" : " (disabled)"));
        }

        void DrawHeader(object header, int depth, bool quiet)
        {
            if (header is View view)
                Walk(view, depth, quiet);
            else if (header is string text && !quiet)
                Line(depth, text);
        }

        void DrawList(ListView list, int depth, bool quiet)
        {
            DrawHeader(list.Header, depth, quiet);
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
                for (var g = 0; g < items.Count; g++)
                {
                    var group = items.GetGroup(g);
                    var header = group.HeaderContent is ViewCell hv ? Summary(hv.View) : group.HeaderContent is TextCell ht ? ht.Text : group.Name;
                    if (!quiet && !string.IsNullOrEmpty(header))
                        Line(depth, "# " + Clean(header));
                    for (var i = 0; i < group.Count; i++)
                    {
                        int gi = g, ii = i;
                        var cell = group[i];
                        DrawCell(cell, depth + 1, () => list.NotifyRowTapped(gi, ii, cell));
                    }
                }
            else
                for (var i = 0; i < items.Count; i++)
                {
                    var ii = i;
                    var cell = items[i];
                    DrawCell(cell, depth, () => list.NotifyRowTapped(ii, cell));
                }
            if (list.IsRefreshing)
                Line(depth, "(refreshing)");
            DrawHeader(list.Footer, depth, quiet);
        }

        void DrawCell(Cell cell, int depth, Action tap)
        {
            var target = new Target { Tap = tap, Enabled = cell.IsEnabled };
            string text;
            switch (cell)
            {
                case ViewCell vc:
                    if (vc.View == null || !vc.View.IsVisible)
                        return;
                    var own = Gestures(vc.View);
                    if (own?.Tap != null)
                        target = own;
                    text = Summary(vc.View);
                    Line(depth, Number(target, text) + text);
                    foreach (var child in Ordered(vc.View))
                        Walk(child, depth + 1, true);
                    return;
                case SwitchCell sc:
                    target.Toggle = () => sc.On = !sc.On;
                    text = Clean(sc.Text) + ": " + (sc.On ? "on" : "off");
                    break;
                case EntryCell ec:
                    // Completed fires right after every typed text, whereas on a device an
                    // EntryCell raises it only when the return key is pressed.
                    target.Type = s => { ec.Text = s; ec.SendCompleted(); };
                    text = Clean(ec.Label) + ": " + Typed(ec.Text, ec.Placeholder, false);
                    break;
                case TextCell tc:
                    text = Clean(tc.Text) + (string.IsNullOrEmpty(tc.Detail) ? "" : " | " + Clean(tc.Detail));
                    break;
                default:
                    text = "(" + cell.GetType().Name + ")";
                    break;
            }
            Line(depth, Number(target, text) + text);
        }

        void DrawItems(ItemsView items, int depth, bool quiet)
        {
            var structured = items as StructuredItemsView;
            DrawHeader(structured?.Header, depth, quiet);
            var old = itemViews.GetOrCreateValue(items);
            var now = new List<(object Item, View View)>();
            View ViewFor(object item, DataTemplate template)
            {
                if (template == null || item == null)
                    return null;
                var index = old.FindIndex(x => Equals(x.Item, item));
                if (index >= 0)
                {
                    now.Add(old[index]);
                    var found = old[index].View;
                    old.RemoveAt(index);
                    return found;
                }
                if (template is DataTemplateSelector selector)
                    template = selector.SelectTemplate(item, items);
                // A view is built from the template for every item in the source, whereas on a
                // device a CollectionView only creates views for items scrolled into view.
                // Templates and bindings therefore run here for items a device would not show yet.
                var view = (View)template.CreateContent();
                view.BindingContext = item;
                items.AddLogicalChild(view);
                now.Add((item, view));
                return view;
            }
            void Item(object item, int d)
            {
                var view = ViewFor(item, items.ItemTemplate);
                if (view != null && !view.IsVisible)
                    return;
                var target = Gestures(view);
                if (target?.Tap == null && items is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None)
                {
                    target = target ?? new Target();
                    target.Tap = () =>
                    {
                        if (selectable.SelectionMode == SelectionMode.Single)
                            selectable.SelectedItem = item;
                        else if (!selectable.SelectedItems.Remove(item))
                            selectable.SelectedItems.Add(item);
                    };
                }
                var text = view == null ? Clean(item?.ToString()) : Summary(view);
                if (target != null)
                    Line(d, Number(target, text) + text);
                else if (!quiet)
                    Line(d, "- " + text);
                if (view != null)
                    foreach (var child in Ordered(view))
                        Walk(child, d + 1, true);
            }
            var source = items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (source.Count == 0)
                DrawHeader(items.EmptyView, depth, quiet);
            else if (items is GroupableItemsView groupable && groupable.IsGrouped)
                foreach (var group in source)
                {
                    var header = ViewFor(group, groupable.GroupHeaderTemplate);
                    if (!quiet)
                        Line(depth, "# " + (header == null ? Clean(group.ToString()) : Summary(header)));
                    foreach (var item in (group as IEnumerable)?.Cast<object>() ?? new object[0])
                        Item(item, depth + 1);
                }
            else
                foreach (var item in source)
                    Item(item, depth);
            foreach (var gone in old)
                items.RemoveLogicalChild(gone.View);
            old.Clear();
            old.AddRange(now);
            DrawHeader(structured?.Footer, depth, quiet);
        }

        static readonly Regex actionElement = new Regex(
            @"<(?<tag>[a-z][a-z0-9]*)\b[^>]*?\bonclick\s*=\s*(?<q>[""'])\s*invokeCSharpAction\(\s*(?<q2>[""'])(?<data>.*?)\k<q2>\s*\)\s*;?\s*\k<q>[^>]*>(?<inner>.*?)</\k<tag>\s*>",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        static IEnumerable<string> HtmlLines(string html)
        {
            html = Regex.Replace(html, @"<(script|style|head|title)\b.*?</\1\s*>|<!--.*?-->", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            html = Regex.Replace(html, @"<br\s*/?>|</?(p|div|li|tr|h\d|table|ul|ol|section|article|header|footer|form|option|button|nav)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<[^>]*>", " ");
            return WebUtility.HtmlDecode(html).Split('\n').Select(Clean).Where(l => l != "");
        }

        void DrawWeb(WebView web, int depth, bool quiet)
        {
            var state = webs.GetOrCreateValue(web);
            if (!quiet)
            {
                Line(depth, "web: " + (web.Source is HtmlWebViewSource h ? h.BaseUrl ?? "(html)" : state.Url ?? "(no page)"));
                if (state.Error != null)
                    Line(depth + 1, "(page not loaded: " + state.Error + ")");
                else if (state.Html == null)
                    Line(depth + 1, state.Url == null ? "(empty)" : "(loading)");
                else
                    foreach (var line in HtmlLines(state.Html).Take(60))
                        Line(depth + 1, Short(line));
            }
            var invoke = web.GetType().GetMethod("InvokeAction", new[] { typeof(string) });
            if (invoke == null || state.Html == null)
                return;
            foreach (Match m in actionElement.Matches(state.Html))
            {
                var data = WebUtility.HtmlDecode(m.Groups["data"].Value);
                var text = Clean(string.Join(" ", HtmlLines(m.Groups["inner"].Value)));
                if (string.IsNullOrEmpty(text))
                    text = data;
                // Tapping an action calls InvokeAction on the web view with the quoted argument
                // taken from the markup, without running the element's onclick script as a browser
                // would.
                Line(depth + 1, Number(new Target { Tap = () => invoke.Invoke(web, new object[] { data }) }, text) + "action: " + text);
            }
        }
    }
}
