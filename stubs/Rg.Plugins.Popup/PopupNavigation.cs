// Stand-in for Rg.Plugins.Popup's PopupNavigation (old static API and Instance) and its INavigation
// extensions: each popup is pushed as a modal page of the application and kept in PopupStack;
// popping removes it from the modal stack. A modal popped by someone else (the device's back
// command) leaves PopupStack through Application.ModalPopped.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackImplementation();

        public static Task PushAsync(PopupPage page, bool animate = true) => Instance.PushAsync(page, animate);
        public static Task PopAsync(bool animate = true) => Instance.PopAsync(animate);
        public static Task PopAllAsync(bool animate = true) => Instance.PopAllAsync(animate);
        public static Task RemovePageAsync(PopupPage page, bool animate = true) => Instance.RemovePageAsync(page, animate);
    }

    class PopupStackImplementation : IPopupNavigation
    {
        readonly List<PopupPage> stack = new List<PopupPage>();
        Application app;
        bool moving;

        public IReadOnlyList<PopupPage> PopupStack
        {
            get { Attach(); return stack; }
        }

        // A new Application (a new start of the app) begins with an empty stack.
        void Attach()
        {
            if (app == Application.Current)
                return;
            if (app != null)
                app.ModalPopped -= OnModalPopped;
            stack.Clear();
            app = Application.Current;
            if (app != null)
                app.ModalPopped += OnModalPopped;
        }

        void OnModalPopped(object sender, ModalPoppedEventArgs e)
        {
            if (!moving && e.Modal is PopupPage page && stack.Remove(page))
                page.SendDisappearing();
        }

        public async Task PushAsync(PopupPage page, bool animate = true)
        {
            Attach();
            if (stack.Contains(page))
                throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
            stack.Add(page);
            // Rg.Plugins.Popup draws a popup above the window, outside the Xamarin.Forms modal
            // stack, and animates it. Here the popup becomes a modal page of MainPage's navigation
            // and is always pushed without animation, whatever animate says.
            await app.MainPage.Navigation.PushModalAsync(page, false);
            page.SendAppearing();
        }

        public Task PopAsync(bool animate = true)
        {
            Attach();
            if (stack.Count == 0)
                throw new InvalidOperationException("PopupStack is empty");
            return Remove(stack[stack.Count - 1]);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            Attach();
            if (stack.Count == 0)
                throw new InvalidOperationException("PopupStack is empty");
            foreach (var page in stack.AsEnumerable().Reverse().ToList())
                await Remove(page);
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            Attach();
            if (!stack.Contains(page))
                throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
            return Remove(page);
        }

        // Pops the page off the modal stack; modals above it are popped and pushed back.
        async Task Remove(PopupPage page)
        {
            if (!stack.Remove(page))
                return;
            var nav = app?.MainPage?.Navigation;
            if (nav != null && nav.ModalStack.Contains(page))
            {
                moving = true;
                try
                {
                    var above = new List<Page>();
                    while (nav.ModalStack[nav.ModalStack.Count - 1] != page)
                        above.Insert(0, await nav.PopModalAsync(false));
                    await nav.PopModalAsync(false);
                    // Rg.Plugins.Popup removes only the popup itself. Here the Forms modals above
                    // it are popped and pushed again, so they are shown again without animation.
                    foreach (var modal in above)
                        await nav.PushModalAsync(modal, false);
                }
                finally
                {
                    moving = false;
                }
            }
            page.SendDisappearing();
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true) =>
            PopupNavigation.Instance.PushAsync(page, animate);

        public static Task PopPopupAsync(this INavigation sender, bool animate = true) =>
            PopupNavigation.Instance.PopAsync(animate);

        public static Task PopAllPopupAsync(this INavigation sender, bool animate = true) =>
            PopupNavigation.Instance.PopAllAsync(animate);

        public static Task RemovePopupPageAsync(this INavigation sender, PopupPage page, bool animate = true) =>
            PopupNavigation.Instance.RemovePageAsync(page, animate);
    }
}
