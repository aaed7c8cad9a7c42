/*
 * Loads every DLL in a directory and instantiates each exported, non-abstract type that matches
 * the requested plugin type. Each type is created through its parameterless constructor under the
 * current UI culture and cast to IPluginInfo. The instances are returned sorted by LoadSequence
 * through PluginComparer.
 */
namespace Bible.Module.Common.Plugin
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Globalization;
  using System.IO;
  using System.Reflection;
  using System.Threading;

  /// <summary>
  /// Given a directory with a group of files, will load to memory any plugin found on the directory.
  /// </summary>
  public static class PluginLoader
  {
    /// <summary>
    /// Gets the ordered plugin collections.
    /// </summary>
    /// <param name="pluginType">Type of the plugin.</param>
    /// <param name="directory">The directory.</param>
    /// <returns></returns>
    public static Collection<IPluginInfo> GetOrderedPluginCollections(Type pluginType, string directory)
    {
      List<IPluginInfo> tempCollection = new List<IPluginInfo>();

      // A null plugin type yields an empty collection without reading the directory.
      if (pluginType == null)
      {
        return new Collection<IPluginInfo>();
      }

      try
      {
        string[] files = Directory.GetFiles(directory, "*.dll");
        foreach (string file in files)
        {
          try
          {
            // Any failure while loading this file or creating one of its instances is reported and
            // ends processing of this file only. Instances already added from it stay in the list.
            Assembly assembly = Assembly.LoadFrom(file);
            Type[] types = assembly.GetExportedTypes();

            foreach (Type type in types)
            {
              // ignore invalid types
              if (pluginType.IsInterface)
              {
                // For an interface, a candidate qualifies if it implements an interface with that
                // full name.
                if (type.GetInterface(pluginType.FullName) == null)
                {
                  continue;
                }
              }
              else
              {
                if (type.BaseType == null)
                {
                  continue;
                }

                // For a class, the candidate needs a nested type by that name or an immediate base
                // type with the same full name, so deeper subclasses are skipped.
                if (type.GetNestedType(pluginType.FullName) == null)
                {
                  if (!pluginType.FullName.Equals(type.BaseType.FullName))
                  {
                    continue;
                  }
                }
              }

              if (type.IsAbstract)
              {
                continue;
              }

              CultureInfo culture = Thread.CurrentThread.CurrentUICulture;

              tempCollection.Add((IPluginInfo)Activator.CreateInstance(type, BindingFlags.CreateInstance, null, null, culture));
            }
          }
          catch (System.Exception ex)
          {
            Bible.Common.Actions.MessengerInfoMessage.SendExceptionMessage("Plugin loader", ex);
          }
        }

        // List.Sort is not stable, so plugins with equal LoadSequence may come out in any order.
        tempCollection.Sort(new PluginComparer());

        Collection<IPluginInfo> result = new Collection<IPluginInfo>();
        foreach (IPluginInfo item in tempCollection)
        {
          result.Add(item);
        }

        return result;
      }
      catch (BadImageFormatException exp)
      {
        // Only BadImageFormatException is caught here. Other errors from listing the directory
        // reach the caller.
        Console.WriteLine(exp.ToString());
        return new Collection<IPluginInfo>();
      }
    }
  }
}
