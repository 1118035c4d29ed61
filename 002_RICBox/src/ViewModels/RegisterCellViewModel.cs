/*
 * Holds one grid cell's register value, its diff and selection flags, and the bit sets shown in
 * it. Memory name, device id and row index come from the parent row. WriteValueToVirtualMemory
 * stores the value into the device's virtual memory. WriteRegister and ReadRegister hand the
 * cell's offset, memory and device to the product.
 */
using Stylet;
using RICBox.UI.WPF.Core.Plugins;
using System.Linq;
using System;
using System.Numerics;
using RICBox.Core;
using RICBox.Core.ViewModels;

namespace RICBox.ViewModels
{
    public class RegisterCellViewModel : Screen, IHaveProductContext
    {
        public void WriteValueToVirtualMemory()
        {
            IDevice device = this.Context.Product.GetDevice(this.DeviceId);
            bool isLittleEndian = device.RegisterMap.IsLittleEndian;
            int bytesPerRegister = device.RegisterMap.BytesPerRegister;
            // Unsigned ToByteArray drops leading zero bytes, so 0x0012 in a two-byte word yields
            // one byte. Resizing pads it back to WordSize: little-endian [0x12] becomes
            // [0x12,0x00]; big-endian [0x12] becomes [0x12,0x00] and the reverse turns it into
            // [0x00,0x12].
            byte[] bytes = this.Value.ToByteArray(isUnsigned: true, isBigEndian: !isLittleEndian);
            if ( bytesPerRegister == 1  &&  bytes.Length != this.WordSize )
            {
                Array.Resize( ref bytes, this.WordSize );
                if ( !isLittleEndian ) Array.Reverse( bytes );
            }
            // One-byte registers take one ulong entry per byte starting at Offset. Wider registers
            // take the whole value as a single ulong.
            if( bytesPerRegister == 1)
            { device.VirtualMemory.WriteAtOffset( this.Offset, bytes.Select( x => (ulong)x ), this.MemoryName ); }
            else
            { device.VirtualMemory.WriteAtOffset( this.Offset, new ulong[] { (ulong)this.Value }, this.MemoryName ); }
        }

        public void WriteRegister()
        {
            this.Context.Product.WriteRegister( this.Offset, this.MemoryName, this.DeviceId );
        }

        public void ReadRegister()
        {
            this.Context.Product.ReadRegister( this.Offset, this.MemoryName, this.DeviceId );
        }

        public ProductPluginContext Context => this.Parent.As<IHaveProductContext>()?.Context;

        /// <summary>
        /// Goes two levels up: the cell's parent is read as an IScreen, and that screen's Parent is
        /// cast to RegisterMemoryViewModel. Returns null if either link is missing.
        /// </summary>
        internal RegisterMemoryViewModel RootMemoryViewModel
        {
            get
            {
                var grandparent = this.Parent.As<IScreen>();
                if ( grandparent == null ) return null;
                var parent = grandparent.Parent;
                if ( parent == null ) return null;
                return parent.As<RegisterMemoryViewModel>();
            }
        }
        /// <summary>
        /// Falls back to 0 when the parent is not a row.
        /// </summary>
        public int RowIndex => this.Parent.As<RegisterRowViewModel>()?.Index ?? 0;
        public string MemoryName => this.Parent.As<RegisterRowViewModel>()?.MemoryName;
        public int Offset { get; set; }
        public int ColumnIndex { get; set; }

        public string DeviceId => this.Parent.As<RegisterRowViewModel>()?.DeviceId;

        private BigInteger _value = 0;

        public BigInteger Value
        {
            get => _value;
            set => SetAndNotify(ref _value, value);
        }

        private bool _hasDiff = false;

        public bool HasDiff
        {
            get => _hasDiff;
            set => SetAndNotify(ref _hasDiff, value);
        }

        private bool _isSelected = false;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetAndNotify(ref _isSelected, value);
        }

        /// <summary>
        /// Returns 2 only when a context exists and the host configuration selects TwoByte,
        /// otherwise 1. RegisterMemoryViewModel.WordSize uses the same rule, so cell and grid agree
        /// on how many offsets a cell spans.
        /// </summary>
        public int WordSize
        {
            get
            {
                if ( Context == null ) return 1;
                if ( Context.HostConfiguration.RegisterViewWordSize != RegisterViewWordSize.TwoByte )
                    return 1;
                return 2;
            }
        }

        public BindableCollection<IDataFieldLiveVM> BitSets { get; } = new();
    }
}
