// Stand-in for the XamForms.Controls.Calendar library (not served here): a month calendar laid
// out as plain Xamarin.Forms Buttons and Labels, with the members that the app sets and reads.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace XamForms.Controls
{
    public enum TextAlign
    {
        Center
    }

    /// <summary>
    /// These arguments carry nothing in this stub, unlike the library's, which hold the date as a
    /// DateTime.
    /// </summary>
    public class DateTimeEventArgs : EventArgs
    {
    }

    public class Pattern
    {
        public float WidthPercent { get; set; }
        public float HightPercent { get; set; }
        public Color Color { get; set; }
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public int TextSize { get; set; }
        public TextAlign TextAlign { get; set; }
    }

    public class BackgroundPattern
    {
        public BackgroundPattern(int columns)
        {
            Columns = columns;
        }

        public int Columns { get; }
        public List<Pattern> Pattern { get; set; }
    }

    public class SpecialDate
    {
        public SpecialDate(DateTime date)
        {
            Date = date;
        }

        public DateTime Date { get; }
        public bool Selectable { get; set; }
        public Color BackgroundColor { get; set; }
        public Color TextColor { get; set; }
        public string SpecialText { get; set; }
        public BackgroundPattern BackgroundPattern { get; set; }
    }

    public class Calendar : ContentView
    {
        DateTime startDate = DateTime.Today;
        DateTime? minDate, maxDate;
        List<SpecialDate> specialDates = new List<SpecialDate>();

        public event EventHandler<DateTimeEventArgs> DateClicked;
        public event EventHandler<DateTimeEventArgs> LeftArrowClicked;
        public event EventHandler<DateTimeEventArgs> RightArrowClicked;
        public event EventHandler OnStartRenderCalendar;
        public event EventHandler OnEndRenderCalendar;

        public Calendar()
        {
            Render();
        }

        public DateTime StartDate
        {
            get { return startDate; }
            set { startDate = value; Render(); }
        }

        public DateTime? MinDate
        {
            get { return minDate; }
            set { minDate = value; Render(); }
        }

        public DateTime? MaxDate
        {
            get { return maxDate; }
            set { maxDate = value; Render(); }
        }

        public List<SpecialDate> SpecialDates
        {
            get { return specialDates; }
            set { specialDates = value ?? new List<SpecialDate>(); Render(); }
        }

        public DateTime? SelectedDate { get; set; }
        public string SelectedEntery { get; set; }
        public DayOfWeek StartDay { get; set; } = DayOfWeek.Sunday;
        public bool WeekdaysShow { get; set; } = true;
        public Color WeekdaysTextColor { get; set; } = Color.Default;
        public int BorderWidth { get; set; }
        public Color BorderColor { get; set; } = Color.Default;
        public Color SelectedTextColor { get; set; } = Color.Default;
        public int SelectedBorderWidth { get; set; }
        public Color DisabledTextColor { get; set; } = Color.Default;
        public Color DisabledBackgroundColor { get; set; } = Color.Default;
        public Color DisabledBorderColor { get; set; } = Color.Default;
        public int DisabledBorderWidth { get; set; }
        public bool DisableAllDates { get; set; }
        /// <summary>
        /// MultiSelectDates, ShowNumberOfWeek, OuterBorderWidth and EnableTitleMonthYearView are
        /// only stored here and Render never reads them, unlike the library, which uses them for
        /// multi-selection, week numbers, the outer border and the month-year title view.
        /// </summary>
        public bool MultiSelectDates { get; set; }
        public bool ShowNumberOfWeek { get; set; }
        public int OuterBorderWidth { get; set; }
        public bool EnableTitleMonthYearView { get; set; }

        public void RaiseSpecialDatesChanged()
        {
            Render();
        }

        void Render()
        {
            OnStartRenderCalendar?.Invoke(this, EventArgs.Empty);
            var grid = new Grid();
            var left = new Button { Text = "<" };
            var right = new Button { Text = ">" };
            left.Clicked += (s, e) => { StartDate = StartDate.AddMonths(-1); LeftArrowClicked?.Invoke(this, new DateTimeEventArgs()); };
            right.Clicked += (s, e) => { StartDate = StartDate.AddMonths(1); RightArrowClicked?.Invoke(this, new DateTimeEventArgs()); };
            grid.Children.Add(left, 0, 0);
            grid.Children.Add(new Label { Text = StartDate.ToString("MMMM yyyy"), HorizontalTextAlignment = TextAlignment.Center }, 1, 6, 0, 1);
            grid.Children.Add(right, 6, 0);

            int row = 1;
            if (WeekdaysShow)
            {
                for (int i = 0; i < 7; i++)
                {
                    var day = (DayOfWeek)(((int)StartDay + i) % 7);
                    grid.Children.Add(new Label { Text = day.ToString().Substring(0, 3), TextColor = WeekdaysTextColor }, i, row);
                }
                row++;
            }

            var first = new DateTime(StartDate.Year, StartDate.Month, 1);
            int column = ((int)first.DayOfWeek - (int)StartDay + 7) % 7;
            for (var date = first; date.Month == first.Month; date = date.AddDays(1))
            {
                var day = date;
                var special = specialDates.FirstOrDefault(d => d.Date.Date == day);
                var button = new Button { Text = day.Day.ToString(), BorderWidth = BorderWidth, BorderColor = BorderColor };
                button.IsEnabled = !DisableAllDates && (MinDate == null || day >= MinDate.Value.Date) && (MaxDate == null || day <= MaxDate.Value.Date);
                if (!button.IsEnabled)
                {
                    button.TextColor = DisabledTextColor;
                    button.BackgroundColor = DisabledBackgroundColor;
                    button.BorderColor = DisabledBorderColor;
                    button.BorderWidth = DisabledBorderWidth;
                }
                else if (special != null)
                {
                    // A background pattern is painted over the background colour, so its first colour shows.
                    button.BackgroundColor = special.BackgroundPattern?.Pattern?.FirstOrDefault()?.Color ?? special.BackgroundColor;
                    button.TextColor = special.TextColor;
                }
                if (SelectedDate == day)
                {
                    button.TextColor = SelectedTextColor;
                    button.BorderWidth = SelectedBorderWidth;
                }
                button.Clicked += (s, e) =>
                {
                    SelectedDate = day;
                    SelectedEntery = special?.SpecialText ?? "";
                    DateClicked?.Invoke(this, new DateTimeEventArgs());
                };
                grid.Children.Add(button, column, row);
                if (++column == 7)
                {
                    column = 0;
                    row++;
                }
            }
            Content = grid;
            OnEndRenderCalendar?.Invoke(this, EventArgs.Empty);
        }
    }
}
