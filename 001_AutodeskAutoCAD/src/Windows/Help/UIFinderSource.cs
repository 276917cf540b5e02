/*
 * Searches a WPF visual tree depth-first for elements whose DataContext is of type T and passes an
 * optional predicate. One overload stops at the first hit and the other collects every hit into a
 * caller-supplied list. Subclasses implement FindMe to resolve a topic string to a UIFinderItem.
 */
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Windows;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Windows.Help
{
  /// <summary>
  /// UI finder source can be implemented by anyone and
  /// used to extend the ability of the UI finder by
  /// allowing providers to locate their matching
  /// help topic(s)
  /// </summary>
  abstract class UIFinderSource
  {
    internal static FrameworkElement FindDataContext<T>(
      DependencyObject parent, 
      Predicate<T> match = null) where T : class
    {
      FrameworkElement fe = parent as FrameworkElement;
      // The element is tested before its children, so a matching parent wins over matching
      // descendants.
      if (fe != null && fe.DataContext is T)
      {
        if (match == null || match(fe.DataContext as T))
        {
          return fe;
        }
      }
      int count = VisualTreeHelper.GetChildrenCount(parent);
      // Children are visited in index order, and the first non-null result ends the whole search.
      for (int i = 0; i < count; i++)
      {
        FrameworkElement fe2 = FindDataContext<T>(VisualTreeHelper.GetChild(parent, i), match);
        if (fe2 != null)
          return fe2;
      }
      return null;
    }

    internal static void FindDataContext<T>(
      DependencyObject parent,
      IList<FrameworkElement> items, 
      Predicate<T> match = null) where T : class
    {
      FrameworkElement fe = parent as FrameworkElement;
      if (fe != null && fe.DataContext is T)
      {
        if (match == null || match(fe.DataContext as T))
        {
          items.Add(fe);
          // Returning here means matches nested under an element that was already added are never
          // collected.
          return;
        }
      }
      int count = VisualTreeHelper.GetChildrenCount(parent);
      for (int i = 0; i < count; i++)
      {
        FindDataContext<T>(VisualTreeHelper.GetChild(parent, i), items,match);
      }
    }

    internal abstract UIFinderItem FindMe(string sTopic, bool bTopic);
  }
}
