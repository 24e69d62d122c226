// Stands in for FastRPC's Server (the simulation host's RPC library): serves the driver's
// methods on a named pipe named after the server's GUID, one client connection after another.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace FastRPC
{
    public delegate Message MethodHandler(Server sender, Message message);

    public class Server : IDisposable
    {
        private readonly string _pipeName;
        private readonly Dictionary<string, MethodHandler> _methods = new Dictionary<string, MethodHandler>();
        private volatile bool _running;
        private volatile bool _stopAfterReply;
        private volatile NamedPipeServerStream _pipe;
        private Thread _thread;

        public Server(Guid id) { _pipeName = PipeName(id); }

        internal static string PipeName(Guid id) => "FastRPC_" + id.ToString("D");

        public bool Running => _running;

        public void RegisterMethod(string name, MethodHandler handler) => _methods[name] = handler;

        public void Start()
        {
            if (_running) return;
            // The first pipe is made here so a failure to open it reaches the caller.
            _pipe = NewPipe();
            _running = true;
            _stopAfterReply = false;
            _thread = new Thread(Serve) { IsBackground = true, Name = "FastRPC server" };
            _thread.Start();
        }

        /// <summary>
        /// Ends serving. Called from a handler, it takes effect once that handler's reply is sent,
        /// so a program whose main loop waits on Running doesn't exit before the reply is out.
        /// </summary>
        public void Stop()
        {
            if (Thread.CurrentThread == _thread && _running)
            {
                _stopAfterReply = true;
                return;
            }
            _running = false;
            ClosePipe();
        }

        public void Dispose() => Stop();

        private NamedPipeServerStream NewPipe() =>
            new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte);

        private void ClosePipe()
        {
            try { _pipe?.Dispose(); } catch (Exception) { }
        }

        private void Serve()
        {
            while (_running)
            {
                try
                {
                    var pipe = _pipe ?? (_pipe = NewPipe());
                    pipe.WaitForConnection();
                    Message request;
                    while (_running && (request = Message.Receive(pipe)) != null)
                    {
                        Message.Send(pipe, Dispatch(request));
                        if (_stopAfterReply) _running = false;
                    }
                }
                catch (Exception)
                {
                    // Stop closed the pipe under a waiting call, or the client went away or sent
                    // something unreadable: the loop ends or serves the next client.
                }
                ClosePipe();
                _pipe = null;
            }
        }

        private Message Dispatch(Message request)
        {
            Message reply;
            if (!_methods.TryGetValue(request.Name, out MethodHandler handler))
            {
                reply = new Message(request.Name);
                reply.SetBool("ok", false);
                reply.SetString("error", "No method named '" + request.Name + "' is registered.");
                return reply;
            }
            try
            {
                return handler(this, request);
            }
            catch (Exception e)
            {
                reply = new Message(request.Name);
                reply.SetBool("ok", false);
                reply.SetString("error", e.Message);
                return reply;
            }
        }
    }
}
