/*
 * Checks the CustomNodeAsync base class through a minimal node whose Initialize creates four
 * sockets and whose other overrides do nothing. Sockets, logging, the async update rate and the
 * start and stop handlers are each checked on a fresh node, with no host running it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using JalriTro.Plugins;
using Xunit;

namespace Tests
{
    public class PluginsTests
    {
        private class Node : CustomNodeAsync
        {
            public override void Initialize()
            {
                // Inputs and outputs are created interleaved to show that each side keeps its own
                // creation order.
                CreateSocketBitInput("A");
                CreateSocketDoubleOutput("X", Colors.LightGray);
                CreateSocketTimeSpanInput("B", Color.FromRgb(1, 2, 3));
                CreateSocketIntInput("C");
            }
            public override void UpdateAsync(long cycleTime) { }
            public override void Update(long cycleTime) { }
            public override void Destroy() { }
            public override void Reset() { }
        }

        [Fact]
        public void Sockets_keep_creation_order_per_side_with_white_as_default_label_colour()
        {
            var node = new Node();
            node.Initialize();
            var white = Color.FromRgb(255, 255, 255);
            // A, B and C come back in creation order, although X was created between them.
            Assert.Equal(new[] { "A B C" , "X" }, new[] { node.GetInputSockets(), node.GetOutputSockets() }.Select(s => string.Join(" ", s.Select(x => x.Label))));
            // Sockets created without a colour get white.
            Assert.Equal(new[] { white, Color.FromRgb(1, 2, 3), white }, node.GetInputSockets().Select(s => s.LabelColor));
            Assert.Equal(Colors.LightGray, node.GetOutputSockets()[0].LabelColor);
        }

        [Fact]
        public void Log_reaches_the_logger_and_is_dropped_without_one()
        {
            var node = new Node();
            // With no Logger set, the message is dropped without error, so only the later one
            // arrives.
            node.Log("dropped");
            var logs = new List<string>();
            node.Logger = logs.Add;
            node.Log("kept");
            Assert.Equal(new[] { "kept" }, logs);
        }

        [Theory]
        [InlineData(0, 1)]
        [InlineData(25, 25)]
        public void Update_rate_of_the_async_task_is_at_least_1(int rate, int expected) =>
            Assert.Equal(expected, new Node { UpdateRateAsyncTask = rate }.UpdateRateAsyncTask);

        [Fact]
        public void Start_and_stop_call_their_handlers_and_do_nothing_without_them()
        {
            var node = new Node();
            // Without StartProperty and StopProperty set, Start and Stop do nothing.
            node.Start();
            node.Stop();
            var calls = new List<string>();
            node.StartProperty = () => calls.Add("start");
            node.StopProperty = () => calls.Add("stop");
            node.Start();
            node.Stop();
            Assert.Equal(new[] { "start", "stop" }, calls);
        }
    }
}
