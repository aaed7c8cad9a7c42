/*
 * Provides an attached Stretch property for WPF ListViews that use a GridView. Once it is set, the
 * ListView's Loaded and SizeChanged events resize every column whose Width is not a non-negative
 * number (such as Auto, which is NaN). Those columns share equally the width left over by the
 * other columns. The list of such columns is found on the first resize and kept in the ListView's
 * Tag for later ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Component.BibleManager.Properties;

namespace Component.BibleManager.Forms
{
	class ListViewColumns : DependencyObject
	{
		/// <summary>
		/// Default true; every value passes through OnCoerceStretch, which is where the resize
		/// events get hooked.
		/// </summary>
		public static readonly DependencyProperty StretchProperty =
		   DependencyProperty.RegisterAttached("Stretch", typeof(bool), typeof(ListViewColumns),
		   new UIPropertyMetadata(true, null, OnCoerceStretch));

		public static bool GetStretch(DependencyObject obj)
		{
			return (bool)obj.GetValue(StretchProperty);
		}

		public static void SetStretch(DependencyObject obj, bool value)
		{
			obj.SetValue(StretchProperty, value);
		}

		public static object OnCoerceStretch(DependencyObject source, object value)
		{
			ListView lv = source as ListView;

			if (lv == null)
			{
				throw new ArgumentException(Resources.PropertyRestrictedToListViewsError);
			}

			lv.Loaded += lv_Loaded;
			lv.SizeChanged += lv_SizeChanged;

			return value;
		}

		private static void lv_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			ListView lv = sender as ListView;

			// Size changes before loading are skipped; lv_Loaded does the first pass.
			if (lv.IsLoaded)
			{
				SetColumnWidths(lv);
			}
		}

		private static void lv_Loaded(object sender, RoutedEventArgs e)
		{
			ListView lv = sender as ListView;

			// Initial setting.
			SetColumnWidths(lv);
		}

		private static void SetColumnWidths(ListView listView)
		{
			List<GridViewColumn> starCols = listView.Tag as List<GridViewColumn>;

			double takenWidth = 0;

			GridView gridView = listView.View as GridView;

			if (gridView != null)
			{
				if (starCols == null)
				{
					starCols = new List<GridViewColumn>();

					foreach (GridViewColumn gvc in gridView.Columns)
					{
						// The negated comparison makes NaN, the value of an Auto width, count as a
						// stretching column; a width of 0 or more is fixed.
						if (!(gvc.Width >= 0))
						{
							starCols.Add(gvc);
						}
						else
						{
							takenWidth += gvc.ActualWidth;
						}
					}
				}
				else
				{
					foreach (GridViewColumn gvc in gridView.Columns)
					{
						if (!starCols.Contains(gvc))
						{
							takenWidth += gvc.ActualWidth;
						}
					}
				}

				foreach (GridViewColumn gvc in starCols)
				{
					// Example: a ListView 500 wide with fixed columns of 100 and 80 and two
					// stretching columns gives (500-180)/2 = 160, and each is set to 150 after the
					// 10 taken off. A negative share leaves the widths as they are.
					double newWidth = (listView.ActualWidth - takenWidth) / starCols.Count;
					if (newWidth >= 0)
					{
						gvc.Width = newWidth-10;
					}
				}

				listView.Tag = starCols;
			}
		}

	}
}
