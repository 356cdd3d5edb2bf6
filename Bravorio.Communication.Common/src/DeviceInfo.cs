/*
 * Defines a typed DataSet table with a string DeviceID and Info per row. The service reads it from
 * the XML of a GetConnectedDevicesAnswer message.
 */
using System;
using System.Data;

namespace Bravorio.Communication.Common
{
    /// <summary>
    /// The device list a client sends in GetConnectedDevicesAnswer: one row per device ID with a
    /// line of text about it, written and read as XML.
    /// </summary>
    public class DeviceInfo : DataSet
    {
        public DeviceInfo()
        {
            DataSetName = "DeviceInfo";
        }

        public class DeviceInfoDataTable : TypedTableBase<DeviceInfoRow>
        {
            public DeviceInfoDataTable()
            {
                TableName = "DeviceInfo";
                Columns.Add("DeviceID", typeof(string));
                Columns.Add("Info", typeof(string));
            }

            public DeviceInfoRow AddDeviceInfoRow(string deviceId, string info)
            {
                // The cast works because NewRowFromBuilder makes NewRow create DeviceInfoRow
                // objects.
                DeviceInfoRow row = (DeviceInfoRow)NewRow();
                row.DeviceID = deviceId;
                row.Info = info;
                Rows.Add(row);
                return row;
            }

            protected override Type GetRowType()
            {
                return typeof(DeviceInfoRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DeviceInfoRow(builder);
            }
        }

        public class DeviceInfoRow : DataRow
        {
            internal DeviceInfoRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string DeviceID
            {
                // A missing DeviceID is DBNull, and the cast to string throws on it.
                get { return (string)this["DeviceID"]; }
                set { this["DeviceID"] = value; }
            }

            public string Info
            {
                // A missing Info is DBNull, and the "as" cast turns it into null instead of
                // throwing.
                get { return this["Info"] as string; }
                set { this["Info"] = value; }
            }
        }
    }
}
