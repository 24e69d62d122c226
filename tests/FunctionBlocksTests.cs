/*
 * Runs function blocks through their lifecycle the way the editor does. BlockHost finds a block
 * class by its display name, then sets its time scale and a logger that collects messages before
 * calling Initialize. Each Cycle sets the input sockets by reflection, calls BeforeUpdate, Update
 * and AfterUpdate with the cycle time in milliseconds, and reads every output socket back. Values
 * are converted to each socket's own type, so tests can pass plain numbers and bools. Blocks keep
 * state between cycles, so tests for edges, timers, counters and PID reuse one host, while Run
 * builds a fresh one for each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalriTro.Plugins;
using JalriTro.Plugins.FunctionBlocks;
using Xunit;

namespace Tests
{
    /// <summary>Drives one block as the block editor (and the block runner) does.</summary>
    internal class BlockHost
    {
        public readonly CustomNode Node;
        /// <summary>
        /// Every message the block logs, in order; tests count these entries to check how often an
        /// error is reported.
        /// </summary>
        public readonly List<string> Logs = new List<string>();
        /// <summary>
        /// Milliseconds passed to each update. In the timer tests elapsed time grows by this times
        /// the time scale, for example 100 × 0.5 = 50 per TON cycle.
        /// </summary>
        private readonly long cycle;

        public BlockHost(string name, long cycle = 100, float timeScale = 1)
        {
            // Single throws unless exactly one CustomNode subclass in the blocks' assembly carries
            // a Name attribute with this name.
            var type = typeof(Add2).Assembly.GetTypes().Single(t => t.IsSubclassOf(typeof(CustomNode))
                && t.GetCustomAttributes(typeof(Name), false).Cast<Name>().Any(n => n.GetName() == name));
            Node = (CustomNode)Activator.CreateInstance(type);
            Node.ExternalTimeScale = timeScale;
            Node.Logger = Logs.Add;
            Node.Initialize();
            this.cycle = cycle;
        }

        /// <summary>One cycle: links and sets each given input (null leaves it unlinked), then returns the outputs.</summary>
        public object[] Cycle(params object[] inputs)
        {
            var sockets = Node.GetInputSockets();
            // Inputs past the given count are left as they were in the previous cycle, both link
            // flag and value.
            for (int i = 0; i < inputs.Length; i++)
            {
                // An unlinked socket keeps whatever value it held, so null changes only the link
                // flag.
                sockets[i].IsLinked = inputs[i] != null;
                // Value is found by reflection on the concrete socket type. The input is converted
                // to that property's type, so a test may pass an int where the socket holds
                // another numeric type.
                var value = sockets[i].GetType().GetProperty("Value");
                if (inputs[i] != null)
                    value.SetValue(sockets[i], Convert.ChangeType(inputs[i], value.PropertyType));
            }
            Node.BeforeUpdate(cycle);
            Node.Update(cycle);
            Node.AfterUpdate(cycle);
            return Node.GetOutputSockets().Select(s => s.GetType().GetProperty("Value").GetValue(s)).ToArray();
        }

        public object Out(params object[] inputs) => Cycle(inputs)[0];

        /// <summary>Bit inputs per cycle as "10-" (1 true, 0 false, - unlinked); the first output per cycle as 1/0.</summary>
        public string Bits(string cycles) => string.Concat(cycles.Split(' ').Select(c =>
            (bool)Out(c.Select(b => b == '-' ? null : (object)(b == '1')).ToArray()) ? '1' : '0'));
    }

    public class FunctionBlocksTests
    {
        /// <summary>
        /// A fresh block per call, so no state carries over; the first output is converted to
        /// double.
        /// </summary>
        private static double Run(string name, params object[] inputs) => Convert.ToDouble(new BlockHost(name).Out(inputs));

        /// <summary>
        /// Extra InlineData values fill the params inputs. DIV by zero gives positive infinity
        /// rather than throwing.
        /// </summary>
        [Theory]
        [InlineData("ADD2", 5.5, 2, 3.5)]
        [InlineData("ADD3", 6, 1, 2, 3)]
        [InlineData("SUB", 3, 5, 2)]
        [InlineData("MUL", -6, 2, -3)]
        [InlineData("DIV", 3.5, 7, 2)]
        [InlineData("DIV", double.PositiveInfinity, 1, 0)]
        public void Arithmetic(string name, double expected, params object[] inputs) => Assert.Equal(expected, Run(name, inputs));

        /// <summary>
        /// Results are compared to 12 decimal places. ROUND 2.5 gives 2, rounding to even, and
        /// CLAMP of 5 with 10 and 0 returns 10.
        /// </summary>
        [Theory]
        [InlineData("ABS", 2.5, -2.5)]
        [InlineData("SQRT", 3, 9)]
        [InlineData("LOG", 1, Math.E)]
        [InlineData("LOG10", 3, 1000)]
        [InlineData("EXP", Math.E, 1)]
        [InlineData("SIN", 1, Math.PI / 2)]
        [InlineData("COS", -1, Math.PI)]
        [InlineData("TAN", 1, Math.PI / 4)]
        [InlineData("ASIN", Math.PI / 2, 1)]
        [InlineData("ACOS", Math.PI, -1)]
        [InlineData("ATAN", Math.PI / 4, 1)]
        [InlineData("ROUND", 2, 2.5)]
        [InlineData("FLOOR", -2, -1.5)]
        [InlineData("CEILING", -1, -1.5)]
        [InlineData("SIGN", -1, -3)]
        [InlineData("CLAMP", 7, 7, 0, 10)]
        [InlineData("CLAMP", 10, 5, 10, 0)]
        [InlineData("MIN", -1, 4, -1)]
        [InlineData("MAX", 4, 4, -1)]
        [InlineData("LERP", 12.5, 10, 20, 0.25)]
        [InlineData("TODEGREES", 90, Math.PI / 2)]
        [InlineData("TORADIANS", Math.PI, 180)]
        public void Math_blocks(string name, double expected, params object[] inputs) => Assert.Equal(expected, Run(name, inputs), 12);

        [Fact]
        public void Log_of_zero_and_negative_gives_minus_infinity_and_NaN_without_logging()
        {
            var log = new BlockHost("LOG");
            Assert.Equal(double.NegativeInfinity, log.Out(0));
            Assert.Equal(double.NaN, log.Out(-1));
            // Neither out-of-range result is reported through the logger.
            Assert.Empty(log.Logs);
        }

        /// <summary>
        /// The NaN error escapes as an exception, unlike LOG's out-of-range inputs.
        /// </summary>
        [Fact]
        public void Sign_of_NaN_throws() => Assert.Throws<ArithmeticException>(() => Run("SIGN", double.NaN));

        // true while both inputs are linked, false once IN2 is unlinked (its socket keeps the value).
        [Theory]
        [InlineData("=", 2, 2)]
        [InlineData("≠", 1, 2)]
        [InlineData(">", 3, 2)]
        [InlineData(">=", 2, 2)]
        [InlineData("<", 1, 2)]
        [InlineData("<=", 2, 2)]
        public void Comparison_needs_both_inputs_linked(string name, double in1, double in2)
        {
            var host = new BlockHost(name);
            Assert.True((bool)host.Out(in1, in2));
            // IN2 still holds its value from the previous cycle, so only its unlinked state makes
            // this false.
            Assert.False((bool)host.Out(in1, null));
        }

        /// <summary>
        /// Each pair breaks its rule: 1 = 2, 2 &gt; 2, 2 &lt; 2 and 2 ≠ 2.
        /// </summary>
        [Theory]
        [InlineData("=", 1, 2)]
        [InlineData(">", 2, 2)]
        [InlineData("<", 2, 2)]
        [InlineData("≠", 2, 2)]
        public void Comparison_false_when_rule_fails(string name, double in1, double in2) => Assert.False((bool)new BlockHost(name).Out(in1, in2));

        /// <summary>
        /// Unlinked inputs are skipped: AND4 "1-1-" is true on its two linked trues, but with all
        /// four unlinked the output is false. XOR3 is true for three trues and false for two.
        /// </summary>
        [Theory]
        [InlineData("AND2", "11 10", "10")]
        [InlineData("AND4", "1-1- 1-0- ----", "101")]
        [InlineData("OR2", "00 01", "01")]
        [InlineData("OR4", "0000 0001", "01")]
        [InlineData("XOR2", "10 11", "10")]
        [InlineData("XOR3", "111 110", "10")]
        [InlineData("NOT", "0 1", "10")]
        public void Logic(string name, string cycles, string expected) => Assert.Equal(expected, new BlockHost(name).Bits(cycles));

        // IN, count, SIZE.
        [Theory]
        [InlineData("ROL", 3, -127, 1, 8)]
        [InlineData("ROL", 3, 129, 9, 8)]
        [InlineData("ROL", -3, -2, 1, 16)]
        [InlineData("ROL", -3, -2, 1, 32)]
        [InlineData("ROL", -3, -2, 1, 64)]
        [InlineData("ROR", 127, -2, 1, 8)]
        [InlineData("ROR", 32767, -2, 1, 16)]
        [InlineData("ROR", 2147483647, -2, 1, 32)]
        [InlineData("ROR", 9223372036854775807.0, -2, 1, 64)]
        [InlineData("ROR", -2147483648.0, 1, 1, 0)]
        [InlineData("SHL", 144, 200, 1, 8)]
        [InlineData("SHL", 65534, -1, 1, 16)]
        [InlineData("SHL", 4294967294.0, -1, 1, 32)]
        [InlineData("SHL", -2, -1, 1, 64)]
        [InlineData("SHL", 0, 1, 8, 8)]
        [InlineData("SHR", 127, 255, 1, 8)]
        [InlineData("SHR", -4, -8, 1, 8)]
        [InlineData("SHR", 4, 8, 1, 64)]
        [InlineData("SHR", 0, -1, 40, 32)]
        [InlineData("SHR", 0, -0.5, 1, 8)]
        public void Shifts_and_rotates(string name, double expected, double input, double count, int size) =>
            Assert.Equal(expected, Run(name, input, count, size));

        /// <summary>
        /// ROL by -1, ROR of 300 in 8 bits, SHL by -1 and SHR by 1e10 are all errors. Each makes
        /// the output 0, and only the first failing cycle of a run logs a message.
        /// </summary>
        [Theory]
        [InlineData("ROL", 5, -1)]
        [InlineData("ROR", 300, 1)]
        [InlineData("SHL", 5, -1)]
        [InlineData("SHR", 5, 1e10)]
        public void Shift_error_gives_zero_and_logs_once_per_run_of_failures(string name, double input, double count)
        {
            var host = new BlockHost(name);
            Assert.NotEqual(0.0, host.Out(3, 1, 8));
            // First failure: the result is 0 and one message is logged.
            Assert.Equal(0.0, host.Out(input, count, 8));
            // A repeated failure adds no log entry.
            host.Out(input, count, 8);
            Assert.Single(host.Logs);
            // A good cycle in between re-arms the log, so the next failure logs again.
            host.Out(3, 1, 8);
            host.Out(input, count, 8);
            Assert.Equal(2, host.Logs.Count);
        }

        /// <summary>
        /// RTRIG treats the first 1 as a rise from the initial false. SR with both inputs 1 stays
        /// set, while RS with both inputs 1 resets. The second JK row leaves its second input
        /// unlinked.
        /// </summary>
        [Theory]
        [InlineData("RTRIG", "1 1 0 1", "1001")]
        [InlineData("FTRIG", "1 0 0 1 0", "01001")]
        [InlineData("SR", "10 00 11 01", "1110")]
        [InlineData("RS", "10 00 11 01", "1100")]
        [InlineData("JK", "11000 10000 11100 10100 00010 00011", "011010")]
        [InlineData("JK", "1-100 0-000 1-100 1-000", "1101")]
        public void Edges_and_bistables(string name, string cycles, string expected) => Assert.Equal(expected, new BlockHost(name).Bits(cycles));

        // IN, PT; outputs Q, ET.
        [Fact]
        public void Ton_counts_scaled_time_from_the_rise_and_clears_a_cycle_after_the_drop()
        {
            // A 100 ms cycle at time scale 0.5 adds 50 ms of elapsed time per cycle.
            var ton = new BlockHost("TON", 100, 0.5f);
            var seen = new[] { 1, 1, 1, 1, 1, 0, 0, 1 }.Select(i => string.Join(" ", ton.Cycle(i, 200))).ToArray();
            // ET reaches PT 200 in the fourth cycle, but Q turns true only in the fifth. After the
            // drop, Q and ET hold for one more cycle, then clear, and the next rise restarts at
            // 50.
            Assert.Equal(new[] { "False 50", "False 100", "False 150", "False 200", "True 200", "True 200", "False 0", "False 50" }, seen);
        }

        [Fact]
        public void Tof_holds_q_for_pt_after_the_drop_and_a_new_rise_cancels_the_count()
        {
            // Each cycle adds 100 × 2 = 200 ms, and the count starts on the drop, not on the rise.
            var tof = new BlockHost("TOF", 100, 2);
            var seen = new[] { 1, 0, 1, 0, 0, 0 }.Select(i => string.Join(" ", tof.Cycle(i, 250))).ToArray();
            // The second drop reaches 400 ms, past PT 250, so Q falls and ET is held at 250; the
            // rise in between resets ET to 0.
            Assert.Equal(new[] { "True 0", "True 200", "True 0", "True 200", "False 250", "False 250" }, seen);
        }

        // bit inputs per cycle, then PV; outputs per cycle ("Q CV" or "QU QD CV").
        private static string Count(string name, double pv, string cycles)
        {
            // One host serves all cycles so counts carry over; outputs within a cycle are joined
            // with spaces and cycles with commas.
            var host = new BlockHost(name);
            // Each char becomes a linked bool input, never unlinked, with PV appended as the last
            // input.
            return string.Join(",", cycles.Split(' ').Select(c => string.Join(" ", host.Cycle(c.Select(b => (object)(b == '1'))
                .Concat(new object[] { pv }).ToArray()).Select(o => o is bool b ? (b ? "1" : "0") : o.ToString()))));
        }

        /// <summary>
        /// CTU with PV 3: a held 1 counts once, so "10 10" gives 1 then 1. Q turns on at 3, CV
        /// stays 3 on a later rise, and "01" resets CV to 0.
        /// </summary>
        [Theory]
        [InlineData("CTU", 3, "10 10 00 10 00 10 00 10 01 11", "0 1,0 1,0 1,0 2,0 2,1 3,1 3,1 3,0 0,0 1")]
        [InlineData("CTD", 2, "01 10 00 10 00 10 00 11", "0 2,0 1,0 1,1 0,1 0,1 0,1 0,0 1")]
        [InlineData("CTUD", 2, "1000 0000 1000 0000 1000 0100 0000 0100 1010 0011", "0 0 1,0 0 1,1 0 2,1 0 2,1 0 2,0 0 1,0 0 1,0 1 0,0 1 0,1 0 2")]
        public void Counters(string name, double pv, string cycles, string expected) => Assert.Equal(expected, Count(name, pv, cycles));

        // PV, SP, KP, KI, KD, CV HIGH, CV LOW; 1000 ms cycles.
        [Fact]
        public void Pid_uses_defaults_when_unlinked_and_linked_gains_and_limits_otherwise()
        {
            // With only PV 2 and SP 5 linked, the output is 3, which is SP minus PV.
            var pid = new BlockHost("PID", 1000);
            Assert.Equal(3.0, pid.Out(2, 5));
            pid = new BlockHost("PID", 1000);
            // The same inputs twice give 4, then 6. CV HIGH 5 caps the third cycle at 5, and CV
            // LOW 0 floors the fourth, where PV is above SP, at 0.
            Assert.Equal(new[] { 4.0, 6.0, 5.0, 0.0 }, new[] { pid.Out(1, 3, 2, 0.5, 1), pid.Out(1, 3, 2, 0.5, 1),
                pid.Out(1, 3, 2, 0.5, 1, 5), pid.Out(5, 3, 2, 0.5, 1, 5, 0) }.Cast<double>());
        }

        [Fact]
        public void Pid_reset_seeds_the_integral_with_the_output_unless_ki_is_zero()
        {
            var pid = new BlockHost("PID", 1000);
            Assert.Equal(2.0, pid.Out(0, 1, 1, 1));
            // After Reset, the same inputs give 4 instead of 2.
            pid.Node.Reset();
            Assert.Equal(4.0, pid.Out(0, 1, 1, 1));
            pid.Node.Reset();
            // With KI 0 the same error gives only 1.
            Assert.Equal(1.0, pid.Out(0, 1, 1, 0));
        }

        /// <summary>
        /// Outputs are the six parts, then 65 as the day of the year (31 + 29 + 5 in a leap year),
        /// 2 for Tuesday as DayOfWeek numbers it, and the time of day with its milliseconds.
        /// </summary>
        [Fact]
        public void Datetime_to_numerical_splits_the_parts() =>
            Assert.Equal(new object[] { 2024, 3, 5, 14, 5, 30, 65, 2, new TimeSpan(0, 14, 5, 30, 250) },
                new BlockHost("DATETIME TO NUMERICAL").Cycle(new DateTime(2024, 3, 5, 14, 5, 30, 250)));

        /// <summary>
        /// Each part is clamped into its range. Day 31 in February 2023 becomes 28, hour 25 becomes
        /// 23, minute -1 becomes 0 and second 61 becomes 59. Year 0 becomes 1, month 13 becomes 12
        /// and day 40 becomes 31.
        /// </summary>
        [Theory]
        [InlineData("2024-02-29T12:30:15", 2024, 2, 29, 12, 30, 15)]
        [InlineData("2023-02-28T23:00:59", 2023, 2, 31, 25, -1, 61)]
        [InlineData("0001-12-31T00:00:00", 0, 13, 40, 0, 0, 0)]
        public void Numerical_to_datetime_clamps_each_part(string expected, int y, int mo, int d, int h, int mi, int s) =>
            Assert.Equal(expected, ((DateTime)new BlockHost("NUMERICAL TO DATETIME").Out(y, mo, d, h, mi, s)).ToString("s"));

        /// <summary>
        /// IN false yields the first value, 4, and true yields the second, 7.
        /// </summary>
        [Theory]
        [InlineData(true, 7)]
        [InlineData(false, 4)]
        public void Assign_picks_pt2_when_in_is_true(bool input, double expected) => Assert.Equal(expected, new BlockHost("ASSIGN").Out(input, 4, 7));
    }
}
