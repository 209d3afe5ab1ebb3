// Stand-in for Syncfusion's SfDatePicker and SfTimePicker (Syncfusion.SfPicker.XForms): a core DatePicker or
// TimePicker; any change of the date or time raises DateSelected or TimeSelected with the new value.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Pickers
{
    public enum PickerMode
    {
        Dialog
    }

    public class DateChangedEventArgs : EventArgs
    {
        public object NewValue { get; internal set; }
    }

    public class TimeChangedEventArgs : EventArgs
    {
        public object NewValue { get; internal set; }
    }

    public class SfDatePicker : SfPickerBase
    {
        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(SfDatePicker),
            defaultValueCreator: b => DateTime.Today, propertyChanged: (b, o, n) => ((SfDatePicker)b).Selected());
        public static readonly BindableProperty MinimumDateProperty = BindableProperty.Create(nameof(MinimumDate), typeof(DateTime), typeof(SfDatePicker), new DateTime(1900, 1, 1),
            propertyChanged: (b, o, n) => ((SfDatePicker)b).picker.MinimumDate = (DateTime)n);
        public static readonly BindableProperty MaximumDateProperty = BindableProperty.Create(nameof(MaximumDate), typeof(DateTime), typeof(SfDatePicker), new DateTime(2100, 12, 31),
            propertyChanged: (b, o, n) => ((SfDatePicker)b).picker.MaximumDate = (DateTime)n);

        readonly DatePicker picker = new DatePicker();

        public SfDatePicker()
        {
            picker.Date = Date;
            picker.DateSelected += (s, e) => Date = e.NewDate;
            Init(picker);
        }

        public event EventHandler<DateChangedEventArgs> DateSelected;

        public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }
        public DateTime Value { get => Date; set => Date = value; }
        public DateTime MinimumDate { get => (DateTime)GetValue(MinimumDateProperty); set => SetValue(MinimumDateProperty, value); }
        public DateTime MaximumDate { get => (DateTime)GetValue(MaximumDateProperty); set => SetValue(MaximumDateProperty, value); }
        /// <summary>
        /// Stored but never read in this stub: the core DatePicker or TimePicker opens the
        /// platform's own chooser, unlike Syncfusion, whose Dialog mode shows the picker in a
        /// popup.
        /// </summary>
        public PickerMode PickerMode { get; set; }

        void Selected()
        {
            picker.Date = Date;
            DateSelected?.Invoke(this, new DateChangedEventArgs { NewValue = Date });
        }
    }

    public class SfTimePicker : SfPickerBase
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(DateTime), typeof(SfTimePicker),
            defaultValueCreator: b => DateTime.Now, propertyChanged: (b, o, n) => ((SfTimePicker)b).Selected((DateTime)o),
            coerceValue: (b, v) => ((DateTime)v).TimeOfDay < ((SfTimePicker)b).MinimumTime.TimeOfDay ? ((DateTime)v).Date + ((SfTimePicker)b).MinimumTime.TimeOfDay : v);

        readonly TimePicker picker = new TimePicker();

        public SfTimePicker()
        {
            picker.Time = Time;
            picker.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
                    Time = picker.Time;
            };
            Init(picker);
        }

        public event EventHandler<TimeChangedEventArgs> TimeSelected;

        public DateTime Value { get => (DateTime)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public TimeSpan Time { get => Value.TimeOfDay; set => Value = Value.Date + value; }
        // The earliest time of day that can be chosen.
        public DateTime MinimumTime { get; set; }
        public PickerMode PickerMode { get; set; }

        void Selected(DateTime old)
        {
            picker.Time = Time;
            if (old.TimeOfDay != Time)
                TimeSelected?.Invoke(this, new TimeChangedEventArgs { NewValue = Time });
        }
    }
}
