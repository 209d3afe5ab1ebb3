// Stand-in for Syncfusion.TreeView.Engine (Syncfusion.SfTreeView.XForms): the tree's nodes. The app fills
// children on demand with PopulateChildNodes and opens a node with IsExpanded.
using System;
using System.Collections;
using System.Collections.ObjectModel;

namespace Syncfusion.TreeView.Engine
{
    public enum AutoExpandMode
    {
        None,
        AllNodesExpanded
    }

    public class TreeViewNodeCollection : ObservableCollection<TreeViewNode>
    {
    }

    public class TreeViewNode
    {
        bool expanded;

        public object Content { get; set; }
        public TreeViewNodeCollection ChildNodes { get; } = new TreeViewNodeCollection();
        public bool HasChildNodes => ChildNodes.Count > 0;
        public bool ShowExpanderAnimation { get; set; }

        public bool IsExpanded
        {
            get => expanded;
            set
            {
                expanded = value;
                Changed?.Invoke(false);
            }
        }

        public void PopulateChildNodes(IEnumerable childItems)
        {
            ChildNodes.Clear();
            foreach (var item in childItems)
                ChildNodes.Add(new TreeViewNode { Content = item, ParentNode = this });
            Changed?.Invoke(true);
        }

        internal TreeViewNode ParentNode;

        // The node's view listens here (true: the children changed).
        internal Action<bool> Changed;
    }
}
