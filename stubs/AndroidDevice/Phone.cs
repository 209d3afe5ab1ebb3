// The device: stands in for an Android phone with the app installed, its UI thread and the part of
// the Xamarin.Forms renderer that sends page events (appearing, back button) and loads web views, and
// for the other apps the app hands things to (in front until back).
// Start() does what tapping the app's icon does; the screen is text; the commands are a person's.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidDevice
{
    public sealed partial class Phone : IDisposable
    {
        static readonly PropertyInfo platformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

        readonly Looper looper = new Looper();
        readonly List<Exception> crashes = new List<Exception>();
        List<Page> appeared = new List<Page>();
        List<Target> targets = new List<Target>();
        bool stale = true;

        // What the app handed to another app (browser, file viewer, mail, dialer, share sheet), which is
        // then in front until back: printed on any thread, taken up by the main thread when idle.
        static readonly string[] handOffs = { "browser ", "open file ", "email to ", "call ", "share " };
        string handedOff;
        string away;

        public static TimeSpan IdleTimeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>True once the app has closed (Quit, or back from its first page).</summary>
        public bool Closed { get; private set; }
        public IReadOnlyList<Exception> Crashes => crashes;
        public Application App => FormsPlatform.Application;

        Phone()
        {
            looper.OnIdle = Sync;
            looper.WaitingForUser = () => FormsPlatform.Dialogs.Count > 0;
            looper.Crashed = e =>
            {
                if (e is TargetInvocationException t && t.InnerException != null)
                    e = t.InnerException;
                crashes.Add(e);
                DeviceState.Print("crash " + e.GetType().Name + ": " + e.Message);
                Console.Error.WriteLine(e);
            };
            FormsPlatform.QuitRequested += OnQuit;
            FormsPlatform.Loaded += OnLoaded;
            DeviceState.Printing += OnPrinting;
        }

        void OnPrinting(string line)
        {
            if (handOffs.Any(line.StartsWith))
                handedOff = line;
        }

        // A new main page starts the platform over: the old modal pages are gone, popups stay.
        void OnLoaded(Application app) => app.PropertyChanged += (s, e) =>
        {
            // Without a platform, Xamarin.Forms keeps the application's modal pages in this list.
            if (e.PropertyName == nameof(Application.MainPage) && app.MainPage?.Navigation.ModalStack is List<Page> modals)
                modals.RemoveAll(p => !IsPopup(p));
        };

        void OnQuit()
        {
            Closed = true;
            DeviceState.Print("app closed");
        }

        /// <summary>Taps the app's icon: creates the MainLauncher activity of ZendaRa.Droid and runs until idle.</summary>
        public static Phone Start(string assembly = "ZendaRa.Droid")
        {
            var type = Assembly.Load(assembly).GetTypes().FirstOrDefault(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException(assembly + " has no activity marked MainLauncher");
            // Xamarin.Android's runtime points HOME at the app's files folder, where MyDocuments lies.
            var home = DeviceState.DataDirectory;
            DeviceState.Set("datadir", home);
            Environment.SetEnvironmentVariable("HOME", home);
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(home, "Documents"));
            var phone = new Phone();
            try
            {
                phone.Run(() =>
                {
                    var activity = Activator.CreateInstance(type);
                    type.GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new[] { typeof(Android.OS.Bundle) }, null)
                        .Invoke(activity, new object[] { new Android.OS.Bundle() });
                });
            }
            catch
            {
                phone.Dispose();
                throw;
            }
            return phone;
        }

        /// <summary>Runs the action on the main thread, then waits until the app is idle.</summary>
        public void Run(Action action)
        {
            ExceptionDispatchInfo error = null;
            looper.Post(_ =>
            {
                try { action(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
            }, null);
            Wait();
            error?.Throw();
        }

        public void Run(Func<Task> action)
        {
            ExceptionDispatchInfo error = null;
            looper.Post(async _ =>
            {
                try { await action(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
            }, null);
            Wait();
            error?.Throw();
        }

        public T Get<T>(Func<T> read)
        {
            T value = default;
            looper.Send(_ => value = read(), null);
            return value;
        }

        /// <summary>Waits until the app is idle (or IdleTimeout has passed).</summary>
        public void Wait()
        {
            if (!looper.WaitIdle(IdleTimeout))
                Console.Error.WriteLine("[device] still busy after " + IdleTimeout.TotalSeconds + " s");
            stale = true;
        }

        public Page CurrentPage => Get(() => Leaf(Top()));

        /// <summary>The open alert, action sheet or prompt as text, or null.</summary>
        public string Alert => Get(() => FormsPlatform.Dialogs.Count == 0 ? null : string.Join("\n", DialogLines(FormsPlatform.Dialogs.Last())));

        public void Dispose()
        {
            FormsPlatform.QuitRequested -= OnQuit;
            FormsPlatform.Loaded -= OnLoaded;
            DeviceState.Printing -= OnPrinting;
            looper.Stop();
        }

        // ---- commands ----

        public void Tap(int n) => Act(n, t => t.Tap, "tapped");
        public void Tap(string text) => Act(Find(text, t => t.Tap != null), t => t.Tap, "tapped");
        public void Hold(int n) => Act(n, t => t.Hold, "held");
        public void Swipe(int n, string direction)
        {
            var dir = (SwipeDirection)Enum.Parse(typeof(SwipeDirection), direction, true);
            Act(n, t => t.Swipe == null ? null : () => t.Swipe(dir), "swiped");
        }
        public void Type(int n, string text) => Act(n, t => t.Type == null ? null : () => t.Type(text), "typed into");
        public void Type(string field, string text) => Act(Find(field, t => t.Type != null), t => () => t.Type(text), "typed into");
        public void Pick(int n, string choice) => Act(n, t => t.Pick == null ? null : () => t.Pick(choice), "picked");
        public void Toggle(int n) => Act(n, t => t.Toggle, "toggled");

        public void Tab(string name) => Command(() =>
        {
            var tabs = Chain(Top()).OfType<TabbedPage>().LastOrDefault() ?? throw new InvalidOperationException("no tabs on the screen");
            tabs.CurrentPage = tabs.Children.FirstOrDefault(p => Matches(TabTitle(p), name, true)) ?? tabs.Children.FirstOrDefault(p => Matches(TabTitle(p), name, false))
                ?? throw new ArgumentException("no tab " + name);
        });

        public void Menu() => Command(() =>
        {
            var flyout = Chain(Top()).OfType<FlyoutPage>().FirstOrDefault() ?? throw new InvalidOperationException("no side menu on the screen");
            flyout.IsPresented = !flyout.IsPresented;
        });

        /// <summary>Android's back button: closes the dialog or the side menu, else asks the page, else pops the modal page, else closes the app.</summary>
        public void Back()
        {
            Run(() =>
            {
                if (away != null)
                {
                    // Back to the app: the activity restarts (OnResume), then its page appears again.
                    away = null;
                    FormsPlatform.Application.SendResume();
                    return;
                }
                if (FormsPlatform.Dialogs.Count > 0)
                {
                    Answer(FormsPlatform.Dialogs.Last(), null);
                    return;
                }
                var top = Top();
                if (top == null)
                    return;
                var flyout = Chain(top).OfType<FlyoutPage>().FirstOrDefault();
                if (flyout != null && flyout.IsPresented)
                {
                    if (!flyout.Flyout.SendBackButtonPressed())
                        flyout.IsPresented = false;
                    return;
                }
                if (top.SendBackButtonPressed())
                    return;
                var main = FormsPlatform.Application.MainPage;
                if (top != main)
                    main.Navigation.PopModalAsync();
                else
                    OnQuit();
            });
        }

        /// <summary>Answers the open dialog: a button text, an action sheet choice or a prompt's text; null cancels.</summary>
        public void Answer(string text) => Run(() =>
        {
            if (FormsPlatform.Dialogs.Count == 0)
                throw new InvalidOperationException("no dialog is open");
            Answer(FormsPlatform.Dialogs.Last(), text);
        });

        public void Set(string key, string value) => DeviceState.Set(key, value);

        void Answer(object dialog, string text)
        {
            string Choose(params string[] choices) =>
                choices.FirstOrDefault(c => Matches(c, text, true)) ?? choices.FirstOrDefault(c => Matches(c, text, false))
                ?? throw new ArgumentException("no button " + text + " (" + string.Join(" | ", choices.Where(c => c != null)) + ")");
            switch (dialog)
            {
                case AlertArguments a:
                    var accept = text != null && Choose(a.Accept, a.Cancel) == a.Accept && a.Accept != null;
                    FormsPlatform.Dialogs.Remove(dialog);
                    a.SetResult(accept);
                    break;
                case ActionSheetArguments s:
                    var choice = text == null ? s.Cancel : Choose(s.Buttons.Concat(new[] { s.Destruction, s.Cancel }).ToArray());
                    FormsPlatform.Dialogs.Remove(dialog);
                    s.SetResult(choice);
                    break;
                case PromptArguments p:
                    FormsPlatform.Dialogs.Remove(dialog);
                    p.SetResult(text);
                    break;
            }
        }

        static bool Matches(string candidate, string text, bool exact) =>
            candidate != null && text != null && (exact ? string.Equals(candidate.Trim(), text.Trim(), StringComparison.OrdinalIgnoreCase)
                : candidate.IndexOf(text.Trim(), StringComparison.OrdinalIgnoreCase) >= 0);

        void Command(Action action)
        {
            if (Get(() => away) != null)
                throw new InvalidOperationException("another app is in front: back returns to the app");
            if (Get(() => FormsPlatform.Dialogs.Count) > 0)
                throw new InvalidOperationException("a dialog is open: answer it first");
            Run(action);
        }

        void Act(int n, Func<Target, Action> pick, string verb)
        {
            if (stale)
                Screen();
            if (n < 1 || n > targets.Count)
                throw new ArgumentException("no [" + n + "] on the screen");
            Act(targets[n - 1], pick, verb);
        }

        void Act(Target target, Func<Target, Action> pick, string verb)
        {
            var action = pick(target) ?? throw new InvalidOperationException("[" + target.Number + "] cannot be " + verb);
            if (!target.Enabled)
                throw new InvalidOperationException("[" + target.Number + "] is disabled");
            Command(action);
        }

        Target Find(string text, Func<Target, bool> can)
        {
            Screen();
            return targets.FirstOrDefault(t => can(t) && t.Enabled && Matches(t.Text, text, true))
                ?? targets.FirstOrDefault(t => can(t) && t.Enabled && Matches(t.Text, text, false))
                ?? throw new ArgumentException("nothing on the screen matches " + text);
        }

        // ---- the renderer's part: pages the device shows, appearing/disappearing, web views ----

        static Page Top()
        {
            var main = FormsPlatform.Application?.MainPage;
            return main?.Navigation.ModalStack.LastOrDefault() ?? main;
        }

        static bool IsPopup(Page page)
        {
            for (var t = page.GetType(); t != null; t = t.BaseType)
                if (t.FullName == "Rg.Plugins.Popup.Pages.PopupPage")
                    return true;
            return false;
        }

        // The pages on the screen, from the root to the innermost (menu when presented, else detail).
        static List<Page> Chain(Page page, bool both = false, List<Page> list = null)
        {
            list = list ?? new List<Page>();
            if (page == null)
                return list;
            list.Add(page);
            switch (page)
            {
                case FlyoutPage f:
                    if (both || f.IsPresented)
                        Chain(f.Flyout, both, list);
                    if (both || !f.IsPresented)
                        Chain(f.Detail, both, list);
                    break;
                case NavigationPage n:
                    Chain(n.CurrentPage, both, list);
                    break;
                case IPageContainer<Page> c:
                    Chain(c.CurrentPage, both, list);
                    break;
            }
            return list;
        }

        static Page Leaf(Page page) => Chain(page).LastOrDefault();

        static IEnumerable<Element> Children(Element e) => ((IElementController)e).LogicalChildren;

        readonly List<TaskCompletionSource<bool>> pushes = new List<TaskCompletionSource<bool>>();

        // Pages get a renderer: IsPlatformEnabled, and a push ends once the new page has appeared.
        void EnablePages(Element e)
        {
            if (e is Page page && !page.IsPlatformEnabled)
            {
                platformEnabled.SetValue(page, true);
                if (page is NavigationPage nav)
                    ((INavigationPageController)nav).PushRequested += (s, args) =>
                    {
                        var done = new TaskCompletionSource<bool>();
                        pushes.Add(done);
                        args.Task = done.Task;
                    };
            }
            foreach (var child in Children(e).OfType<Page>())
                EnablePages(child);
        }

        bool Sync()
        {
            var main = FormsPlatform.Application?.MainPage;
            if (main == null || Closed)
                return false;
            var layers = new List<Page> { main };
            layers.AddRange(main.Navigation.ModalStack);
            layers.ForEach(EnablePages);
            // A renderer lays the pages out at the screen's size (the display's pixels over its density).
            var display = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo;
            foreach (var layer in layers.Where(l => l.Width < 0))
                layer.Layout(new Rectangle(0, 0, display.Width / display.Density, display.Height / display.Density));
            var first = layers.Count - 1;
            while (first > 0 && IsPopup(layers[first]))
                first--;
            var acted = false;
            away = Interlocked.Exchange(ref handedOff, null) ?? away;
            // While another app is in front no page of the app shows: Android pauses the activity.
            var now = new List<Page>();
            for (var i = first; i < layers.Count && away == null; i++)
                Chain(layers[i], true, now);
            foreach (var page in appeared.Where(p => !now.Contains(p)).Reverse().ToList())
            {
                page.SendDisappearing();
                acted = true;
            }
            if (away != null && appeared.Count > 0)
                FormsPlatform.Application.SendSleep();
            var before = appeared;
            appeared = now;
            foreach (var page in now.Where(p => !before.Contains(p)))
            {
                page.SendAppearing();
                acted = true;
            }
            foreach (var web in now.SelectMany(Descendants).OfType<WebView>().Distinct().ToList())
                acted |= Load(web);
            // A scroll view scrolls at once and tells the app it has finished (ScrollToAsync ends), on
            // every page laid out: each tab of a tabbed page, not only the one showing.
            foreach (var sv in layers.SelectMany(l => Chain(l, true)).SelectMany(p => p is TabbedPage t ? new[] { p }.Concat(t.Children) : new[] { p })
                .SelectMany(Descendants).OfType<ScrollView>().Distinct().Where(v => !scrolls.TryGetValue(v, out _)).ToList())
            {
                scrolls.Add(sv, null);
                // The Android renderer moves the view and updates ScrollX and ScrollY. This stub
                // only completes the pending ScrollToAsync and leaves the position unchanged.
                sv.ScrollToRequested += (s, e) => looper.Post(_ => ((IScrollViewController)sv).SendScrollFinished(), null);
            }
            foreach (var push in pushes.ToList())
            {
                pushes.Remove(push);
                push.SetResult(true);
                acted = true;
            }
            return acted;
        }

        static IEnumerable<Element> Descendants(Element e)
        {
            foreach (var child in Children(e))
            {
                if (child is Page)
                    continue;
                yield return child;
                foreach (var d in Descendants(child))
                    yield return d;
            }
        }

        sealed class WebState
        {
            public string Url, Html, Error;
        }

        readonly ConditionalWeakTable<WebView, WebState> webs = new ConditionalWeakTable<WebView, WebState>();
        readonly ConditionalWeakTable<ScrollView, object> scrolls = new ConditionalWeakTable<ScrollView, object>();

        static string UrlOf(WebView web)
        {
            switch (web.Source)
            {
                case UrlWebViewSource u:
                    return u.Url;
                case HtmlWebViewSource h:
                    return h.Html == null ? null : "html:" + h.Html.GetHashCode();
            }
            return web.GetType().GetProperty("Uri")?.GetValue(web)?.ToString();
        }

        bool Load(WebView web)
        {
            var state = webs.GetOrCreateValue(web);
            var url = UrlOf(web);
            // Here a Source with the same address as the last load is not fetched again. The
            // Android renderer reloads whenever Source is set to a new object, even one with the
            // same Url.
            if (url == null || url == state.Url)
                return false;
            state.Url = url;
            state.Html = state.Error = null;
            var shown = web.Source is HtmlWebViewSource h ? h.BaseUrl ?? "about:blank" : url;
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, shown);
            ((IWebViewController)web).SendNavigating(navigating);
            if (navigating.Cancel)
                state.Error = "cancelled";
            else
                Fetch(web, state, url, shown);
            return true;
        }

        /// <summary>
        /// The stub takes the inline HTML or downloads the page text with HttpClient (20 s
        /// timeout), then only raises Navigated. A real Android WebView renders the page and runs
        /// its scripts.
        /// </summary>
        async void Fetch(WebView web, WebState state, string url, string shown)
        {
            string html = null, error = null;
            if (web.Source is HtmlWebViewSource h)
                html = h.Html;
            else if (DeviceState.IsOffline)
                error = "no network";
            else
                try { html = await http.GetStringAsync(url); }
                catch (Exception e) { error = e.Message; }
            if (state.Url != url)
                return;
            state.Html = html;
            state.Error = error;
            ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, shown,
                error == null ? WebNavigationResult.Success : WebNavigationResult.Failure));
        }
    }
}
