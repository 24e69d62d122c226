/*
 * Extra block that builds a DateTime from six integer inputs. Each Update first forces every field
 * into the range that DateTime accepts and writes the corrected number back into that input
 * socket. It then constructs the output from the corrected values. Year and month are corrected
 * before day because the day limit depends on both of them.
 */
using JalriTro.Plugins;
using System;
using System.Windows.Media;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("EXTRA")]
    [Name("NUMERICAL TO DATETIME")]
    [Documentation("NUMERICAL TO DATETIME.html")]
    public class NumericalToDateTime : CustomNode
    {
        private SocketIntInput year, month, day, hour, minute, second;
        private SocketDateTimeOutput output;

        public override void Initialize()
        {
            this.NodeColor = Color.FromRgb(140, 152, 152);
            year = CreateSocketIntInput("YEAR");
            month = CreateSocketIntInput("MONTH");
            day = CreateSocketIntInput("DAY");
            hour = CreateSocketIntInput("HOURS");
            minute = CreateSocketIntInput("MINUTES");
            second = CreateSocketIntInput("SECONDS");
            output = CreateSocketDateTimeOutput("OUT");
        }

        public override void Update(long cycleTime)
        {
            // Years are held to 1..9999 and months to 1..12, so year 0 becomes 1 and month 13
            // becomes 12.
            if (year.Value < 1)
            {
                year.Value = 1;
            }
            else if (year.Value > 9999)
            {
                year.Value = 9999;
            }

            if (month.Value < 1)
            {
                month.Value = 1;
            }
            else if (month.Value > 12)
            {
                month.Value = 12;
            }

            // DaysInMonth throws for a year outside 1..9999 or a month outside 1..12, which the
            // earlier steps prevent. For example, year 2023, month 2, day 31 becomes day 28, while
            // a leap year gives 29.
            if (day.Value < 1)
            {
                day.Value = 1;
            }
            else if (day.Value > DateTime.DaysInMonth(year.Value, month.Value))
            {
                day.Value = DateTime.DaysInMonth(year.Value, month.Value);
            }

            // The time fields are held to hours 0..23, minutes 0..59 and seconds 0..59, so hour 25
            // becomes 23 and seconds -4 become 0.
            if (hour.Value < 0)
            {
                hour.Value = 0;
            }
            else if (hour.Value > 23)
            {
                hour.Value = 23;
            }

            if (minute.Value < 0)
            {
                minute.Value = 0;
            }
            else if (minute.Value > 59)
            {
                minute.Value = 59;
            }

            if (second.Value < 0)
            {
                second.Value = 0;
            }
            else if (second.Value > 59)
            {
                second.Value = 59;
            }

            // After these corrections every argument is within the range the constructor accepts,
            // so it does not throw.
            output.Value = new DateTime(year.Value, month.Value, day.Value, hour.Value, minute.Value, second.Value);
        }

        public override void Destroy()
        {
        }

        public override void Reset()
        {
        }
    }
}
