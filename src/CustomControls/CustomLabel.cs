/*
 * Defines views that carry a Tag value: a generic ContentView whose tag has type T, and a generic
 * View whose tag is always a string. Each keeps its instance Tag in a private field, while the
 * static GetTag and SetTag read and write a registered BindableProperty.
 */
using Xamarin.Forms;

namespace WelroBex.CustomControls
{
    public class HtmlLabel : Label
    {
    }
    public class TagContentView<T> : ContentView
    {
        private T _tag;
        
        /// <summary>
        /// The instance value lives in _tag, so setting it raises PropertyChanged for "Tag" without
        /// writing TagProperty, which GetTag and SetTag use.
        /// </summary>
        public T Tag
        {
            get { return _tag; }
            set
            {
                _tag = value;
                OnPropertyChanged("Tag");
            }
        }

        /// <summary>
        /// Registered with ContentView as the declaring type, a null default and one-way binding;
        /// the propertyChanging callback does nothing.
        /// </summary>
        public static readonly BindableProperty TagProperty = BindableProperty.Create(
            "Tag",
            typeof(T),
            typeof(ContentView),
            null,
            BindingMode.OneWay,
            propertyChanging: (bindable, oldValue, newValue) =>
            {
            }
        );

        public static T GetTag(BindableObject bindable)
        {
            return (T)bindable.GetValue(TagProperty);
        }

        public static void SetTag(BindableObject bindable, T value)
        {
            bindable.SetValue(TagProperty, value);
        }
    }

    /// <summary>
    /// T is used only as the declaring type passed to BindableProperty.Create; the tag itself is a
    /// string.
    /// </summary>
    public class TagView<T> : View
    {
        private string _tag;

        public string Tag
        {
            get { return _tag; }
            set
            {
                _tag = value;
                OnPropertyChanged("Tag");
            }
        }

        public static readonly BindableProperty TagProperty = BindableProperty.Create(
          "Tag",
          typeof(string),
          typeof(T),
          null,
          BindingMode.OneWay,
          propertyChanging: (bindable, oldValue, newValue) =>
          {
          }
        );

        public static string GetTag(BindableObject bindable)
        {
            return (string)bindable.GetValue(TagProperty);
        }

        public static void SetTag(BindableObject bindable, string value)
        {
            bindable.SetValue(TagProperty, value);
        }
    }
}
