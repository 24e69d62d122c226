// Stands in for IInstance of the S7-PLCSIM Advanced runtime API, and for the simulated PLC behind
// it: an input and an output process image of 1024 bytes each, and one fixed program, Q = I, whose
// cycle runs before the outputs are read.
using System;

namespace Siemens.Simatic.Simulation.Runtime
{
    public interface IInstance
    {
        void UpdateTagList();
        IIOArea InputArea { get; }
        IIOArea OutputArea { get; }
    }

    internal sealed class Instance : IInstance
    {
        private const int ImageSize = 1024;
        private readonly byte[] _inputs = new byte[ImageSize];
        private readonly byte[] _outputs = new byte[ImageSize];

        public Instance()
        {
            InputArea = new IOArea("input", _inputs, null);
            OutputArea = new IOArea("output", _outputs, RunCycle);
        }

        public IIOArea InputArea { get; }
        public IIOArea OutputArea { get; }

        // The stand-in's program uses no tags, so there is no tag list to refresh.
        public void UpdateTagList() { }

        private void RunCycle() => Buffer.BlockCopy(_inputs, 0, _outputs, 0, ImageSize);
    }
}
