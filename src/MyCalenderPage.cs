/*
 * Shows one month of attendance in a calendar, loads that month's day entries from a web service,
 * and draws each day as stacked colour stripes with one stripe per status. It also shows a
 * tappable legend for the statuses. The constructor builds the calendar, the legend grid, the
 * details label and a loading overlay, then starts the first load. The arrow handlers move the
 * allowed date window to the month in calendar.StartDate, reload, and clear the legend's tags.
 * CallCalendarApi posts the request and passes a successful response to UpdateCalendar.
 * UpdateCalendar rebuilds SpecialDates and attaches Legend records to the legend views, and later
 * taps read those records back into the label.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using XamForms.Controls;
using System.Diagnostics;
using System.Net.Http;
using WelroBex.Models;
using WelroBex.Commons;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System.Linq;
using WelroBex.CustomControls;

namespace WelroBex
{
    /// <summary>
    /// calendar.StartDate is the one piece of state the methods share: it picks the month for every
    /// request, it bounds MinDate and MaxDate, and it is read again when a response arrives to
    /// decide whether that response still applies.
    /// </summary>
    public class MyCalenderPage : ContentPage
    {
        /// <summary>
        /// Its MinDate and MaxDate always cover exactly one month: the current month at first, then
        /// whatever month StartDate points at after an arrow click.
        /// </summary>
        private Calendar calendar;
        private CalendarVM _vm;
        /// <summary>
        /// Legend grid holding a colour swatch and a caption for each status, with three pairs per
        /// row.
        /// </summary>
        Grid grid_cal;
        /// <summary>
        /// Receives either the clicked date's entry or a tapped legend's details; it is an
        /// HtmlLabel, so the "&lt;br /&gt;" markers built in this class break lines.
        /// </summary>
        HtmlLabel lblSelected;
        /// <summary>
        /// Covers the page with a spinner while a request is running; it is shown at the start of
        /// CallCalendarApi and hidden again in its finally block.
        /// </summary>
        ContentView overlay;
        /// <summary>
        /// One marker object per status, each owning a colour and the swatch and caption views
        /// whose Tag carries that status's Legend record.
        /// </summary>
        Present present;
        Absent absent;
        LWP lwp;
        Leave leave;
        PHY phy;
        WEO weo;
        Reminders reminders;
        HalfDay halfDay;
        Blocked blocked;
        LeaveSubmit leaveSubmit;
        AttendanceSubmit attendanceSubmit;

        /// <summary>
        /// The order of steps matters: the markers must exist before their swatches read .color,
        /// swatch and caption must be linked before any SetTag call, and the load starts last
        /// because it reads calendar.StartDate and touches the overlay.
        /// </summary>
        public MyCalenderPage()
        {
            Title = "My Calendar";

            // Limits selection to the current month; for example, any day in February 2024 gives
            // MinDate 2024-02-01 and MaxDate 2024-02-29, since DaysInMonth returns 29 for that
            // leap year.
            this.calendar = new Calendar
            {
                MinDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1),
                MaxDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month)),
                MultiSelectDates = false,
                DisableAllDates = false,
                WeekdaysShow = true,
                ShowNumberOfWeek = false,
                BorderWidth = 1,
                BorderColor = Color.LightSkyBlue,
                OuterBorderWidth = 1,
                SelectedBorderWidth = 1,
                EnableTitleMonthYearView = true,

                Padding = new Thickness(30, 10, 30, 0),
                WeekdaysTextColor = Color.SlateBlue,
                StartDay = DayOfWeek.Monday,
                SelectedTextColor = Color.Black,
                DisabledTextColor = Color.Transparent,
                DisabledBackgroundColor = Color.WhiteSmoke,
                DisabledBorderColor = Color.LightSkyBlue,
                DisabledBorderWidth = 1,
            };
            // Of these subscriptions, only DateClicked, the two arrow events and Unfocused lead to
            // handlers with a body; the others point at empty methods.
            calendar.DateClicked += Calendar_DateClicked;
            calendar.LeftArrowClicked += Calendar_LeftArrowClicked;
            calendar.RightArrowClicked += Calendar_RightArrowClicked;
            calendar.BindingContextChanged += Calendar_BindingContextChanged;
            calendar.ChildAdded += Calendar_ChildAdded;
            calendar.Focused += Calendar_Focused;
            calendar.Unfocused += Calendar_Unfocused;
            calendar.LayoutChanged += Calendar_LayoutChanged;
            calendar.OnStartRenderCalendar += Calendar_OnStartRenderCalendar;
            calendar.OnEndRenderCalendar += Calendar_OnEndRenderCalendar;
            calendar.PropertyChanged += Calendar_PropertyChanged;
            calendar.PropertyChanging += Calendar_PropertyChanging;

            // Three fixed dates, 5, 6 and 9 days from now, each get four full-width stripes of
            // 0.25 height that together fill the cell; UpdateCalendar replaces this whole list
            // once a successful response arrives.
            calendar.SpecialDates = new List<SpecialDate>
            {
                new SpecialDate(DateTime.Now.AddDays(5))
                {
                    Selectable = true,
                    BackgroundColor=Color.FromHex("8BC34A"),
                    TextColor = Color.White,
                    SpecialText = "<h1><span color='red'>Sample<br />Person</span></h1>",
                    BackgroundPattern = new BackgroundPattern(1)
                    {
                        Pattern = new List<Pattern>
                        {
                            new Pattern
                            {
                                WidthPercent = 1,
                                HightPercent = 0.25f,
                                Color = Color.FromHex("8BC34A")
                            },
                            new Pattern
                            {
                                WidthPercent = 1,
                                HightPercent = 0.25f,
                                Color = Color.FromHex("8BC34A")
                            },
                            new Pattern
                            {
                                WidthPercent = 1,
                                HightPercent = 0.25f,
                                Color = Color.FromHex("8BC34A")
                            },
                            new Pattern
                            {
                                WidthPercent = 1,
                                HightPercent = 0.25f,
                                Text ="",
                                Color = Color.FromHex("8BC34A"),
                                TextColor = Color.Yellow,
                                TextSize = 11,
                                TextAlign =  TextAlign.Center

                            },
                        }
                    }
                },
                 new SpecialDate(DateTime.Now.AddDays(6))
                {
                    Selectable = true,
                    BackgroundColor=Color.FromHex("#F44336"),
                    TextColor = Color.White,
                    BackgroundPattern = new BackgroundPattern(1)
                    {
                        Pattern = new List<Pattern>
                        {
                            new Pattern
                            {
                                WidthPercent = 1,
                                HightPercent = 0.25f,
                                Color = Color.FromHex("#F44336")
                            },
                            new Pattern
                            {
                                WidthPercent = 1,
                                HightPercent = 0.25f,
                                Color = Color.FromHex("#F44336")
                            },
                            new Pattern
                            {
                                WidthPercent = 1,
                                HightPercent = 0.25f,
                                Color = Color.FromHex("#F44336")
                            },
                            new Pattern
                            {
                                WidthPercent = 1,
                                HightPercent = 0.25f,
                                Text ="",
                                Color = Color.FromHex("#F44336"),
                                TextColor = Color.Yellow,
                                TextSize = 11,
                                TextAlign =  TextAlign.Center
                            },
                        }
                    }
                },
                new SpecialDate(DateTime.Now.AddDays(9))
                {
                    Selectable = true,
                    BackgroundColor=Color.Orange,
                    TextColor = Color.White,
                    BackgroundPattern = new BackgroundPattern(1)
                    {
                        Pattern = new List<Pattern>
                        {
                            new Pattern
                            {
                                WidthPercent = 1,
                                HightPercent = 0.25f,
                                Color = Color.Orange
                            },
                            new Pattern
                            {
                                WidthPercent = 1,
                                HightPercent = 0.25f,
                                Color = Color.Orange
                            },
                            new Pattern
                            {
                                WidthPercent = 1,
                                HightPercent = 0.25f,
                                Color = Color.Orange
                            },
                            new Pattern
                            {
                                WidthPercent = 1,
                                HightPercent = 0.25f,
                                Text = "",
                                Color = Color.Orange,
                                TextColor = Color.Yellow,
                                TextSize = 11,
                                TextAlign =  TextAlign.Center
                            },
                        }
                    }
                }
            };

            // The list is assigned first and then announced through RaiseSpecialDatesChanged, so
            // the calendar redraws with the new dates.
            this.calendar.RaiseSpecialDatesChanged();
            this.calendar.RaiseSpecialDatesChanged();

            _vm = new CalendarVM();
            var c = new CalendarXamlView
            {
                BindingContext = _vm,
            };

            // A single recognizer is shared by every legend view; the handler uses the sender,
            // meaning whichever view was tapped, so one instance is enough for all of them.
            var gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.Tapped += (s, e) =>
            {
                // The cast holds because this recognizer is only attached to
                // TagContentView<Legend> views. Tag stays null until UpdateCalendar calls SetTag,
                // and OnIndicatorClick does nothing with null.
                OnIndicatorClick(((TagContentView<Legend>)s).Tag);

            };

            // Each marker is created before its swatch, because the swatch's BackgroundColor is
            // read from the marker's color field at construction.
            present = new Present();
            absent = new Absent();
            lwp = new LWP();
            leave = new Leave();
            phy = new PHY();
            weo = new WEO();
            reminders = new Reminders();
            halfDay = new HalfDay();
            blocked = new Blocked();
            leaveSubmit = new LeaveSubmit();
            attendanceSubmit = new AttendanceSubmit();

            // Swatch and caption for Present; SetTag writes the same Legend into both, so tapping
            // either one shows the same details.
            TagContentView<Legend> presentSwatch = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Label { HeightRequest = 15, BackgroundColor = present.color }
            };
            TagContentView<Legend> presentCaption = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Label { HeightRequest = 15, Text = "Present", TextColor = Color.Black }
            };
            // SetTag writes through these two references, so they must be assigned before
            // ResetIndicators or UpdateCalendar runs, or the Tag assignment fails on a null view.
            present.swatch = presentSwatch;
            present.caption = presentCaption;

            TagContentView<Legend> absentSwatch = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Label { HeightRequest = 15, BackgroundColor = absent.color }
            };
            TagContentView<Legend> absentCaption = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Label { HeightRequest = 15, Text = "Absent", TextColor = Color.Black }
            };
            absent.swatch = absentSwatch;
            absent.caption = absentCaption;

            TagContentView<Legend> birthdayIcon = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Image { HeightRequest = 15, Source = "birthday_48.png" }
            };
            TagContentView<Legend> birthdayCaption = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Label { HeightRequest = 15, Text = "Birthday", TextColor = Color.Black }
            };

            TagContentView<Legend> remindersSwatch = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Label { HeightRequest = 15, BackgroundColor = reminders.color }
            };
            TagContentView<Legend> remindersCaption = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Label { HeightRequest = 15, Text = "Reminders", TextColor = Color.Black }
            };
            reminders.swatch = remindersSwatch;
            reminders.caption = remindersCaption;

            TagContentView<Legend> lwpSwatch = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Label { HeightRequest = 15, BackgroundColor = lwp.color }
            };
            TagContentView<Legend> lwpCaption = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Label { HeightRequest = 15, Text = "LWP", TextColor = Color.Black }
            };
            lwp.swatch = lwpSwatch;
            lwp.caption = lwpCaption;

            TagContentView<Legend> leaveSwatch = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Label { HeightRequest = 15, BackgroundColor = leave.color }
            };
            TagContentView<Legend> leaveCaption = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Label { HeightRequest = 15, Text = "Leave", TextColor = Color.Black }
            };
            leave.swatch = leaveSwatch;
            leave.caption = leaveCaption;

            TagContentView<Legend> leaveSubmitSwatch = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Label { HeightRequest = 15, BackgroundColor = leaveSubmit.color }
            };
            TagContentView<Legend> leaveSubmitCaption = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Label { HeightRequest = 15, Text = "Leave(submit)", TextColor = Color.Black }
            };
            leaveSubmit.swatch = leaveSubmitSwatch;
            leaveSubmit.caption = leaveSubmitCaption;

            TagContentView<Legend> attendanceSubmitSwatch = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Label { HeightRequest = 15, BackgroundColor = attendanceSubmit.color }
            };
            TagContentView<Legend> attendanceSubmitCaption = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Label { HeightRequest = 15, Text = "Attendance(submit)", TextColor = Color.Black }
            };
            attendanceSubmit.swatch = attendanceSubmitSwatch;
            attendanceSubmit.caption = attendanceSubmitCaption;

            TagContentView<Legend> phySwatch = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Label { HeightRequest = 15, BackgroundColor = phy.color }
            };
            TagContentView<Legend> phyCaption = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Label { HeightRequest = 15, Text = "PHY", TextColor = Color.Black }
            };
            phy.swatch = phySwatch;
            phy.caption = phyCaption;

            TagContentView<Legend> weoSwatch = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Label { HeightRequest = 15, BackgroundColor = weo.color }
            };
            TagContentView<Legend> weoCaption = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Label { HeightRequest = 15, Text = "WEO", TextColor = Color.Black }
            };
            weo.swatch = weoSwatch;
            weo.caption = weoCaption;

            TagContentView<Legend> halfDaySwatch = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Label { HeightRequest = 15, BackgroundColor = halfDay.color }
            };
            TagContentView<Legend> halfDayCaption = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Label { HeightRequest = 15, Text = "Half Day", TextColor = Color.Black }
            };
            halfDay.swatch = halfDaySwatch;
            halfDay.caption = halfDayCaption;

            TagContentView<Legend> blockedSwatch = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Label { HeightRequest = 15, BackgroundColor = blocked.color }
            };
            TagContentView<Legend> blockedCaption = new TagContentView<Legend>
            {
                Padding = new Thickness(5, 0, 0, 0),
                Content = new Label { HeightRequest = 15, Text = "Blocked", TextColor = Color.Black }
            };
            blocked.swatch = blockedSwatch;
            blocked.caption = blockedCaption;

            // Every swatch and caption placed in the legend grid gets the shared recognizer, so
            // taps on either column reach OnIndicatorClick.
            birthdayIcon.GestureRecognizers.Add(gestureRecognizer);
            leaveSwatch.GestureRecognizers.Add(gestureRecognizer);
            presentSwatch.GestureRecognizers.Add(gestureRecognizer);
            blockedSwatch.GestureRecognizers.Add(gestureRecognizer);
            leaveSubmitSwatch.GestureRecognizers.Add(gestureRecognizer);
            attendanceSubmitSwatch.GestureRecognizers.Add(gestureRecognizer);
            remindersSwatch.GestureRecognizers.Add(gestureRecognizer);
            phySwatch.GestureRecognizers.Add(gestureRecognizer);
            absentSwatch.GestureRecognizers.Add(gestureRecognizer);
            blockedSwatch.GestureRecognizers.Add(gestureRecognizer);
            absentSwatch.GestureRecognizers.Add(gestureRecognizer);
            presentCaption.GestureRecognizers.Add(gestureRecognizer);
            weoSwatch.GestureRecognizers.Add(gestureRecognizer);
            halfDaySwatch.GestureRecognizers.Add(gestureRecognizer);
            lwpSwatch.GestureRecognizers.Add(gestureRecognizer);
            absentCaption.GestureRecognizers.Add(gestureRecognizer);
            birthdayCaption.GestureRecognizers.Add(gestureRecognizer);
            attendanceSubmitCaption.GestureRecognizers.Add(gestureRecognizer);
            blockedCaption.GestureRecognizers.Add(gestureRecognizer);
            remindersCaption.GestureRecognizers.Add(gestureRecognizer);
            halfDayCaption.GestureRecognizers.Add(gestureRecognizer);
            leaveCaption.GestureRecognizers.Add(gestureRecognizer);
            leaveSubmitCaption.GestureRecognizers.Add(gestureRecognizer);
            lwpCaption.GestureRecognizers.Add(gestureRecognizer);
            phyCaption.GestureRecognizers.Add(gestureRecognizer);
            weoCaption.GestureRecognizers.Add(gestureRecognizer);
            blockedCaption.GestureRecognizers.Add(gestureRecognizer);

            // The columns alternate a 20-unit swatch and an 80-unit caption, three statuses per
            // row. Auto-sized rows ignore the 0.5 value, and row 3, used below without a
            // definition, is added by the Grid itself.
            grid_cal = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                RowDefinitions =
                 {
                     new RowDefinition { Height = new GridLength(0.5, GridUnitType.Auto)},
                     new RowDefinition { Height = new GridLength(0.5, GridUnitType.Auto)},
                     new RowDefinition { Height = new GridLength(0.5, GridUnitType.Auto)},
                 },
                ColumnDefinitions =
                 {
                     new ColumnDefinition {Width = new GridLength(20, GridUnitType.Absolute)},
                     new ColumnDefinition {Width = new GridLength(80, GridUnitType.Absolute)},
                     new ColumnDefinition {Width = new GridLength(20, GridUnitType.Absolute)},
                     new ColumnDefinition {Width = new GridLength(80, GridUnitType.Absolute)},
                     new ColumnDefinition {Width = new GridLength(20, GridUnitType.Absolute)},
                     new ColumnDefinition {Width = new GridLength(80, GridUnitType.Absolute)},
                 }
            };
            grid_cal.Padding = new Thickness(0, 0, 0, 0);
            // Row 0 holds Present, Absent and LWP; the next rows hold Leave, PHY, WEO, then
            // Reminders, HalfDay, Blocked, then the two submit statuses.
            grid_cal.Children.Add(presentSwatch, 0, 0);
            grid_cal.Children.Add(presentCaption, 1, 0);
            grid_cal.Children.Add(absentSwatch, 2, 0);
            grid_cal.Children.Add(absentCaption, 3, 0);
            grid_cal.Children.Add(lwpSwatch, 4, 0);
            grid_cal.Children.Add(lwpCaption, 5, 0);

            grid_cal.Children.Add(leaveSwatch, 0, 1);
            grid_cal.Children.Add(leaveCaption, 1, 1);
            grid_cal.Children.Add(phySwatch, 2, 1);
            grid_cal.Children.Add(phyCaption, 3, 1);
            grid_cal.Children.Add(weoSwatch, 4, 1);
            grid_cal.Children.Add(weoCaption, 5, 1);

            grid_cal.Children.Add(remindersSwatch, 0, 2);
            grid_cal.Children.Add(remindersCaption, 1, 2);
            grid_cal.Children.Add(halfDaySwatch, 2, 2);
            grid_cal.Children.Add(halfDayCaption, 3, 2);
            grid_cal.Children.Add(blockedSwatch, 4, 2);
            grid_cal.Children.Add(blockedCaption, 5, 2);

            grid_cal.Children.Add(leaveSubmitSwatch, 0, 3);
            grid_cal.Children.Add(leaveSubmitCaption, 1, 3);
            grid_cal.Children.Add(attendanceSubmitSwatch, 2, 3);
            // This overload takes left, right, top and bottom with right and bottom exclusive, so
            // the caption spans columns 3 to 5 of row 3 and gets 80 + 20 + 80 = 180 units for its
            // longer text.
            grid_cal.Children.Add(attendanceSubmitCaption, 3, 6, 3, 4);

            lblSelected = new HtmlLabel
            {
                FontSize = 18,
                TextColor = Color.Black,
                Margin = 12,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            // IsVisible is true by default on a ContentView, so the page starts covered by the
            // spinner until the first CallCalendarApi reaches its finally block.
            overlay = new ContentView
            {
                VerticalOptions =
                    LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#C0808080"),
                Content = new ActivityIndicator
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 70,
                    WidthRequest = 110,
                    Color = Color.Black,
                    IsRunning = true
                }
            };

            // The AbsoluteLayout stacks two children: the content grid at its natural size at the
            // origin, and the overlay added after it so that it draws on top. Rectangle(0, 0, 1,
            // 1) with AbsoluteLayoutFlags.All makes the overlay span the full width and height
            // proportionally.
            var scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = new AbsoluteLayout
                {
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,

                    Children =
                    {
                        {
                            new Grid {
                                    BackgroundColor= Color.White,
                                    HorizontalOptions = LayoutOptions.Center,
                                    ColumnDefinitions =
                                    {
                                        new  ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                                    },
                                    RowDefinitions =
                                    {
                                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                                    },
                                    Children =
                                    {
                                        new StackLayout
                                        {
                                            // The vertical order is calendar, thin divider, legend
                                            // grid, divider, then the details label.
                                            Children =
                                            {
                                                calendar,
                                                new BoxView { Color = Color.Silver, HeightRequest = 0.5, Margin = 1},
                                                grid_cal,
                                                new BoxView { Color = Color.Silver, HeightRequest = 1, Margin = 1},
                                                lblSelected
                                            }
                                        }
                            }
                            },
                            new Point(0, 0)
                        },

                        { overlay, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All }
                    }
                }
            };

            Content = scrollView;

            // The returned Task is not awaited, so construction finishes and the page appears
            // while the request runs; all errors are handled inside CallCalendarApi.
            CallCalendarApi();
        }
        /// <summary>
        /// Keeps only year and month, so the time of day is dropped; for example, 2024-03-17 14:05
        /// becomes 2024-03-01 00:00.
        /// </summary>
        public DateTime FirstDayOfMonth(DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, 1);
        }

        /// <summary>
        /// Adds one month to the first day and steps back one day; for example, 2024-02-10 goes to
        /// 2024-02-01, then 2024-03-01, then 2024-02-29, always at midnight.
        /// </summary>
        public DateTime LastDayOfMonth(DateTime dateTime)
        {
            DateTime firstDayOfTheMonth = new DateTime(dateTime.Year, dateTime.Month, 1);
            return firstDayOfTheMonth.AddMonths(1).AddDays(-1);
        }

        /// <summary>
        /// Builds a message from StartDate in yyyy-MM-dd form and passes it to calealert; the
        /// created object is not kept.
        /// </summary>
        private void Calendar_Unfocused(object sender, FocusEventArgs e)
        {
            new calealert("unfocused event : " + calendar.StartDate.ToString("yyyy-MM-dd"));
        }

        private void Calendar_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
        }

        private void Calendar_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        private void Calendar_OnStartRenderCalendar(object sender, EventArgs e)
        {
        }

        private void Calendar_OnEndRenderCalendar(object sender, EventArgs e)
        {
        }

        private void Calendar_LayoutChanged(object sender, EventArgs e)
        {

        }

        private void Calendar_Focused(object sender, FocusEventArgs e)
        {
        }

        private void Calendar_BindingContextChanged(object sender, EventArgs e)
        {
        }

        private void Calendar_ChildAdded(object sender, ElementEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the date window from calendar.StartDate so that it follows the month StartDate
        /// now points at. Since CallCalendarApi is not awaited, ResetIndicators runs as soon as the
        /// request yields at its HTTP call. UpdateCalendar runs later on the response, so the tags
        /// it sets are not cleared by this reset.
        /// </summary>
        private void Calendar_RightArrowClicked(object sender, DateTimeEventArgs e)
        {
            calendar.MinDate = new DateTime(calendar.StartDate.Year, calendar.StartDate.Month, 1);
            calendar.MaxDate = new DateTime(calendar.StartDate.Year, calendar.StartDate.Month, DateTime.DaysInMonth(calendar.StartDate.Year, calendar.StartDate.Month));

            CallCalendarApi();

            ResetIndicators();
        }

        private void Calendar_LeftArrowClicked(object sender, DateTimeEventArgs e)
        {
            // The day count comes from StartDate's own month, the same value the right arrow uses;
            // for example, a StartDate in February 2023 gives 28 and a MaxDate of 2023-02-28.
            var daysInPrevMonth = DateTime.DaysInMonth(calendar.StartDate.Year, calendar.StartDate.Month);

            calendar.MinDate = new DateTime(calendar.StartDate.Year, calendar.StartDate.Month, 1);
            calendar.MaxDate = new DateTime(calendar.StartDate.Year, calendar.StartDate.Month, daysInPrevMonth);

            CallCalendarApi();


            ResetIndicators();
        }

        /// <summary>
        /// Reads SelectedDate.Value, so it relies on the calendar having a selected date whenever
        /// DateClicked fires.
        /// </summary>
        private void Calendar_DateClicked(object sender, DateTimeEventArgs e)
        {

            lblSelected.Text = calendar.SelectedDate.Value.Date.ToString("dd");
            lblSelected.Text = calendar.SelectedEntery;

        }

        private void Calendar_DateAdded(object sender, DateTimeEventArgs e)
        {

        }

        /// <summary>
        /// Formats the tapped legend's type, day count and date as HTML lines in the label; a null
        /// subject, as before any load or after ResetIndicators, leaves the label unchanged.
        /// </summary>
        private void OnIndicatorClick(Legend subject)
        {
            if (subject != null)
            {
                var strBuilder = new StringBuilder();

                strBuilder.Append("Type : ").Append(subject.LegendsType).Append("<br />");
                strBuilder.Append("Count : ").Append(subject.DaysCount).Append("<br />");
                // The date text drops its first character, so "xABC" becomes "ABC". A null
                // LegendDate makes the ?. chain yield null, which StringBuilder.Append adds as
                // nothing.
                strBuilder.Append("Date : ").Append(subject?.LegendDate?.Substring(1, subject.LegendDate.Length - 1)).Append("<br />");

                lblSelected.Text = strBuilder.ToString();
            }
        }

        /// <summary>
        /// Clears every marker's Legend so that taps during a reload show nothing from the previous
        /// month, then empties the details label.
        /// </summary>
        private void ResetIndicators()
        {
            present.SetTag(null);
            absent.SetTag(null);
            lwp.SetTag(null);
            leave.SetTag(null);
            phy.SetTag(null);
            weo.SetTag(null);
            reminders.SetTag(null);
            halfDay.SetTag(null);
            blocked.SetTag(null);
            leaveSubmit.SetTag(null);
            attendanceSubmit.SetTag(null);

            lblSelected.Text = "";
        }


        /// <summary>
        /// Runs one request for the month in calendar.StartDate. Each path through it ends in the
        /// finally block, which hides the overlay, including when there is no connection, a
        /// non-success status or an early return.
        /// </summary>
        private async Task CallCalendarApi()
        {

            // The overlay is a UI property, so it is changed through a main-thread dispatch.
            Device.BeginInvokeOnMainThread(() =>
            {
                overlay.IsVisible = true;

            });
            string result = "";
            try
            {
                // The request carries the login values from EmployeeConfig plus a description of
                // the month: its range, day count, reference date and leap-year flag.
                var paramDictionary = new Dictionary<string, string>();
                paramDictionary.Add("companycode", EmployeeConfig.CompCode);
                paramDictionary.Add("loginuserid", EmployeeConfig.LoginUserID);
                paramDictionary.Add("pswd", EmployeeConfig.Pwd);
                paramDictionary.Add("dbname", EmployeeConfig.DB);
                // For example, a StartDate of 2024-02-10 gives StartDate "2024-02-01", EndDate
                // "2024-02-29" and DaysCount "29".
                paramDictionary.Add("StartDate", FirstDayOfMonth(calendar.StartDate).ToString("yyyy-MM-dd"));
                paramDictionary.Add("EndDate", LastDayOfMonth(calendar.StartDate).ToString("yyyy-MM-dd"));
                paramDictionary.Add("DaysCount", DateTime.DaysInMonth(calendar.StartDate.Year, calendar.StartDate.Month).ToString());
                // CurrentDate is today when the current month is shown, and otherwise the month's
                // first day; viewing January 2024 during March 2024 gives "2024-01-01".
                if (calendar.StartDate.Month == DateTime.Now.Month && calendar.StartDate.Year == DateTime.Now.Year)
                    paramDictionary.Add("CurrentDate", DateTime.Now.ToString("yyyy-MM-dd"));
                else
                    paramDictionary.Add("CurrentDate", paramDictionary["StartDate"]);

                var year = calendar.StartDate.Year;
                // Gregorian rule: years divisible by 4 are leap years except centuries, unless
                // also divisible by 400; so 2024 gives "true", 1900 gives "false" and 2000 gives
                // "true".
                if ((year % 4 == 0 && year % 100 != 0) || (year % 400 == 0))
                    paramDictionary.Add("IsLeapYear", "true");
                else
                    paramDictionary.Add("IsLeapYear", "false");

                var param = Methods.CreateServiceParams(paramDictionary);
                // The parameters, the password among them, are posted in the body and not put in the URL.
                var URL = EmployeeConfig.ServiceUrl + "Dashboard.asmx/GetMyCalenderData";
                // When offline, no request is sent and no message is shown; the finally block
                // still hides the overlay.
                if (CrossConnectivity.Current.IsConnected)
                {
                    using (var client = new HttpClient())
                    {
                        // The body is a single form field, "calnInfo=" followed by the built
                        // parameters, sent as application/x-www-form-urlencoded in UTF-8.
                        using (var response = await client.PostAsync(URL, new StringContent("calnInfo=" + param, Encoding.UTF8, "application/x-www-form-urlencoded")))
                        {
                            using (HttpContent content = response.Content)
                            {
                                // A non-success status is dropped without a message.
                                if (response.IsSuccessStatusCode)
                                {
                                    result = content.ReadAsStringAsync().Result;
                                    ResponseCal results = null;
                                    try
                                    {
                                        // If the JSON does not parse, the alert shows the parser's
                                        // message, results stays null, and the check below
                                        // returns.
                                        results = JsonConvert.DeserializeObject<ResponseCal>(result);
                                    }
                                    catch (Exception err)
                                    {
                                        await DisplayAlert("Error", err.Message, "Ok");

                                    }
                                    // Nothing to show, or the calendar has moved to another month meanwhile.
                                    if (results == null || paramDictionary["StartDate"] != FirstDayOfMonth(calendar.StartDate).ToString("yyyy-MM-dd"))
                                        return;
                                    // A parsed response carries its own success flag; on failure
                                    // the server's ExceptionMsg is shown instead of updating the
                                    // calendar.
                                    if (results.IsSuccess)
                                    {
                                        UpdateCalendar(results);

                                        Debug.WriteLine("result", result);
                                    }
                                    else
                                    {
                                        await DisplayAlert("Error", results.ExceptionMsg, "Ok");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Catches network failures and anything thrown by UpdateCalendar, such as an
                // unparsable date, and reports it as an alert.
                await DisplayAlert("Error", e.Message, "Ok");
            }
            finally
            {
                // Runs on every exit, which is what makes the overlay reliably disappear.
                overlay.IsVisible = false;
            }
        }

        /// <summary>
        /// Turns the response into a fresh SpecialDates list and attaches each Legend record to its
        /// matching marker so that legend taps can show counts.
        /// </summary>
        private void UpdateCalendar(ResponseCal results)
        {
            List<SpecialDate> dates = new List<SpecialDate>();
            for (int i = 0; i < results.MyCalenderData.Count; i++)
            {
                var data = results.MyCalenderData[i];
                // The parse happens before the empty-colour check, so an unparsable CalDate throws
                // even for a day that would be skipped, and it ends up in CallCalendarApi's catch.
                var dt = DateTime.Parse(data.CalDate);
                // Days without a status string are left out of SpecialDates and show as plain
                // dates.
                if (string.IsNullOrEmpty(data.dayColor))
                    continue;

                SpecialDate specialDate = new SpecialDate(dt);
                BackgroundPattern backgroundPattern = new BackgroundPattern(1);
                List<Pattern> patterns = new List<Pattern>();
                backgroundPattern.Pattern = patterns;
                // dayColor is read as a list in which each token ends with a comma; for example,
                // "Present,Leave," splits into "Present", "Leave" and "", and the resize drops the
                // last piece, leaving 2 tokens.
                string[] d = data.dayColor.Split(',');
                Array.Resize(ref d, d.Length - 1);

                // One full-width stripe is drawn per token, each 1/count of the cell height: 2
                // tokens give 0.5 each, and 3 give about 0.333 each.
                for (int j = 0; j < d.Length; j++)
                {
                    d[j] = d[j].Trim();
                    // Tokens are compared exactly, case-sensitive after Trim; any token matching
                    // none of the names gets attendanceSubmit.color. Each subclass declares its
                    // own color field, and the declared type of each marker field, such as Absent,
                    // selects that class's value.
                    Pattern pattern = new Pattern()
                    {
                        WidthPercent = 1f,
                        HightPercent = 1f / d.Length,
                        Color = d[j] == "Present" ? present.color : d[j] == "Absent" ? absent.color : d[j] == "LWP" ? lwp.color : d[j] == "Leave" ? leave.color : d[j] == "PHY" ? phy.color :
                                d[j] == "WEO" ? weo.color : d[j] == "Reminders" ? reminders.color : d[j] == "HalfDay" ? halfDay.color : d[j] == "Blocked" ? blocked.color : d[j] == "LeaveSubmit" ?
                                leaveSubmit.color : attendanceSubmit.color
                    };
                    patterns.Add(pattern);
                }

                // Every listed day gets blocked.color as its base colour and white text, whatever
                // its statuses are.
                specialDate.Selectable = true;
                specialDate.BackgroundColor = blocked.color;
                specialDate.TextColor = Color.White;
                specialDate.BackgroundPattern = backgroundPattern;
                StringBuilder strBuilder = new StringBuilder();
                // The details text is HTML: each part ends in "<br />" for the HtmlLabel, and the
                // date reads like "05 - 02 - 2024".
                strBuilder.AppendLine("Date : " + dt.ToString("dd - MM - yyyy")).Append("<br />");
                if (!string.IsNullOrEmpty(data.InOutPunchTime))
                    strBuilder.Append("Punch Time : ").Append(data.InOutPunchTime).Append("<br />");
                if (!string.IsNullOrEmpty(data.Leave))
                    strBuilder.Append("Leave : ").Append(data.Leave).Append("<br />");
                if (!string.IsNullOrEmpty(data.Reminders))
                    strBuilder.Append("Reminders : ").Append(data.Reminders).Append("<br />");
                if (!string.IsNullOrEmpty(data.Holiday))
                    strBuilder.Append("Holiday : ").Append(data.Holiday).Append("<br />");
                if (!string.IsNullOrEmpty(data.LM_EDRemarks))
                    strBuilder.Append("Late Mark / Early Mark : ").Append(data.LM_EDRemarks).Append("<br />");
                // The last character of dayColor is cut off, which removes the trailing comma, so
                // "Present,Leave," becomes "Present,Leave".
                strBuilder.Append("Attendance : " + data.dayColor.Substring(0, data.dayColor.Length - 1));
                specialDate.SpecialText = strBuilder.ToString();

                dates.Add(specialDate);
            }

            // Replaces the whole list, including the fixed dates set in the constructor; days
            // absent from this response lose any earlier marking.
            calendar.SpecialDates = dates;

            // Legend types are matched case-insensitively by lowering both sides, with "PST" and
            // "ABS" also accepted; types matching none of the names are ignored, and a repeated
            // type replaces the previous tag.
            for (int i = 0; i < results.Legends.Count; i++)
            {
                Legend data = results.Legends[i];
                if (data.LegendsType.ToLower() == "Present".ToLower() || data.LegendsType.ToLower() == "PST".ToLower()) present.SetTag(data);
                else if (data.LegendsType.ToLower() == "Absent".ToLower() || data.LegendsType.ToLower() == "ABS".ToLower()) absent.SetTag(data);
                else if (data.LegendsType.ToLower() == "LWP".ToLower()) lwp.SetTag(data);
                else if (data.LegendsType.ToLower() == "Leave".ToLower()) leave.SetTag(data);
                else if (data.LegendsType.ToLower() == "PHY".ToLower()) phy.SetTag(data);
                else if (data.LegendsType.ToLower() == "WEO".ToLower()) weo.SetTag(data);
                else if (data.LegendsType.ToLower() == "Reminders".ToLower()) reminders.SetTag(data);
                else if (data.LegendsType.ToLower() == "HalfDay".ToLower()) halfDay.SetTag(data);
                else if (data.LegendsType.ToLower() == "Blocked".ToLower()) blocked.SetTag(data);
                else if (data.LegendsType.ToLower() == "LeaveSubmit".ToLower()) leaveSubmit.SetTag(data);
                else if (data.LegendsType.ToLower() == "AttendanceSubmit".ToLower()) attendanceSubmit.SetTag(data);

            }
            // The overlay is hidden here as well, through the main thread; CallCalendarApi's
            // finally block hides it again afterwards.
            Device.BeginInvokeOnMainThread(() =>
            {
                overlay.IsVisible = false;

            });
        }

        /// <summary>
        /// Serves as the base for every status marker: it holds the two legend views and moves a
        /// Legend into them, while each subclass only supplies its own colour.
        /// </summary>
        private class Present
        {
            public TagContentView<Legend> swatch, caption;
            /// <summary>
            /// Writes both views so that a tap on either the swatch or the caption delivers the
            /// same Legend.
            /// </summary>
            public void SetTag(Legend tag) { swatch.Tag = tag; caption.Tag = tag; }
            /// <summary>
            /// Reads the swatch only, which matches the caption because SetTag always writes both.
            /// </summary>
            public Legend GetTag() { return swatch.Tag; }
            public Color color = Color.FromHex("#64CC52");
        }
        /// <summary>
        /// This field hides Present.color; the code always reads it through a variable of type
        /// Absent, so this value is the one used.
        /// </summary>
        private class Absent : Present { public Color color = Color.FromHex("#FF6F74"); }
        private class LWP : Present { public Color color = Color.FromHex("#F9FF90"); }
        private class Leave : Present { public Color color = Color.FromHex("#1e4c6b"); }
        private class PHY : Present { public Color color = Color.Pink; }
        private class WEO : Present { public Color color = Color.Silver; }
        private class Reminders : Present { public Color color = Color.FromHex("#F59A59"); }
        private class HalfDay : Present { public Color color = Color.Violet; }
        private class Blocked : Present { public Color color = Color.LightGray; }
        private class LeaveSubmit : Present { public Color color = Color.FromHex("#0893f3"); }
        private class AttendanceSubmit : Present { public Color color = Color.FromHex("#84ff98"); }
    }
}
