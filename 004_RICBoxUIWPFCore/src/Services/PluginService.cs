/*
 * Finds, starts and stops product and tool plugins, and publishes events that report how each load
 * is going. A load looks up a discovered plugin and checks that the host meets the plugin's
 * minimum version. It then starts the plugin through the plugin manager and wraps the instance in
 * a context. If any step fails, an instance that was already started is stopped, and the error is
 * rethrown as PluginLoadException with a message meant for the user. Settings-file loads build the
 * product config from the file header, load the plugin and then apply the file to it. Unloading
 * publishes an unloading event, stops the instance and disposes the context.
 */
using NLog;
using JaldeVia.Core.Events;
using JaldeVia.Core.IO;
using JaldeVia.Core.Plugins;
using JaldeVia.Core.Plugins.Events;
using RICBox.UI.WPF.Core.Plugins;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Grpc.Core;
using System.IO.Abstractions;
using JaldeVia.Core;

namespace RICBox.UI.WPF.Core.Services
{
    public class PluginService : IPluginService
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly IEventAgg _eventAggregator;
        private readonly JaldeVia.Core.IDispatcher _dispatcher;
        private readonly IPluginDiscovery _pluginDiscovery;
        private readonly IPluginManager _pluginManager;
        /// <summary>
        /// File existence checks and settings-file reads in this service go through this
        /// abstraction, not through System.IO directly.
        /// </summary>
        private readonly IFileSystem _fileSystem;

        /// <summary>
        /// Read from the assembly's file version attribute on every access. Without the attribute
        /// it is an empty Version (0.0), which counts as a development build below.
        /// </summary>
        private static Version RICBoxVersion
        {
            get
            {
                var attribute = typeof(PluginService).Assembly.GetCustomAttribute(typeof(AssemblyFileVersionAttribute)) as AssemblyFileVersionAttribute;
                return attribute != null ? new Version(attribute.Version) : new Version();
            }
        }

        internal static bool IsLocalDevelopmentVersion => RICBoxVersion.Revision <= 0;

