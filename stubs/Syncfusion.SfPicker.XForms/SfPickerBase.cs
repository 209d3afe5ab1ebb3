// Stand-in for the dialog part of Syncfusion's pickers (Syncfusion.SfPicker.XForms): while IsOpen the picker
// shows its HeaderText, a core picker to choose with, and the app's FooterView (or an OK that closes it).
using Xamarin.Forms;

namespace Syncfusion.XForms.Pickers
{
    public abstract class SfPickerBase : ContentView
    {
        public static readonly BindableProperty HeaderTextProperty = Create<string>(nameof(HeaderText), null);
        public static readonly BindableProperty IsOpenProperty = Create(nameof(IsOpen), false);
        public static readonly BindableProperty FooterViewProperty = Create<View>(nameof(FooterView), null);
        /// <summary>
        /// PickerWidth and ShowColumnHeader only rerun Show in this stub and change nothing on
        /// screen, unlike Syncfusion, which sizes the picker to PickerWidth and hides the column
        /// header when ShowColumnHeader is false.
        /// </summary>
        public static readonly BindableProperty PickerWidthProperty = Create(nameof(PickerWidth), -1d);
        public static readonly BindableProperty ShowColumnHeaderProperty = Create(nameof(ShowColumnHeader), true);

        static BindableProperty Create<T>(string name, T value) =>
            BindableProperty.Create(name, typeof(T), typeof(SfPickerBase), value, propertyChanged: (b, o, n) => ((SfPickerBase)b).Show());

        readonly Label header = new Label();
        readonly StackLayout dialog = new StackLayout();
        readonly View ok;

        protected SfPickerBase()
        {
            ok = new Label { Text = "OK", HorizontalOptions = LayoutOptions.End };
            ok.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsOpen = false) });
            Content = dialog;
        }

        public string HeaderText { get => (string)GetValue(HeaderTextProperty); set => SetValue(HeaderTextProperty, value); }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public View FooterView { get => (View)GetValue(FooterViewProperty); set => SetValue(FooterViewProperty, value); }
        public double PickerWidth { get => (double)GetValue(PickerWidthProperty); set => SetValue(PickerWidthProperty, value); }
        public bool ShowColumnHeader { get => (bool)GetValue(ShowColumnHeaderProperty); set => SetValue(ShowColumnHeaderProperty, value); }

        protected void Init(View editor)
        {
            dialog.Children.Add(header);
            dialog.Children.Add(editor);
            dialog.Children.Add(ok);
            Show();
        }

        void Show()
        {
            if (dialog.Children.Count < 3)
                return;
            header.Text = HeaderText;
            header.IsVisible = HeaderText != null;
            var footer = FooterView ?? ok;
            if (dialog.Children[2] != footer)
            {
                dialog.Children.RemoveAt(2);
                dialog.Children.Add(footer);
            }
            dialog.IsVisible = IsOpen;
        }
    }
}
