// Stand-in for the Rg.Plugins.Popup library (not served here): popup pages kept on one stack,
// which the phone stand-in shows on top of the app's pages.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        internal readonly List<PopupPage> Stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (Stack)
                    return Stack.ToArray();
            }
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        /// <summary>
        /// The animate flag is ignored and the page is only added to the list; the library animates
        /// the popup in by default.
        /// </summary>
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true)
        {
            lock (PopupNavigation.Instance.Stack)
                PopupNavigation.Instance.Stack.Add(page);
            return Task.CompletedTask;
        }

        public static Task PopPopupAsync(this INavigation sender, bool animate = true)
        {
            List<PopupPage> stack = PopupNavigation.Instance.Stack;
            lock (stack)
            {
                if (stack.Count == 0)
                    throw new InvalidOperationException("No Page in PopupStack");
                stack.RemoveAt(stack.Count - 1);
            }
            return Task.CompletedTask;
        }
    }
}
