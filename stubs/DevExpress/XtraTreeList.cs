// Stands in for DevExpress.XtraTreeList with its Columns and Nodes namespaces: a tree list that shows a
// virtual tree (TreeList.IVirtualTreeListData) as indented rows of a details list view.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public class VirtualTreeGetChildNodesInfo
    {
        internal VirtualTreeGetChildNodesInfo(object node)
        {
            Node = node;
        }

        public object Node { get; }
        public IList Children { get; set; }
    }

    public class VirtualTreeGetCellValueInfo
    {
        internal VirtualTreeGetCellValueInfo(object node, TreeListColumn column)
        {
            Node = node;
            Column = column;
        }

        public object Node { get; }
        public TreeListColumn Column { get; }
        public object CellData { get; set; }
    }

    public class VirtualTreeSetCellValueInfo
    {
    }

    public class GetStateImageEventArgs : EventArgs
    {
        internal GetStateImageEventArgs(TreeListNode node)
        {
            Node = node;
        }

        public TreeListNode Node { get; }
        public int NodeImageIndex { get; set; } = -1;
    }

    public class GetSelectImageEventArgs : GetStateImageEventArgs
    {
        internal GetSelectImageEventArgs(TreeListNode node) : base(node)
        {
        }
    }

    public class TreeListOptionsBehavior
    {
        public bool PopulateServiceColumns { get; set; }
    }

    public class TreeListOptionsSelection
    {
        public bool MultiSelect { get; set; }
    }

    /// <summary>
    /// Its data source is the root of a virtual tree: the root's children are the top nodes. Each node's
    /// children and cells come from the node's own object where that is virtual tree data, otherwise from
    /// the root. Rows show the visible columns by VisibleIndex, siblings are sorted by the columns with a
    /// sort order, and a double click opens or closes a node. The state and select images stand side by
    /// side before the first cell.
    /// </summary>
    public class TreeList : ListView, ISupportInitialize
    {
        public interface IVirtualTreeListData
        {
            void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info);
            void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info);
            /// <summary>
            /// This stub never calls VirtualTreeSetCellValue and has no cell editing, so AllowEdit
            /// and ReadOnly have no effect. DevExpress calls this method when a cell's value is
            /// edited.
            /// </summary>
            void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info);
        }

        private readonly ImageList mNodeImages = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(32, 16) };
        private List<TreeListNode> mNodes = new List<TreeListNode>();
        private object mDataSource;
        private bool mUpdating;

        public TreeList()
        {
            View = View.Details;
            FullRowSelect = true;
            HideSelection = false;
            MultiSelect = false;
            SmallImageList = mNodeImages;
        }

        public new List<TreeListColumn> Columns { get; } = new List<TreeListColumn>();
        public Rectangle CustomizationFormBounds { get; set; }
        public string KeyFieldName { get; set; }
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public object SelectImageList { get; set; }
        public new object StateImageList { get; set; }

        public event EventHandler SelectionChanged;
        public event EventHandler<GetSelectImageEventArgs> GetSelectImage;
        public event EventHandler<GetStateImageEventArgs> GetStateImage;

        public object DataSource
        {
            get { return mDataSource; }
            set { mDataSource = value; RefreshDataSource(); }
        }

        public int AllNodesCount
        {
            get { return AllNodes(mNodes).Count(); }
        }

        /// <summary>
        /// The selected nodes in row order.
        /// </summary>
        public List<TreeListNode> Selection
        {
            get { return SelectedItems.Cast<ListViewItem>().Select(x => (TreeListNode)x.Tag).ToList(); }
        }

        public TreeListNode GetNodeByVisibleIndex(int index)
        {
            return index >= 0 && index < Items.Count ? (TreeListNode)Items[index].Tag : null;
        }

        public void BeginInit() { }

        public void EndInit()
        {
            RefreshDataSource();
        }

        /// <summary>
        /// Reads the tree again; nodes whose objects were open or selected stay so.
        /// </summary>
        public void RefreshDataSource()
        {
            MultiSelect = OptionsSelection.MultiSelect;
            var expanded = new HashSet<object>(AllNodes(mNodes).Where(x => x.Expanded).Select(x => x.mData));
            mNodes = mDataSource is IVirtualTreeListData ? LoadNodes(mDataSource, 0, expanded) : new List<TreeListNode>();
            RefreshRows();
        }

        private static IEnumerable<TreeListNode> AllNodes(List<TreeListNode> nodes)
        {
            return nodes.SelectMany(x => new[] { x }.Concat(AllNodes(x.mNodes)));
        }

        private IVirtualTreeListData DataOf(object node)
        {
            return node as IVirtualTreeListData ?? (IVirtualTreeListData)mDataSource;
        }

        /// <summary>
        /// This stub asks for the children of every node, down the whole tree, each time the data
        /// is read. DevExpress virtual mode asks for a node's children only when they are needed,
        /// such as when the node is expanded.
        /// </summary>
        private List<TreeListNode> LoadNodes(object data, int level, HashSet<object> expanded)
        {
            var info = new VirtualTreeGetChildNodesInfo(data);
            DataOf(data).VirtualTreeGetChildNodes(info);
            var nodes = new List<TreeListNode>();
            foreach (object child in info.Children ?? new object[0])
            {
                var node = new TreeListNode(this, child, level);
                node.mNodes.AddRange(LoadNodes(child, level + 1, expanded));
                node.mExpanded = expanded.Contains(child);
                nodes.Add(node);
            }
            nodes.Sort(CompareNodes);
            return nodes;
        }

        private int CompareNodes(TreeListNode a, TreeListNode b)
        {
            foreach (var column in Columns.Where(x => x.SortOrder != SortOrder.None))
            {
                object x = GetCellValue(a, column), y = GetCellValue(b, column);
                // Values of one type compare as such; mixed ones, like a number and an empty text, as text.
                int result = x is IComparable && x.GetType() == y?.GetType()
                    ? ((IComparable)x).CompareTo(y)
                    : string.Compare(Convert.ToString(x), Convert.ToString(y), StringComparison.CurrentCulture);
                if (result != 0)
                {
                    return column.SortOrder == SortOrder.Ascending ? result : -result;
                }
            }
            return 0;
        }

        internal object GetCellValue(TreeListNode node, TreeListColumn column)
        {
            var info = new VirtualTreeGetCellValueInfo(node.mData, column);
            DataOf(node.mData).VirtualTreeGetCellValue(info);
            return info.CellData;
        }

        /// <summary>
        /// Shows the rows of the open part of the tree again, keeping the selected ones selected.
        /// </summary>
        internal void RefreshRows()
        {
            var selected = new HashSet<object>(Selection.Select(x => x.mData));
            var columns = Columns.Where(x => x.Visible).OrderBy(x => x.VisibleIndex).ToList();
            mUpdating = true;
            BeginUpdate();
            // In this stub the header columns are rebuilt only when the number of visible columns
            // changes. A new caption or width, or a swap of columns at an equal count, keeps the
            // old headers, whereas DevExpress shows such changes.
            if (base.Columns.Count != columns.Count)
            {
                base.Columns.Clear();
                columns.ForEach(x => base.Columns.Add(x.Caption, x.Width));
            }
            foreach (ListViewItem item in Items)
            {
                ((TreeListNode)item.Tag).mItem = null;
            }
            Items.Clear();
            AddRows(mNodes, columns, selected);
            EndUpdate();
            mUpdating = false;
        }

        private void AddRows(List<TreeListNode> nodes, List<TreeListColumn> columns, HashSet<object> selected)
        {
            foreach (var node in nodes)
            {
                var cells = columns.Select(x => Convert.ToString(GetCellValue(node, x))).ToArray();
                node.mItem = new ListViewItem(cells) { Tag = node, IndentCount = node.mLevel, ImageKey = NodeImageKey(node) };
                Items.Add(node.mItem);
                node.mItem.Selected = selected.Contains(node.mData);
                if (node.mExpanded)
                {
                    AddRows(node.mNodes, columns, selected);
                }
            }
        }

        private string NodeImageKey(TreeListNode node)
        {
            var state = new GetStateImageEventArgs(node);
            GetStateImage?.Invoke(this, state);
            var select = new GetSelectImageEventArgs(node);
            GetSelectImage?.Invoke(this, select);
            string key = state.NodeImageIndex + "/" + select.NodeImageIndex;
            if (!mNodeImages.Images.ContainsKey(key))
            {
                var bitmap = new Bitmap(32, 16);
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    DrawImage(graphics, StateImageList, state.NodeImageIndex, 0);
                    DrawImage(graphics, SelectImageList, select.NodeImageIndex, 16);
                }
                mNodeImages.Images.Add(key, bitmap);
            }
            return key;
        }

        private static void DrawImage(Graphics graphics, object images, int index, int x)
        {
            var list = images as ImageList;
            if (list != null && index >= 0 && index < list.Images.Count)
            {
                graphics.DrawImage(list.Images[index], x, 0, 16, 16);
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (!mUpdating)
            {
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void OnItemActivate(EventArgs e)
        {
            base.OnItemActivate(e);
            var node = FocusedItem?.Tag as TreeListNode;
            if (node != null && node.HasChildren)
            {
                node.Expanded = !node.Expanded;
            }
        }
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumn
    {
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public string Name { get; set; }
        public int Width { get; set; }
        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
        public SortOrder SortOrder { get; set; }
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; }
    }

    public class TreeListOptionsColumn
    {
        public bool AllowEdit { get; set; }
        public bool ReadOnly { get; set; }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode
    {
        private readonly TreeList mTreeList;
        internal readonly object mData;
        internal readonly int mLevel;
        internal readonly List<TreeListNode> mNodes = new List<TreeListNode>();
        internal bool mExpanded;
        internal ListViewItem mItem;

        internal TreeListNode(TreeList treeList, object data, int level)
        {
            mTreeList = treeList;
            mData = data;
            mLevel = level;
        }

        public bool HasChildren
        {
            get { return mNodes.Count > 0; }
        }

        public bool Expanded
        {
            get { return mExpanded; }
            set
            {
                if (mExpanded != value)
                {
                    mExpanded = value;
                    mTreeList.RefreshRows();
                }
            }
        }

        /// <summary>
        /// Only a node in a shown row can be selected.
        /// </summary>
        public bool Selected
        {
            get { return mItem != null && mItem.Selected; }
            set
            {
                if (mItem != null)
                {
                    mItem.Selected = value;
                }
            }
        }

        /// <summary>
        /// The cell of the column with this field name.
        /// </summary>
        public object GetValue(string fieldName)
        {
            var column = mTreeList.Columns.Find(x => x.FieldName == fieldName);
            return column == null ? null : mTreeList.GetCellValue(this, column);
        }
    }
}
