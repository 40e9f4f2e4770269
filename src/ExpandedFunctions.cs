/*
 * Extension methods that walk the WPF visual tree through VisualTreeHelper. GetDepth counts
 * TreeViewItem ancestors by calling GetVisualParent again and again, and GetVisualParent climbs
 * parents while skipping elements of other types. FindChild searches descendants depth first and
 * checks each child before its own subtree.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Garlatix
{
    /// <summary>
    /// ビジュアルツリーの拡張関数
    /// </summary>
    public static class ExpandedFunctions
    {
        /// <summary>
        /// TreeViewItem の階層 (ルート項目は 0)
        /// </summary>
        public static int GetDepth(this TreeViewItem item)
        {
            int depth = 0;
            // Each step starts climbing from the ancestor just found, so containers between nested
            // items are not counted; an item under two nested items gives 2.
            for (var parent = item.GetVisualParent<TreeViewItem>(); parent != null; parent = parent.GetVisualParent<TreeViewItem>())
            {
                ++depth;
            }
            return depth;
        }

        /// <summary>
        /// 名前が childName で型が T の最初の子孫 (UserControl の中も探す)。なければ null
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // A match needs both type T and the name; a T with another name is not returned,
                // but its descendants are still searched below.
                if (child is T found && (child as FrameworkElement)?.Name == childName)
                {
                    return found;
                }
                // The whole subtree of child i is searched before child i+1, so the first match in
                // that depth-first order wins.
                var descendant = child.FindChild<T>(childName);
                if (descendant != null)
                {
                    return descendant;
                }
            }
            return null;
        }

        /// <summary>
        /// 型が T の一番近い親 (自身は含まない)。なければ null
        /// </summary>
        public static T GetVisualParent<T>(this DependencyObject child) where T : DependencyObject
        {
            // The climb starts at the parent, so the element itself is never returned; a null
            // child gives null.
            var parent = (child == null) ? null : VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }
    }
}
