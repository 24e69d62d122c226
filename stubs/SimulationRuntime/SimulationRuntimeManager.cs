// Stands in for SimulationRuntimeManager of the S7-PLCSIM Advanced runtime API: gives the
// interface to a named simulated PLC instance.
using System.Collections.Generic;

namespace Siemens.Simatic.Simulation.Runtime
{
    public static class SimulationRuntimeManager
    {
        private static readonly Dictionary<string, Instance> Instances = new Dictionary<string, Instance>();

        /// <summary>The instance of that name (the same one again for the same name); an empty or missing name has none.</summary>
        public static IInstance CreateInterface(string instanceName)
        {
            if (string.IsNullOrEmpty(instanceName))
                throw new SimulationInitializationException(ERuntimeErrorCode.InstanceNotFound, "No simulation instance is named '" + instanceName + "'.");
            lock (Instances)
            {
                if (!Instances.TryGetValue(instanceName, out Instance instance))
                    Instances.Add(instanceName, instance = new Instance());
                return instance;
            }
        }
    }
}
