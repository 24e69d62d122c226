/*
 * BaseCustomNode keeps two ordered socket lists, filled through its Create* factories, which give
 * each socket a label and a colour (white unless one is passed) and append it. Callers read the
 * sockets as array copies through GetInputSockets and GetOutputSockets, so later changes to the
 * lists do not alter an array already returned. Two abstract subclasses add the update contract:
 * CustomNode requires Update and has optional no-op hooks around it, and CustomNodeAsync adds
 * UpdateAsync, a clamped rate and delegate-backed Start and Stop. Logging, Start and Stop forward
 * to settable delegates and do nothing while those are null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace JalriTro.Plugins
{
    /// <summary>
    /// Each Create* call appends, so calling one twice gives two separate sockets even with the
    /// same label; ClearSockets empties both lists if the sockets must be declared again.
    /// </summary>
    public abstract class BaseCustomNode
    {
        /// <summary>
        /// List order is the order in which the Create* methods were called, and GetInputSockets
        /// and GetOutputSockets return that order unchanged.
        /// </summary>
        protected List<Socket> inputSockets = new List<Socket>();
        protected List<Socket> outputSockets = new List<Socket>();

        /// <summary>
        /// Opaque white is used as the label colour by every Create* call that passes no
        /// labelColor.
        /// </summary>
        private Color defaultLabelColor = Color.FromRgb(255, 255, 255);

        /// <summary>
        /// Initialize, Destroy and Reset carry no behaviour here; every concrete node must supply
        /// all three.
        /// </summary>
        public abstract void Initialize();

        public abstract void Destroy();

        public abstract void Reset();

        /// <summary>
        /// Only a subclass can set Title, and it stays null until one does.
        /// </summary>
        public string Title { get; protected set; }

        public string Description { get; set; }

        /// <summary>
        /// Starts as light gray; the setter accepts any colour without validation.
        /// </summary>
        private Color _NodeColor = Colors.LightGray;
        public Color NodeColor
        {
            get { return _NodeColor; }
            set
            {
                if (_NodeColor != value)
                {
                    _NodeColor = value;
                }
            }
        }

        /// <summary>
        /// The error, warning and locate flags are independent booleans, all false at first;
        /// setting one does not clear the others.
        /// </summary>
        private bool _MarkNodeError = false;
        /// <summary>
        /// Will mark the node as an error node
        /// </summary>
        public bool MarkNodeError
        {
            get { return _MarkNodeError; }
            set
            {
                if (_MarkNodeError != value)
                {
                    _MarkNodeError = value;
                }
            }
        }

        private bool _MarkNodeWarning = false;
        /// <summary>
        /// Will mark the node as a warning node
        /// </summary>
        public bool MarkNodeWarning
        {
            get { return _MarkNodeWarning; }
            set
            {
                if (_MarkNodeWarning != value)
                {
                    _MarkNodeWarning = value;
                }
            }
        }

        private bool _MarkNodeLocate = false;
        /// <summary>
        /// Will mark the node to be located by the user
        /// </summary>
        public bool MarkNodeLocate
        {
            get { return _MarkNodeLocate; }
            set
            {
                if (_MarkNodeLocate != value)
                {
                    _MarkNodeLocate = value;
                }
            }
        }

        /// <summary>
        /// ElapsedTimeSinceStart and ExternalTimeScale are plain storage with no logic in this
        /// class; they start at 0 and 0.0f.
        /// </summary>
        public long ElapsedTimeSinceStart { get; set; }

        public float ExternalTimeScale { get; set; }

        /// <summary>
        /// Log forwards to this delegate, and with none assigned, messages are dropped.
        /// </summary>
        public delegate void LogHandler(string text);
        /// <summary>
        /// Use this to submit log messages
        /// </summary>
        public LogHandler Logger { get; set; }

        /// <summary>
        /// Will remove all sockets of node
        /// </summary>
        public void ClearSockets()
        {
            // Both lists are protected and a subclass may replace them, so null is tolerated here;
            // the getters and Create* methods below do not check and would throw
            // NullReferenceException on a null list.
            if (inputSockets != null)
                inputSockets.Clear();
            if (outputSockets != null)
                outputSockets.Clear();
        }

        /// <summary>
        /// The null check lets a node log before any Logger is assigned without throwing; the text
        /// is passed on as is, null included.
        /// </summary>
        public void Log(string text)
        {
            if (Logger != null)
                Logger(text);
        }

        /// <summary>
        /// ToArray returns a new array, so replacing an entry in it leaves the node's list alone,
        /// but the Socket objects are shared, so setting Value or IsLinked through the array
        /// changes the node's sockets.
        /// </summary>
        public Socket[] GetInputSockets()
        {
            return inputSockets.ToArray();
        }

        public Socket[] GetOutputSockets()
        {
            return outputSockets.ToArray();
        }

        /// <summary>
        /// Example: CreateSocketBitInput("Enable") as the first input gives Label "Enable", white
        /// LabelColor and index 0 in GetInputSockets. Omitting label gives an empty string, not
        /// null. The other input factories differ only in the socket type created.
        /// </summary>
        public SocketBitInput CreateSocketBitInput(string label = "", Color? labelColor = null)
        {
            var socket = new SocketBitInput { Label = label, LabelColor = labelColor != null ? (Color)labelColor : defaultLabelColor };
            inputSockets.Add(socket);
            return socket;
        }
        public SocketByteInput CreateSocketByteInput(string label = "", Color? labelColor = null)
        {
            var socket = new SocketByteInput { Label = label, LabelColor = labelColor != null ? (Color)labelColor : defaultLabelColor };
            inputSockets.Add(socket);
            return socket;
        }
        public SocketIntInput CreateSocketIntInput(string label = "", Color? labelColor = null)
        {
            var socket = new SocketIntInput { Label = label, LabelColor = labelColor != null ? (Color)labelColor : defaultLabelColor };
            inputSockets.Add(socket);
            return socket;
        }
        public SocketFloatInput CreateSocketFloatInput(string label = "", Color? labelColor = null)
        {
            var socket = new SocketFloatInput { Label = label, LabelColor = labelColor != null ? (Color)labelColor : defaultLabelColor };
            inputSockets.Add(socket);
            return socket;
        }
        public SocketDoubleInput CreateSocketDoubleInput(string label = "", Color? labelColor = null)
        {
            var socket = new SocketDoubleInput { Label = label, LabelColor = labelColor != null ? (Color)labelColor : defaultLabelColor };
            inputSockets.Add(socket);
            return socket;
        }
        public SocketDateTimeInput CreateSocketDateTimeInput(string label = "", Color? labelColor = null)
        {
            var socket = new SocketDateTimeInput { Label = label, LabelColor = labelColor != null ? (Color)labelColor : defaultLabelColor };
            inputSockets.Add(socket);
            return socket;
        }
        public SocketTimeSpanInput CreateSocketTimeSpanInput(string label = "", Color? labelColor = null)
        {
            var socket = new SocketTimeSpanInput { Label = label, LabelColor = labelColor != null ? (Color)labelColor : defaultLabelColor };
            inputSockets.Add(socket);
            return socket;
        }

        /// <summary>
        /// Output factories append to outputSockets instead, so inputs and outputs are numbered
        /// separately, each from 0.
        /// </summary>
        public SocketBitOutput CreateSocketBitOutput(string label = "", Color? labelColor = null)
        {
            var socket = new SocketBitOutput { Label = label, LabelColor = labelColor != null ? (Color)labelColor : defaultLabelColor };
            outputSockets.Add(socket);
            return socket;
        }
        public SocketByteOutput CreateSocketByteOutput(string label = "", Color? labelColor = null)
        {
            var socket = new SocketByteOutput { Label = label, LabelColor = labelColor != null ? (Color)labelColor : defaultLabelColor };
            outputSockets.Add(socket);
            return socket;
        }
        public SocketIntOutput CreateSocketIntOutput(string label = "", Color? labelColor = null)
        {
            var socket = new SocketIntOutput { Label = label, LabelColor = labelColor != null ? (Color)labelColor : defaultLabelColor };
            outputSockets.Add(socket);
            return socket;
        }
        public SocketFloatOutput CreateSocketFloatOutput(string label = "", Color? labelColor = null)
        {
            var socket = new SocketFloatOutput { Label = label, LabelColor = labelColor != null ? (Color)labelColor : defaultLabelColor };
            outputSockets.Add(socket);
            return socket;
        }
        public SocketDoubleOutput CreateSocketDoubleOutput(string label = "", Color? labelColor = null)
        {
            var socket = new SocketDoubleOutput { Label = label, LabelColor = labelColor != null ? (Color)labelColor : defaultLabelColor };
            outputSockets.Add(socket);
            return socket;
        }
        public SocketDateTimeOutput CreateSocketDateTimeOutput(string label = "", Color? labelColor = null)
        {
            var socket = new SocketDateTimeOutput { Label = label, LabelColor = labelColor != null ? (Color)labelColor : defaultLabelColor };
            outputSockets.Add(socket);
            return socket;
        }
        public SocketTimeSpanOutput CreateSocketTimeSpanOutput(string label = "", Color? labelColor = null)
        {
            var socket = new SocketTimeSpanOutput { Label = label, LabelColor = labelColor != null ? (Color)labelColor : defaultLabelColor };
            outputSockets.Add(socket);
            return socket;
        }
    }

    /// <summary>
    /// For a synchronous node, a concrete node must implement Update, while BeforeUpdate and
    /// AfterUpdate are empty by default and need overriding only when used.
    /// </summary>
    public abstract class CustomNode : BaseCustomNode
    {
        public abstract void Update(long cycleTime);

        public virtual void BeforeUpdate(long cycleTime) { }
        public virtual void AfterUpdate(long cycleTime) { }
    }

    /// <summary>
    /// Work is split between UpdateAsync and Update, which a concrete node must both implement;
    /// IsRunning is not changed by any code in this class.
    /// </summary>
    public abstract class CustomNodeAsync : BaseCustomNode
    {
        private int _UpdateRateAsyncTask = 10;
        /// <summary>
        /// Refresh cycle in ms, at least 1
        /// </summary>
        public int UpdateRateAsyncTask
        {
            get { return _UpdateRateAsyncTask; }
            set
            {
                // Values below 1 are raised to 1: setting 0 or -20 stores 1, and setting 25 stores
                // 25. The field starts at 10.
                int val = Math.Max(1, value);
                if (_UpdateRateAsyncTask != val)
                {
                    _UpdateRateAsyncTask = val;
                }
            }
        }
        /// <summary>
        /// when true, will indicate node is running, can be used directly to check thread running status
        /// </summary>
        public bool IsRunning { get; set; }

        /// <summary>
        /// This method will run the real task in async context outside of the update method
        /// </summary>
        /// <param name="cycleTime"></param>
        public abstract void UpdateAsync(long cycleTime);

        /// <summary>
        /// This is the normal refresh cycle
        /// </summary>
        /// <param name="cycleTime"></param>
        public abstract void Update(long cycleTime);

        /// <summary>
        /// Nothing in this class assigns StartProperty or StopProperty; while they are null, Start
        /// and Stop do nothing.
        /// </summary>
        public delegate void StartHandler();
        /// <summary>
        /// Usually called by the asyncronous thread in the beginning of the task
        /// </summary>
        public StartHandler StartProperty { get; set; }
        /// <summary>
        /// Use this method from within the asyncronous thread
        /// </summary>
        public void Start()
        {
            if (StartProperty != null)
                StartProperty();
        }

        public delegate void StopHandler();
        /// <summary>
        /// Usually called by the asyncronous thread in the end of the task
        /// </summary>
        public StopHandler StopProperty { get; set; }
        /// <summary>
        /// Use this method from within the asyncronous thread
        /// </summary>
        public void Stop()
        {
            if (StopProperty != null)
                StopProperty();
        }
    }
}
