// Stands in for the simulation host's side of FastRPC: connects to a driver's server pipe and
// sends one request at a time, each waiting for its reply.
using System;
using System.IO;
using System.IO.Pipes;

namespace FastRPC
{
    public class Client : IDisposable
    {
        private readonly NamedPipeClientStream _pipe;

        /// <summary>Connects to the server with this GUID, waiting up to timeoutMs for it.</summary>
        public Client(Guid id, int timeoutMs = 5000)
        {
            _pipe = new NamedPipeClientStream(".", Server.PipeName(id), PipeDirection.InOut);
            try { _pipe.Connect(timeoutMs); }
            catch { _pipe.Dispose(); throw; }
        }

        public Message Call(Message request)
        {
            Message.Send(_pipe, request);
            return Message.Receive(_pipe) ?? throw new EndOfStreamException("The server closed the connection without a reply.");
        }

        public void Dispose() => _pipe.Dispose();
    }
}
