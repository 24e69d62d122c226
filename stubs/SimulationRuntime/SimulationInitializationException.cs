// Stands in for SimulationInitializationException and ERuntimeErrorCode of the S7-PLCSIM Advanced
// runtime API: the error CreateInterface throws when it can't give an instance.
using System;

namespace Siemens.Simatic.Simulation.Runtime
{
    public enum ERuntimeErrorCode
    {
        // The stand-in's runtime is always there, so it never throws this code.
        RuntimeNotAvailable,
        InstanceNotFound,
    }

    public class SimulationInitializationException : Exception
    {
        public SimulationInitializationException(ERuntimeErrorCode code, string message) : base(message)
        {
            RuntimeErrorCode = code;
        }

        public ERuntimeErrorCode RuntimeErrorCode { get; }
    }
}
