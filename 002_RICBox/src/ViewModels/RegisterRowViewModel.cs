/*
 * Holds one grid row's cells together with its starting offset, its index, and a visibility flag
 * that the compact register view clears. Memory name, device id and product context come down from
 * the parent memory page.
 */
using Stylet;
using RICBox.UI.WPF.Core.Plugins;
using System;

namespace RICBox.ViewModels
{
    public class RegisterRowViewModel : Conductor<RegisterCellViewModel>.Collection.AllActive, IHaveProductContext
    {
        public ProductPluginContext Context => this.Parent.As<IHaveProductContext>().Context;

        public int RowOffset { get; set; }
        public int Index { get; set; }
        public string MemoryName => this.Parent.As<RegisterMemoryViewModel>().MemoryName;

        public string DeviceId => this.Parent.As<RegisterMemoryViewModel>()?.DeviceId;


        private bool _isVisible = true;

        public bool IsVisible
        {
            get => _isVisible;
            set => SetAndNotify( ref _isVisible, value );
        }
    }
}
