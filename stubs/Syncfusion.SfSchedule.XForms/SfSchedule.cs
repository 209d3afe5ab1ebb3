// Stand-in for Syncfusion.SfSchedule.XForms: SfSchedule shows the visible day, week or month as core
// Xamarin.Forms labels: "<" and ">" to move the range, then each day of the range (days with
// appointments in month view) with the appointments of DataSource that overlap it, each appointment
// once. Tapping a day raises CellTapped with its date; tapping an appointment raises CellTapped (day
// and week views) or MonthInlineAppointmentTapped (month view) with it. CellTappedCommand runs after
// CellTapped with the same arguments.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.SfSchedule.XForms
{
    public enum ScheduleView { DayView, WeekView, WorkWeekView, MonthView }
    public enum AppointmentDisplayMode { None, Appointment, Indicator }

    public class ScheduleAppointment
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Subject { get; set; }
        public string Notes { get; set; }
        public string Location { get; set; }
        public Color Color { get; set; }
        public double MinHeight { get; set; }
    }

    public class ScheduleAppointmentCollection : ObservableCollection<ScheduleAppointment>
    {
    }

    public class MonthViewSettings
    {
        public AppointmentDisplayMode AppointmentDisplayMode { get; set; }
        public bool ShowAgendaView { get; set; }
    }

    public class CellTappedEventArgs : EventArgs
    {
        public object Appointment { get; internal set; }
        public DateTime Datetime { get; internal set; }
    }

    public class MonthInlineAppointmentTappedEventArgs : EventArgs
    {
        public object Appointment { get; internal set; }
    }

    public class SfSchedule : ContentView
    {
        public static readonly BindableProperty ScheduleViewProperty = Create(nameof(ScheduleView), ScheduleView.WeekView);
        public static readonly BindableProperty FirstDayOfWeekProperty = Create(nameof(FirstDayOfWeek), 1);
        public static readonly BindableProperty LocaleProperty = Create<string>(nameof(Locale), null);
        public static readonly BindableProperty CellTappedCommandProperty = Create<ICommand>(nameof(CellTappedCommand), null);
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfSchedule), null,
            propertyChanged: (b, o, n) =>
            {
                var schedule = (SfSchedule)b;
                if (o is INotifyCollectionChanged old)
                    old.CollectionChanged -= schedule.OnAppointmentsChanged;
                if (n is INotifyCollectionChanged items)
                    items.CollectionChanged += schedule.OnAppointmentsChanged;
                schedule.Build();
            });

        readonly StackLayout lines = new StackLayout { Spacing = 2 };
        DateTime date = DateTime.Today;

        public SfSchedule()
        {
            Content = lines;
            Build();
        }

        public event EventHandler<CellTappedEventArgs> CellTapped;
        public event EventHandler<MonthInlineAppointmentTappedEventArgs> MonthInlineAppointmentTapped;

        public ScheduleView ScheduleView { get => (ScheduleView)GetValue(ScheduleViewProperty); set => SetValue(ScheduleViewProperty, value); }
        public int FirstDayOfWeek { get => (int)GetValue(FirstDayOfWeekProperty); set => SetValue(FirstDayOfWeekProperty, value); }
        public string Locale { get => (string)GetValue(LocaleProperty); set => SetValue(LocaleProperty, value); }
        public ICommand CellTappedCommand { get => (ICommand)GetValue(CellTappedCommandProperty); set => SetValue(CellTappedCommandProperty, value); }
        public IEnumerable DataSource { get => (IEnumerable)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        /// <summary>
        /// Never read in this stub, unlike Syncfusion, which draws a line at the current time in
        /// day and week views when this is true.
        /// </summary>
        public bool ShowCurrentTimeIndicator { get; set; }
        /// <summary>
        /// Neither setting is read in this stub: month view always lists each day's appointments as
        /// labels, unlike Syncfusion, which shows appointments, indicators or an agenda as these
        /// settings say.
        /// </summary>
        public MonthViewSettings MonthViewSettings { get; set; } = new MonthViewSettings();

        static BindableProperty Create<T>(string name, T defaultValue) =>
            BindableProperty.Create(name, typeof(T), typeof(SfSchedule), defaultValue, propertyChanged: (b, o, n) => ((SfSchedule)b).Build());

        void OnAppointmentsChanged(object sender, NotifyCollectionChangedEventArgs e) => Build();

        // FirstDayOfWeek counts from 1 = Sunday, as DayOfWeek + 1.
        (DateTime first, int days) Range()
        {
            switch (ScheduleView)
            {
                case ScheduleView.DayView:
                    return (date, 1);
                case ScheduleView.MonthView:
                    var month = new DateTime(date.Year, date.Month, 1);
                    return (month, DateTime.DaysInMonth(date.Year, date.Month));
                default:
                    var first = date.AddDays(-(((int)date.DayOfWeek - (FirstDayOfWeek - 1)) % 7 + 7) % 7);
                    return ScheduleView == ScheduleView.WorkWeekView ? (first, 5) : (first, 7);
            }
        }

        void Move(int direction)
        {
            date = ScheduleView == ScheduleView.MonthView ? date.AddMonths(direction) : date.AddDays(direction * Range().days);
            Build();
        }

        void Build()
        {
            var culture = Locale == null ? CultureInfo.CurrentCulture : new CultureInfo(Locale);
            var (first, days) = Range();
            bool month = ScheduleView == ScheduleView.MonthView;
            var shown = new System.Collections.Generic.HashSet<ScheduleAppointment>();
            var appointments = DataSource?.OfType<ScheduleAppointment>().OrderBy(a => a.StartTime).ToList();
            lines.Children.Clear();
            var header = new StackLayout { Orientation = StackOrientation.Horizontal };
            header.Children.Add(Tappable(new Label { Text = "<" }, () => Move(-1)));
            header.Children.Add(new Label { Text = month ? first.ToString("MMMM yyyy", culture) : days == 1 ? first.ToString("D", culture)
                : first.ToString("d", culture) + " - " + first.AddDays(days - 1).ToString("d", culture) });
            header.Children.Add(Tappable(new Label { Text = ">" }, () => Move(1)));
            lines.Children.Add(header);
            for (int d = 0; d < days; d++)
            {
                var day = first.AddDays(d);
                var items = appointments?.Where(a => !shown.Contains(a) && a.StartTime < day.AddDays(1) && a.EndTime >= day).ToList();
                if (month && (items == null || items.Count == 0))
                    continue;
                lines.Children.Add(Tappable(new Label { Text = day.ToString("dddd d", culture), FontAttributes = FontAttributes.Bold },
                    () => OnCellTapped(new CellTappedEventArgs { Datetime = day })));
                foreach (var a in items ?? Enumerable.Empty<ScheduleAppointment>())
                {
                    shown.Add(a);
                    var text = $"{a.StartTime.ToString("g", culture)} - {a.EndTime.ToString("g", culture)} {a.Subject}";
                    lines.Children.Add(Tappable(new Label { Text = text, TextColor = a.Color }, () =>
                    {
                        if (month)
                            MonthInlineAppointmentTapped?.Invoke(this, new MonthInlineAppointmentTappedEventArgs { Appointment = a });
                        else
                            OnCellTapped(new CellTappedEventArgs { Appointment = a, Datetime = a.StartTime });
                    }));
                }
            }
        }

        void OnCellTapped(CellTappedEventArgs args)
        {
            CellTapped?.Invoke(this, args);
            if (CellTappedCommand?.CanExecute(args) == true)
                CellTappedCommand.Execute(args);
        }

        static View Tappable(Label label, Action action)
        {
            label.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(action) });
            return label;
        }
    }
}
