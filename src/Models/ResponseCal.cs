/*
 * Holds the data shapes of a calendar response: a success flag and error text, per-day entries,
 * legend counts and a blocked date range. All members are plain settable properties with no logic,
 * so any checks or parsing happen where they are read.
 */
using System.Collections.Generic;

namespace WelroBex.Models
{
    public class ResponseCal
    {
        public bool IsSuccess
        {
            get;
            set;
        }
        public string ExceptionMsg {
            get;
            set;
        }

        /// <summary>
        /// Each entry describes one day, and its date, punch times and colour are all kept as
        /// strings.
        /// </summary>
        public List<MyCalenderData> MyCalenderData {
            get;
            set;
        }

        public List<Legend> Legends {
            get;
            set;
        }
      
        /// <summary>
        /// A single object rather than a list, holding the minimum and maximum range dates as
        /// strings.
        /// </summary>
        public BlockedDays BlockedDays
        {
            get;
            set;
        }

    }

    public class MyCalenderData
    {
        public string CalDate
        {
            get;
            set;
        }
        public string InOutPunchTime
        {
            get;
            set;
        }
        public string Leave
        {
            get;
            set;
        }
        public string Reminders
        {
            get;
            set;
        }
        public string Holiday
        {
            get;
            set;
        }
        public string LM_EDRemarks
        {
            get;
            set;
        }

        public string dayColor
        {
            get;
            set;
        }
    }

    public class Legend
    {
        public string LegendsType
        {
            get;
            set;
        }
        /// <summary>
        /// A double, so a count can carry fractions such as 0.5.
        /// </summary>
        public double DaysCount
        {
            get;
            set;
        }
        public string LegendDate
        {
            get;
            set;
        }
    }

    public class BlockedDays
    {
        public string RangeMaxDate
        {
            get;
            set;
        }
        public string RangeMinDate
        {
            get;
            set;
        }
    }
}
