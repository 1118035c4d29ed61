/*
 * Wraps a tool plugin and asks it, by the key in Constants, for its main screen; a failing plugin
 * call is logged and not passed on to the caller.
 */
using NLog;
using JaldeVia.Core.Plugins;
using Stylet;
using System;

namespace RICBox.UI.WPF.Core.Plugins
{
    public class ToolPluginContext : PluginContext<IToolPlugin>
    {
        private readonly static Logger _logger = LogManager.GetCurrentClassLogger();

        public static class Constants
        {
            public const string MainScreen = nameof(MainScreen);
        }

        public ToolPluginContext(IToolPlugin instance)
            : base(instance)
        {
        }

        /// <summary>
        /// Gets the main screen provided by the plugin
        /// </summary>
        public IScreen? GetMainScreen()
        {
            try
            {
                if (Instance.Get(Constants.MainScreen) is IScreen screen)
                {
                    return screen;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error occurred getting the main screen from the plugin");
            }

            // Null covers both a thrown error and an answer that is not an IScreen.
            return null;
        }
    }
}
