/*
 * Serializable USB board settings, a card address and a connected flag, stored as a
 * comma-separated string and read back from one.
 */
using System;
using System.Globalization;

using Bravorio.Communication.CommService.Contracts;

namespace Bravorio.Communication.CommService.Contracts
{
	[Serializable]
	public class UsbBoardConfigData
	{

		private string mCardAddress;
		private bool mIsCardConnected;

		public UsbBoardConfigData()
		{
		}

		public UsbBoardConfigData(string cardAddress, bool isConnected)
		{
			mCardAddress = cardAddress;
			mIsCardConnected = isConnected;
		}

		public string CardAddress
		{
			get
			{
				return mCardAddress;
			}
			set
			{
				mCardAddress = value;
			}
		}

		public bool IsCardConnected
		{
			get
			{
				return mIsCardConnected;
			}
			set
			{
				mIsCardConnected = value;
			}
		}

		public string GetDataString()
		{
			// For example, address "A1" with connected true gives "A1,True". An address containing
			// a comma would not read back correctly.
			return string.Format(CultureInfo.InvariantCulture, "{0},{1}", mCardAddress, mIsCardConnected.ToString());
		}

		public void SetDataFromString(string data)
		{
			string[] settings = data.Split(',');
			mCardAddress = settings[0];
			// A second field that is not "True" or "False" (case-insensitive) sets the flag to
			// false. Input with no comma throws at settings[1].
			bool.TryParse(settings[1], out mIsCardConnected);
		}

	}
}
