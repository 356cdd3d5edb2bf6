// Stands in for DevExpress.XtraTab: a tab control whose pages can be hidden and shown again.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraTab
{
    public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);

    /// <summary>
    /// In this stub the arguments carry only the new page. In DevExpress they also give the
    /// previously selected page as PrevPage.
    /// </summary>
    public class TabPageChangedEventArgs : EventArgs
    {
        public TabPageChangedEventArgs(XtraTabPage page)
        {
            Page = page;
        }

        public XtraTabPage Page { get; }
    }

    public class XtraTabPage : TabPage
    {
        private bool mPageVisible = true;
        internal XtraTabControl mTabControl;

        /// <summary>
        /// A hidden page keeps its place in TabPages but leaves the tab strip.
        /// </summary>
        public bool PageVisible
        {
            get { return mPageVisible; }
            set
            {
                if (mPageVisible != value)
                {
                    mPageVisible = value;
                    if (mTabControl != null)
                    {
                        mTabControl.UpdatePage(this);
                    }
                }
            }
        }
    }

    public class XtraTabPageCollection : Collection<XtraTabPage>
    {
        private readonly XtraTabControl mOwner;

        internal XtraTabPageCollection(XtraTabControl owner)
        {
            mOwner = owner;
        }

        public void AddRange(XtraTabPage[] pages)
        {
            foreach (var page in pages)
            {
                Add(page);
            }
        }

        /// <summary>
        /// In this stub only insertion reaches the shown tabs: removing, replacing or clearing
        /// pages in TabPages leaves their tabs on the strip. In DevExpress, a page removed from
        /// TabPages leaves the control.
        /// </summary>
        protected override void InsertItem(int index, XtraTabPage page)
        {
            base.InsertItem(index, page);
            page.mTabControl = mOwner;
            if (page.PageVisible)
            {
                mOwner.UpdatePage(page);
            }
        }
    }

    public class XtraTabControl : TabControl, ISupportInitialize
    {
        public XtraTabControl()
        {
            TabPages = new XtraTabPageCollection(this);
        }

        /// <summary>
        /// All pages, the hidden ones included.
        /// </summary>
        public new XtraTabPageCollection TabPages { get; }

        public XtraTabPage SelectedTabPage
        {
            get { return SelectedTab as XtraTabPage; }
            set { SelectedTab = value; }
        }

        public event TabPageChangedEventHandler SelectedPageChanged;

        public void BeginInit() { }

        public void EndInit() { }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            SelectedPageChanged?.Invoke(this, new TabPageChangedEventArgs(SelectedTabPage));
        }

        internal void UpdatePage(XtraTabPage page)
        {
            if (page.PageVisible)
            {
                // The tab goes back after the visible pages that come before it in TabPages.
                base.TabPages.Insert(TabPages.Take(TabPages.IndexOf(page)).Count(x => x.PageVisible), page);
            }
            else
            {
                base.TabPages.Remove(page);
            }
        }
    }
}
