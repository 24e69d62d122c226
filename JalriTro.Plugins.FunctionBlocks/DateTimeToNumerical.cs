/*
 * Extra block that splits a DateTime input into integer calendar and clock outputs, plus the time
 * of day as a TimeSpan. Each Update recomputes every output from the current input value. Reset
 * zeroes the year, month, day, hour, minute and second outputs.
 */
using JalriTro.Plugins;
using System;
using System.Windows.Media;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("EXTRA")]
    [Name("DATETIME TO NUMERICAL")]
    [Documentation("DATETIME TO NUMERICAL.html")]
    public class DateTimeToNumerical : CustomNode
    {
        private SocketDateTimeInput input;
        private SocketIntOutput year, month, day, hour, minute, second, dayOfYear, dayOfWeek;
        private SocketTimeSpanOutput timeOfDay;

        public override void Initialize()
        {
            this.NodeColor = Color.FromRgb(140, 152, 152);
            input = CreateSocketDateTimeInput("IN");
            year = CreateSocketIntOutput("YEAR");
            month = CreateSocketIntOutput("MONTH");
            day = CreateSocketIntOutput("DAY");
            hour = CreateSocketIntOutput("HOURS");
            minute = CreateSocketIntOutput("MINUTES");
            second = CreateSocketIntOutput("SECONDS");
            dayOfYear = CreateSocketIntOutput("DAYOFYEAR");
            dayOfWeek = CreateSocketIntOutput("DAYOFWEEk");
            timeOfDay = CreateSocketTimeSpanOutput("TIMEOFDAY");
        }

        public override void Update(long cycleTime)
        {
            // The components follow the DateTime property ranges: month 1..12, day 1..31, hour
            // 0..23, and minutes and seconds 0..59.
            year.Value = input.Value.Year;
            month.Value = input.Value.Month;
            day.Value = input.Value.Day;
            hour.Value = input.Value.Hour;
            minute.Value = input.Value.Minute;
            second.Value = input.Value.Second;
            // DayOfYear runs from 1 up to 365, or up to 366 on the last day of a leap year.
            dayOfYear.Value = input.Value.DayOfYear;
            // Casting the DayOfWeek enum gives 0 for Sunday up to 6 for Saturday.
            dayOfWeek.Value = (int)input.Value.DayOfWeek;
            // Time elapsed since midnight, including the fractional seconds that the integer
            // SECONDS output drops.
            timeOfDay.Value = input.Value.TimeOfDay;
        }


        public override void Destroy()
        {
        }

        public override void Reset()
        {
            year.Value = 0;
            month.Value = 0;
            day.Value = 0;
            hour.Value = 0;
            minute.Value = 0;
            second.Value = 0;
        }
    }
}
