/*
 * Extends the shared base device with LON addressing: a subnet and node pair, plus a neuron ID
 * held both as text and as bytes.
 */
using Bravorio.Communication.CommService.Contracts;

namespace Bravorio.Communication.LonDriverModule
{
	public class LonDevice : BaseDevice
	{
		#region constructors

		public LonDevice(string id, string name, ConnectionType connectionType) : base(id,name,connectionType)
		{
		}

		#endregion

		#region subnet

		public byte Subnet { get; set; }

		#endregion

		#region node

		public byte Node { get; set; }

		#endregion

		#region neuronId

		public string NeuronString { get; set; }

		#endregion

		#region neuronId

		/// <summary>
		/// The send paths copy exactly six bytes from this array, so it must hold at least six.
		/// </summary>
		public byte[] NeuronID { get; set; }

		#endregion

	}

}