        public PluginService(IEventAgg eventAggregator, JaldeVia.Core.IDispatcher dispatcher, IPluginDiscovery pluginDiscovery, 
            IPluginManager pluginManager, IFileSystem fileSystem)
        {
            _eventAggregator = eventAggregator;
            _dispatcher = dispatcher;
            _pluginDiscovery = pluginDiscovery;
            _pluginManager = pluginManager;
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Each load that gets past its argument checks publishes one start event, any number of
        /// progress messages, and exactly one complete event from its finally block.
        /// </summary>
        private void ReportInitStart()
        {
            _eventAggregator.Publish(new PluginInitStarted());
        }

        private void ReportInitComplete(bool success, Exception exception = null)
        {
            _eventAggregator.Publish(new PluginInitComplete() { Success = success, Exception = exception });
        }

        private void ReportInitProgress(string message)
        {
            _eventAggregator.Publish(new PluginInitProgress() { Message = message });
        }

        /// <summary>
        /// Picks the first discovered product plugin whose family matches the config's, ignoring
        /// case. A manifest's ProductFamily is used when it is set, and the ProductFamilies list is
        /// searched only when it is null, so a different non-null ProductFamily never matches
        /// through the list. Returns null when nothing matches.
        /// </summary>
        internal static PluginInfo GetPluginInfo(IReadOnlyList<PluginInfo> discoveredPlugins, ProductPluginConfig config)
        {
            return discoveredPlugins
                            .Where(x => x.IsProductPlugin)
                            .Where(x => x.Manifest is ProductManifest manifest
                            && (manifest.ProductFamily?.Equals(config.ProductFamily, StringComparison.OrdinalIgnoreCase) ?? manifest.ProductFamilies.Contains(config.ProductFamily, StringComparer.OrdinalIgnoreCase)))
                            .FirstOrDefault();
        }

        /// <summary>
        /// Tool plugins match by exact, case-sensitive Name. Unlike the product lookup, a miss
        /// throws here instead of returning null.
        /// </summary>
        private PluginInfo GetPluginInfo(ToolManifest manifest)
        {
           var pluginInfo = _pluginDiscovery.DiscoveredPlugins
                   .Where(x => x.IsToolPlugin)
                   .Where(x => x.Manifest is ToolManifest manifest2 && manifest2.Name == manifest.Name)
                   .FirstOrDefault();

            if (pluginInfo == null)
            {
                var message = $"Unable to locate plugin for {manifest.Name}. Is it installed?";
                _logger.Error(message);
                throw new PluginLoadException(message);
            }

            return pluginInfo;
        }

        private static void CheckMinimumRICBoxVersion(PluginInfo pluginInfo)
        {
            // Blocks only when the host is older than the manifest's minimum and is not a
            // development build.
            if ((RICBoxVersion < pluginInfo.Manifest.MinimumRICBoxVersion) 
                && !IsLocalDevelopmentVersion)
            {
                // Both load methods spot this error by a substring of this message and show it to
                // the user unchanged, so rewording it changes what they display.
                throw new PluginLoadException($"{pluginInfo.Name} requires RICBox version {pluginInfo.Manifest.MinimumRICBoxVersion} but the version is {RICBoxVersion}");
            }
        }

        /// <summary>
        /// Blank names, missing files and parse errors all surface as exceptions, never as null.
        /// </summary>
        private SettingsFile ParseSettingsFile(string filename)
        {
            if(string.IsNullOrWhiteSpace(filename))
            {
                throw new ArgumentNullException(nameof(filename));
            }

            // Checked before the try, so a missing file surfaces as FileNotFoundException rather
            // than being wrapped as a parse failure.
            if(!_fileSystem.File.Exists(filename))
            {
                throw new FileNotFoundException("Settings file not found", filename);
            }

            try
            {
                 return SettingsFile.Open(filename, _fileSystem);
            }
            catch(Exception ex)
            {
                _logger.Error(ex);
                // Any failure inside Open is logged and rewrapped, with the original kept as the
                // inner exception.
                throw new IOException($"Unable to parse settings file {filename}", ex);
            }
        }

        /// <summary>
        /// Loads a product plugin by specific product/part number/hardware revision
        /// </summary>
        /// <param name="config">plugin configuration</param>
        /// <returns>product plugin context</returns>
        /// <exception cref="ArgumentNullException">If config is null</exception>
        /// <exception cref="PluginLoadException">If product plugin can't be found or loaded</exception>
        public ProductPluginContext LoadProductPlugin(ProductPluginConfig config)
        {
            ArgumentNullException.ThrowIfNull(config, nameof(config));

            IProductPlugin? instance = null;
            Exception? exception = null;
            bool success = false;

            // Plugin progress is forwarded as init-progress events. Progress<T> posts each
            // callback to the synchronization context captured here, if there is one.
            var progress = new Progress<PluginProgress>(p =>
            {
                ReportInitProgress(p.Message);
            });

            try
            {
                ReportInitStart();

                // These throws happen inside the try, so a missing field still ends as
                // PluginLoadException with the generic message and a failed completion event.
                if (config.ProductFamily == null) throw new NullReferenceException(nameof(config.ProductFamily));
                if (config.PartNumber == null) throw new NullReferenceException(nameof(config.PartNumber));
                if (config.HardwareRevision == null) throw new NullReferenceException(nameof(config.HardwareRevision));

                ReportInitProgress($"Loading plugin {config.ProductFamily} ({config.PartNumber})");

                var plugin = GetPluginInfo(_pluginDiscovery.DiscoveredPlugins, config);

                if (plugin == null)
                {
                    var message = $"Unable to locate plugin for {config.ProductFamily} ({config.PartNumber}). Is it installed?";
                    _logger.Error(message);
                    throw new PluginLoadException(message);
                }

                _logger.Info($"Plugin info: {plugin.Name} ({plugin.FileVersion?.ProductVersion}) at {plugin.Filename}");

                CheckMinimumRICBoxVersion(plugin);

                // If the manifest has the part number but not the exact pair of part number and
                // hardware revision, the config's HardwareRevision is replaced with the one
                // HardwareRevisionComparer orders last. The caller's config object sees that
                // change. If the part number is absent too, the config is left as given and the
                // plugin is still started.
                if (plugin.Manifest is ProductManifest productManifest)
                {
                    var validProduct = productManifest.Products.Where(x => x.PartNumber.Equals(config.PartNumber, StringComparison.OrdinalIgnoreCase)
                                        && x.HardwareRevision.Equals(config.HardwareRevision, StringComparison.OrdinalIgnoreCase));

                    if (!validProduct.Any())
                    {
                        validProduct = productManifest.Products.Where(x => x.PartNumber.Equals(config.PartNumber, StringComparison.OrdinalIgnoreCase));
                        if (validProduct.Any())
                        {
                            config.HardwareRevision = validProduct.OrderBy(x => x.HardwareRevision, new HardwareRevisionComparer()).Select(x => x.HardwareRevision).Last();
                        }
                    }
                }

                // An instance that does not implement IProductPlugin becomes null here and is
                // reported as an instantiation failure.
                instance = _pluginManager.StartPlugin(plugin, config, progress) as IProductPlugin;

                if (instance == null)
                {
                    throw new PluginLoadException($"Error instantiating product plugin for {config}");
                }

                // Initialize runs before Refresh; if either one throws, the catch stops the
                // started instance.
                var ctx = new ProductPluginContext(config, instance, _dispatcher);
                ctx.Initialize();
                ctx.Refresh();

                // Set only after Initialize and Refresh, so a failure there is reported as one.
                success = true;

                if(ctx.DriverInfo is not null)
                {
                    _logger.Info("Plugin driver version: " + ctx.DriverInfo.DriverVersion);
                }

                return ctx;
            }
            catch (Exception ex)
            {
                // The completion event gets this raw exception, not the wrapped one thrown below.
                exception = ex;

                _logger.Debug(ex);

                // Default text for every failure, including a plugin that was not found; the
                // specific cause stays in the inner exception.
                var message = $"An unexpected problem occurred when loading the plugin ({config.ProductFamily ?? "Unknown"}). Please reinstall the plugin.\nIf the problem persists, please contact Elmerex support.";

                // A gRPC error one level down whose detail is exactly this string is reported as
                // an unsupported part number and hardware revision.
                if (ex.InnerException is RpcException rpcException && rpcException.Status.Detail == "ValueError('Register map could not be found')")
                {
                    message = $"{config.PartNumber} ({config.HardwareRevision}) is not supported by the driver used by this plugin. You may be attempting " + 
                              $"to use a variant that you are not authorized to use.\n" +
                              $"Please contact Elmerex support.";
                }
                else if (ex is PluginLoadException pluginException && pluginException.Message.Contains("requires RICBox version"))
                {
                    message = pluginException.Message;
                }

                // Set only once StartPlugin returned a product plugin, so failures before that
                // point have nothing to stop.
                if(instance != null)
                {
                    _pluginManager.StopPlugin(instance);
                }

                // The original error is kept as the inner exception, so it can still be inspected.
                throw new PluginLoadException(message, ex);
            }
            finally
            {
                ReportInitComplete(success, exception);
            }
        }


        /// <summary>
        /// Loads a product plugin based on the override part number/HW rev from the file 
        /// This is used in scenarios where a product may have been upgraded/downgraded to a new part number/hardware revision, but the settings should be maintained.
        /// In this scenario, we'd want to load the same core driver and UI, but the specific variant was overridden via SPT
        /// </summary>
        /// <param name="settingsFilename">file name</param>
        /// <returns>product plugin context</returns>
        public ProductPluginContext LoadProductPluginFromSettings(string settingsFilename)
        {
            // The file's own part number and hardware revision are passed as the overrides, so
            // this loads the variant recorded in the header.
            var filedata = ParseSettingsFile(settingsFilename);

            return LoadProductPluginFromSettings(settingsFilename, filedata.Header.PartNumber, filedata.Header.HardwareRevision);
        }

        public ProductPluginContext LoadProductPluginFromSettings(string settingsFilename, string partNumberOverride, string hardwareRevisionOverride)
        {
            // The product family always comes from the header; only the part number and hardware
            // revision can differ from the file.
            var filedata = ParseSettingsFile(settingsFilename);

            var config = new ProductPluginConfig()
            {
                ProductFamily = filedata.Header.ProductFamily,
                PartNumber = partNumberOverride,
                HardwareRevision = hardwareRevisionOverride
            };

            _logger.Info($"Loading settings from " + settingsFilename);
            _logger.Info($"Product Family: {config.ProductFamily}");
            _logger.Info($"Part Number: {config.PartNumber}");
            _logger.Info($"Hardware Rev: {config.HardwareRevision}");

            /* Load plugin */
            var pluginForSettingsFile = LoadProductPlugin(config);

            /* Load settings file for requested plugin type */
            try
            {
                // The file is applied to whatever plugin was loaded, even if LoadProductPlugin
                // replaced the hardware revision because the given pair was not in the manifest.
                pluginForSettingsFile.Product.LoadSettings(settingsFilename);
            }
            catch
            {
                // The caller never gets the context, so the started plugin is stopped here.
                _pluginManager.StopPlugin(pluginForSettingsFile.Instance);
                // Stop comes before dispose, the same order UnloadPlugin uses; the bare throw
                // keeps the original stack trace.
                pluginForSettingsFile.Dispose();
                throw;
            }

            // Set only after LoadSettings succeeds.
            pluginForSettingsFile.CurrentSettingsFilename = settingsFilename;

            return pluginForSettingsFile;
        }

        public ToolPluginContext LoadToolPlugin(ToolManifest manifest)
        {
            ArgumentNullException.ThrowIfNull(manifest, nameof(manifest));

            IToolPlugin? instance = null;
            Exception? exception = null;
            bool success = false;

            var progress = new Progress<PluginProgress>(p =>
            {
                ReportInitProgress(p.Message);
            });

            try
            {
                ReportInitStart();


                ReportInitProgress($"Loading {manifest.Name} plugin");

                // Throws PluginLoadException when no tool plugin matches, and the catch replaces
                // that message with the generic one.
                var plugin = GetPluginInfo(manifest);

                CheckMinimumRICBoxVersion(plugin);

                // Tool plugins are started with no config.
                instance = _pluginManager.StartPlugin(plugin, null, progress) as IToolPlugin;

                if (instance == null)
                {
                    throw new PluginLoadException("Error instantiating tool plugin for " + manifest.Name);
                }

                success = true;

                var ctx = new ToolPluginContext(instance);

                return ctx;
            }
            catch(Exception ex)
            {
                exception = ex;

                _logger.Debug(ex);

                var message = $"An unexpected problem occurred when loading the plugin ({manifest.Name}). Please reinstall the plugin.\nIf the problem persists, please contact Elmerex support.";

                // Unlike product loads, there is no gRPC special case here; only the version
                // message passes through unchanged.
                if (ex is PluginLoadException pluginException && pluginException.Message.Contains("requires RICBox version"))
                {
                    message = pluginException.Message;
                }

                if (instance != null)
                {
                    _pluginManager.StopPlugin(instance);
                }

                throw new PluginLoadException(message, ex);
            }
            finally
            {
                ReportInitComplete(success, exception);
            }
        }

        public bool CanSettingsFileBeLoadedInThisContext(string filename, ProductPluginContext ctx)
        {
            ArgumentNullException.ThrowIfNull(ctx, nameof(ctx));

            var fileData = ParseSettingsFile(filename);

            // All three header fields must equal the context's config, ignoring case. A null
            // header field or a null Config gives false, while an unreadable file throws from
            // ParseSettingsFile instead.
            if (ctx.Config != null &&
                   (fileData.Header.ProductFamily?.Equals(ctx.Config.ProductFamily, StringComparison.OrdinalIgnoreCase) ?? false) &&
                   (fileData.Header.PartNumber?.Equals(ctx.Config.PartNumber, StringComparison.OrdinalIgnoreCase) ?? false) &&
                   (fileData.Header.HardwareRevision?.Equals(ctx.Config.HardwareRevision, StringComparison.OrdinalIgnoreCase) ?? false))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unloads a loaded plugin
        /// </summary>
        /// <param name="ctx">Plugin context</param>
        public void UnloadPlugin(ProductPluginContext ctx)
        {
            var unloadingArgs = new PluginUnloading<ProductPluginContext, IProductPlugin> { Context = ctx };
            // The unloading event is published before the plugin is stopped and the context
            // disposed.
            _eventAggregator.Publish(unloadingArgs);

            _pluginManager.StopPlugin(ctx.Instance);

            ctx.Dispose();
        }

        public void UnloadPlugin(ToolPluginContext ctx)
        {
            // Same order as the product overload: publish, then stop, then dispose.
            var unloadingArgs = new PluginUnloading<ToolPluginContext, IToolPlugin> { Context = ctx };
            _eventAggregator.Publish(unloadingArgs);

            _pluginManager.StopPlugin(ctx.Instance);

            ctx.Dispose();
        }
    }
}
