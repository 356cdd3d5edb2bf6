/*
 * Holds a device's neuron string with its subnet and node numbers; all three stay publicly
 * settable after construction.
 */
using System;

namespace Bravorio.Communication.Common
{
    public class LonDevice
    {
        public String NeuronString { get; set; }
        public int Subnet { get; set; }
        public int Node { get; set; }

        /// <summary>
        /// Stores each argument exactly as given, with no null or range checks.
        /// </summary>
        public LonDevice(string neuronString, int subnet, int node)
        {
            NeuronString = neuronString;
            Subnet = subnet;
            Node = node;
        }
    }
}
