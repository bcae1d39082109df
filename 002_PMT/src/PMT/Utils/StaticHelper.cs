/*
 * Extension helpers for walking WPF trees and for sorting and editing DataGrid rows backed by an
 * ObservableCollection. The DataGrid handlers take over column-header sorting: they reorder the
 * backing collection in place through Sort and keep each column's sort arrow in step. Arrows are
 * also cleared after a cell edit. Exceptions inside these handlers are swallowed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NORDATIX
{
    public static class StaticHelper
    {
        /// <summary>
        /// Depth-first search of the visual tree. Each child is tested before its own descendants
        /// and before later siblings, and the first match is returned. depObj itself is never
        /// tested, and null is returned when nothing matches.
        /// </summary>
        public static T GetChildOfType<T>(this DependencyObject depObj) where T : DependencyObject
        {
            if (depObj == null) return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                var result = (child as T) ?? GetChildOfType<T>(child);
                if (result != null) return result;
            }
            return null;
        }


        /// <summary>
        /// Breadth-first, lazy walk of the logical tree that yields every descendant of type T,
        /// excluding parent. Because this is an iterator, the null check runs only when enumeration
        /// starts, not at the call.
        /// </summary>
        public static IEnumerable<T> FindLogicalChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) throw new ArgumentNullException("parent");

            var queue = new Queue<DependencyObject>(new[] { parent });
            while (queue.Any())
            {
                var reference = queue.Dequeue();
                var children = LogicalTreeHelper.GetChildren(reference).OfType<DependencyObject>(); // some might not be DependencyObjects!
                foreach (var child in children)
                {
                    var result = child as T;
                    if (result != null) yield return result;
                    queue.Enqueue(child);
                }
            }
        }

        /// <summary>
        /// Replaces the contents with a sorted copy. Clear raises a Reset notification followed by
        /// one Add per item, so bound views refresh. OrderBy is stable, so items with equal keys
        /// keep their previous relative order.
        /// </summary>
        public static void Sort<TSource, TKey>(this ObservableCollection<TSource> source, Func<TSource, TKey> keySelector, bool isAscending)
        {
            if (isAscending)
            {
                var sortedList = source.OrderBy(keySelector).ToList();
                source.Clear();
                foreach (var sortedItem in sortedList)
                {
                    source.Add(sortedItem);
                }
            }
            else {
                var sortedList = source.OrderByDescending(keySelector).ToList();
                source.Clear();
                foreach (var sortedItem in sortedList)
                {
                    source.Add(sortedItem);
                }
            }
        }

        public static void DataGridSorter<T>(this DataGrid grid, object sender, DataGridSortingEventArgs e, ObservableCollection<T> itemsSource) {
            e.Handled = true;
            try {
                // Unsorted or descending columns become ascending and ascending columns become
                // descending, so repeated clicks alternate. Setting Handled above stops the grid's
                // own sort.
                if (e.Column.SortDirection == null || e.Column.SortDirection == System.ComponentModel.ListSortDirection.Descending)
                {
                    // The key is read by reflection from the property named by SortMemberPath. If
                    // no such property exists the call throws, and the catch clears every column's
                    // arrow.
                    itemsSource.Sort(t => t.GetType().GetProperty(e.Column.SortMemberPath).GetValue(t), true);

                    e.Column.SortDirection = System.ComponentModel.ListSortDirection.Ascending;
                }
                else
                {
                    itemsSource.Sort(t => t.GetType().GetProperty(e.Column.SortMemberPath).GetValue(t), false);
                    e.Column.SortDirection = System.ComponentModel.ListSortDirection.Descending;
                }
                // Only the clicked column keeps an arrow, matching the single key the collection
                // is now ordered by.
                foreach (DataGridColumn col in ((DataGrid)sender).Columns)
                {
                    if (col.SortMemberPath != e.Column.SortMemberPath)
                    {
                        col.SortDirection = null;
                    }
                }
            }
            catch
            {
                try {
                    foreach (DataGridColumn col in ((DataGrid)sender).Columns)
                    {
                        col.SortDirection = null;
                    }
                }
                catch { }
            }
        }


        public static void DataGridClearSortMarks(this DataGrid grid, object sender, DataGridCellEditEndingEventArgs e)
        {

         
            try {
                foreach (DataGridColumn col in ((DataGrid)sender).Columns)
                {
                    col.SortDirection = null;
                }
            }
            catch { }
        }

        public static void DataGridDeleteSelectedRow<T>(this CustomDataGrid grid, ObservableCollection<T> itemsSource)
        {
            try {
                // Nothing is removed while the grid reports that a new row is being added.
                if (grid.IsAddingNewItem)
                {
                    return;
                }
                var selectedItem = (T)(grid.SelectedItem);
                if (itemsSource.Count > 0)
                {
                    itemsSource.Remove(selectedItem);
                }
            }
            catch { }
        }
    }
}
