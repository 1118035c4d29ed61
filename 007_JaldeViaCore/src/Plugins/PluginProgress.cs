/*
 * Immutable status message reported through IProgress while a plugin is being started.
 */
using System.Diagnostics.CodeAnalysis;

namespace JaldeVia.Core.Plugins
{
  [ExcludeFromCodeCoverage]
  public class PluginProgress
  {
    public string Message { get; }

    public PluginProgress(string message)
    {
      Message = message;
    }
  }
}
