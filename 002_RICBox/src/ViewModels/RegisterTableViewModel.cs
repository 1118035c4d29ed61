/*
 * Builds the Registers tab on first activation. A product with device ids gets one nested tab
 * group per device, each holding that device's memory pages. Otherwise the memory pages of the
 * device returned for a null id are added directly. A device with no memory names gets a single
 * Default page, and the first page is then activated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Stylet;
using RICBox.UI.WPF.Core.Plugins;

namespace RICBox.ViewModels
{
    public class RegisterTableViewModel : Conductor<IScreen>.Collection.OneActive, IHaveProductContext
    {
        private readonly Func<McmRegisterTableViewModel> _mcmRegisterTableFunc;
        private readonly Func<RegisterMemoryViewModel> _registerMemoryFunc;

        protected override void OnInitialActivate()
        {
            base.OnInitialActivate();
            var items = new List<IScreen>();
            if ( this.Context.Product.DeviceIds.Any() )
                items.AddRange( this.CreateMcmMemoryPages() );
            else
                items.AddRange( this.CreateRegisterMemoryPages() );
            this.Items.AddRange( items );
            // Ensures at least one page exists before the first item is activated.
            if ( !this.Items.Any() ) this.Items.Add( this.CreateDefaultPage() );
            this.ActivateItem( this.Items.FirstOrDefault() );
        }

        public RegisterTableViewModel( Func<McmRegisterTableViewModel> mcmRegisterTableFunc, Func<RegisterMemoryViewModel> registerMemoryFunc )
        {
            _mcmRegisterTableFunc = mcmRegisterTableFunc;
            _registerMemoryFunc = registerMemoryFunc;
            // The tab title comes from the sidebar's shared constant.
            DisplayName = ProductContainerSideBarViewModel.RegistersTabName;
        }

        private List<McmRegisterTableViewModel> CreateMcmMemoryPages() =>
            Context.Product.DeviceIds.Select( deviceId =>
            {
                var viewModel = _mcmRegisterTableFunc();
                viewModel.DisplayName = deviceId;
                // Each device group receives the memory pages of its own device id.
                viewModel.Items.AddRange( CreateRegisterMemoryPages( deviceId ).ToList() );
                return viewModel;
            } ).ToList();

        private List<RegisterMemoryViewModel> CreateRegisterMemoryPages( string deviceId = null )
        {
            // A null deviceId is passed straight to GetDevice when the product has no device ids.
            var device = this.Context.Product.GetDevice( deviceId );
            if( device.VirtualMemory.MemoryNames.Any() )
            { 
                return device.VirtualMemory.MemoryNames.Select( memoryName =>
                {
                    var memoryViewModel = _registerMemoryFunc();
                    memoryViewModel.DisplayName = memoryName;
                    // Each page gets the memory name as both its title and its MemoryName, plus
                    // the device id it later uses to look up its device, memory size and diffs.
                    memoryViewModel.MemoryName = memoryName;
                    memoryViewModel.DeviceId = deviceId;
                    return memoryViewModel;
                } ).ToList();
            }
            return new()
            {
                this.CreateDefaultPage( deviceId )
            };
        }

        private RegisterMemoryViewModel CreateDefaultPage( string deviceId = null )
        {
            // The Default page leaves MemoryName unset, so the memory lookups it makes on
            // activation use a null name.
            var memoryViewModel = _registerMemoryFunc();
            memoryViewModel.DisplayName = "Default";
            memoryViewModel.DeviceId = deviceId;
            return memoryViewModel;
        }

        public ProductPluginContext Context => this.Parent.As<IHaveProductContext>().Context;
    }
}
