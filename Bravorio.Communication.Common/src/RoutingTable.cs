using System;
using System.Data;

namespace Bravorio.Communication.Common
{
    /// <summary>
    /// A client's routing table, sent with the RoutingTable command: each row names a device ID the
    /// client wants messages from, or maps an alias to the device ID that it stands for.
    /// </summary>
    public class RoutingTable : DataSet
    {
        public RoutingTable()
        {
            DataSetName = "RoutingTable";
        }

        public class RoutingTableDataTable : TypedTableBase<RoutingTableRow>
        {
            public RoutingTableDataTable()
            {
                TableName = "RoutingTable";
                Columns.Add("DeviceID", typeof(string));
                Columns.Add("Alias", typeof(string));
            }

            public RoutingTableRow AddRoutingTableRow(string deviceId, string alias)
            {
                RoutingTableRow row = (RoutingTableRow)NewRow();
                row.DeviceID = deviceId;
                row.Alias = alias;
                Rows.Add(row);
                return row;
            }

            protected override Type GetRowType()
            {
                return typeof(RoutingTableRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new RoutingTableRow(builder);
            }
        }

        public class RoutingTableRow : DataRow
        {
            internal RoutingTableRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string DeviceID
            {
                get { return (string)this["DeviceID"]; }
                set { this["DeviceID"] = value; }
            }

            public string Alias
            {
                get { return this["Alias"] as string; }
                set { this["Alias"] = value; }
            }
        }
    }
}
