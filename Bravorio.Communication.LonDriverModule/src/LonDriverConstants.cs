/*
 * Holds a flags enum whose nonzero values are separate bits, so they can be combined.
 */
using System;

namespace Bravorio.Communication.LonDriverModule
{

	class LonDriverConstants
	{
		[Flags]
		public enum CompletionType
		{
			NoCompletionMsg = 0x00,
			MsgSucceeds = 0x10,
			MsgFails = 0x20
		};

	}

}
