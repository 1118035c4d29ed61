/*
 * Loads an assembly file and returns its concrete types that implement IPluginFactory, or an empty
 * sequence when the file cannot be loaded or scanned. An assembly already loaded from the same
 * path is reused; otherwise a PluginLoader loads it using the host's shared types. While the types
 * are read, a temporary handler lets the default load context find missing dependencies beside
 * this assembly.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using McMaster.NETCore.Plugins;

namespace JaldeVia.Core.Plugins
{
  public class PluginFactoryResolver : IPluginFactoryResolver
  {
    static PluginFactoryResolver()
    {
      _thisAssemblyDirectory = System.IO.Path.GetDirectoryName(typeof(PluginFactoryResolver).Assembly.Location);
    }

    public IEnumerable<Type> ResolveFactories(string assemblyFilename)
    {
      // Reuses an assembly already in the app domain whose Location equals the given path exactly.
      var assembly = GetAssemblyByFilename(assemblyFilename);

      if (assembly is null)
      {
        var loader = CreateLoader(assemblyFilename);
        if (loader == null)
          return Enumerable.Empty<Type>();

        // Each failure path disposes the loader and yields no types; only unexpected exceptions
        // are logged.
        try
        {
          assembly = loader.LoadDefaultAssembly();
        }
        catch (ReflectionTypeLoadException)
        {
          // There will often be one of these for each attempted load of a DLL
          // we're not intending to load.  This is okay.
          loader.Dispose();
          return Enumerable.Empty<Type>();
        }
        catch (BadImageFormatException)
        {
          // Again, "okay" - this is usually DLLs not intended to be loaded
          // but getting caught in our search filters.  Ignore.
          loader.Dispose();
          return Enumerable.Empty<Type>();
        }
        catch (Exception ex)
        {
          _logger.Error(ex);
          loader.Dispose();
          return Enumerable.Empty<Type>();
        }
      }
      return GetPluginFactoryTypes(assembly);
    }

    private static Assembly GetAssemblyByFilename(string assemblyFilename)
        => AppDomain.CurrentDomain.GetAssemblies()
            .Where(x => !x.IsDynamic)
            .FirstOrDefault(x => x.Location == assemblyFilename);

    private static PluginLoader CreateLoader(string assemblyFilename)
    {
      // A file that cannot be opened as a plugin gives null, which the caller turns into an empty
      // sequence.
      PluginLoader pluginLoader = null;
      try
      {
        // PreferSharedTypes makes the plugin use the host's copy of shared assemblies, so its
        // factory types implement the same IPluginFactory type the IsAssignableTo check compares
        // against.
        pluginLoader = PluginLoader.CreateFromAssemblyFile(assemblyFilename, config => config.PreferSharedTypes = true);
      }
      catch (Exception ex)
      {
        _logger.Debug(ex, "Unable to load " + System.IO.Path.GetFileName(assemblyFilename) + ". It may be incompatible with this version of RICBox.");
      }
      return pluginLoader;
    }

    private static IEnumerable<Type> GetPluginFactoryTypes(Assembly assembly)
    {
      try
      {
        AssemblyLoadContext.Default.Resolving += DefaultContext_Resolving;

        // GetTypes runs here inside the try, so its load failures are caught; the Where filters
        // run only when the caller enumerates, after the handler is removed.
        return assembly.GetTypes()
            .Where(t => t.IsAssignableTo(typeof(IPluginFactory)))
            .Where(t => !t.IsAbstract);
        // don't try to access any values on t after this
      }
      catch (TypeLoadException)
      {
        // These get thrown when we scan the Python plugin dlls for IPluginFactories
        return Enumerable.Empty<Type>();
      }
      catch (ReflectionTypeLoadException)
      {
        _logger.Error("Unable to load " + assembly.FullName + "; RICBox assemblies are incompatible");
        return Enumerable.Empty<Type>();
      }
      catch (Exception ex)
      {
        _logger.Error(ex);
        return Enumerable.Empty<Type>();
      }
      finally
      {
        AssemblyLoadContext.Default.Resolving -= DefaultContext_Resolving;
      }
    }

    private static Assembly DefaultContext_Resolving(AssemblyLoadContext ctx, AssemblyName assemblyName)
    {
      var filename = System.IO.Directory.EnumerateFiles(_thisAssemblyDirectory, assemblyName.FullName.Split(",")[0] + ".dll").FirstOrDefault();
      if (filename != null)
        return ctx.LoadFromAssemblyPath(filename);
      else
        return null;
    }

    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
    private static readonly string _thisAssemblyDirectory;
  }
}
