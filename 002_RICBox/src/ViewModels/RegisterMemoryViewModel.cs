/*
 * Builds and maintains the register grid for one memory of one device. On first activation it
 * reads the memory's size and base offset, builds rows of eight cells from the virtual memory
 * contents, and subscribes to the event aggregator. VirtualMemoryChanged events then patch cell
 * values on the UI thread, taking a path chosen by word size and bytes per register. Activation
 * and OffsetDiffsChanged events feed a DiffCache, whose add and remove callbacks set each covered
 * cell's HasDiff. GetRowCol maps an absolute offset to a grid position for the diff, update and
 * select-by-offset paths. The selected cell drives the read and write commands, which are enabled
 * only while the product is connected.
 */
using JaldeVia.Core.Events;
using Stylet;
using RICBox.UI.WPF.Core.Plugins;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using JaldeVia.Core.Plugins;
using JaldeVia.Core.Plugins.Events;
using RICBox.Core.Events;
using NLog;
using JaldeVia.Core;
using RICBox.Core;
using RICBox.Events;
using RICBox.Core.ViewModels;
using Execute = JaldeVia.Core.Execute;

namespace RICBox.ViewModels
{
    public class RegisterMemoryViewModel : Conductor<RegisterRowViewModel>.Collection.AllActive, 
        IHaveProductContext,
        IHandleEvent<PluginUnloading<ProductPluginContext, IProductPlugin>>, 
        IHandleEvent<VirtualMemoryChanged>,
        IHandleEvent<OffsetDiffsChanged>,
        IHandleEvent<ConnectionChanged>
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public RegisterMemoryViewModel( IEventAgg eventAggregator, Func<RegisterRowViewModel> rowViewModelFunc, Func<RegisterCellViewModel> cellViewModelFunc )
        {
            _eventAggregator = eventAggregator;
            _rowViewModelFunc = rowViewModelFunc;
            _cellViewModelFunc = cellViewModelFunc;
            // The cache is given the two callbacks so each diff it adds or removes toggles HasDiff
            // on the cells it covers. It must exist before OnActivate calls UpdateExistingDiffs.
            _diffCache = new DiffCache<Core.Diff>( OnDiffCacheAdd, OnDiffCacheRemove );
        }

        protected override void OnInitialActivate()
        {
            base.OnInitialActivate();
            // Stays subscribed until OnClose or until its own plugin unloads.
            _eventAggregator.Subscribe( this );
            // RegisterCount and RegisterOffset must be set before CreateCells runs, because row
            // count, cell offsets and GetRowCol all depend on them.
            this.RegisterCount = this.Context.Product.GetDevice( DeviceId ).VirtualMemory.GetRegisterCount( MemoryName );
            this.RegisterOffset = this.Context.Product.GetDevice( DeviceId ).VirtualMemory.GetRegisterOffset( MemoryName );

            // Every row has eight columns. Each header is the byte offset of its column within the
            // row, so with two-byte words the columns step by two. WordSize as written returns
            // only 1 or 2.
            if ( WordSize == 2 ) ColumnHeaders = new[] { "00", "02", "04", "06", "08", "0A", "0C", "0E" };
            else if ( WordSize == 1 ) ColumnHeaders = new[] { "00", "01", "02", "03", "04", "05", "06", "07" };
            else throw new NotImplementedException( "Word size must be 1 or 2 bytes." );

            CreateCells();
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // Runs on every activation, not just the first, reloading the product's current diffs
            // for this memory and device into the cache.
            UpdateExistingDiffs();
        }

        protected override void OnClose()
        {
            base.OnClose();
            _eventAggregator.Unsubscribe( this );
        }

        public IReadOnlyList<string> ColumnHeaders { get; private set; }
        public int RegisterCount { get; private set; }
        public int RegisterOffset { get; internal set; }
        public ProductPluginContext Context => this.Parent.As<IHaveProductContext>().Context;
        public string MemoryName { get; set; }
        public string DeviceId { get; set; }

        private void UpdateExistingDiffs()
        {
            var diffs = Context.Product.GetCurrentDiffs( MemoryName, DeviceId )
                                       .OfType<Core.Diff>()
                                       .ToList();
            _diffCache.Update( diffs );
        }

        /// <summary>
        /// Worked example, with RegisterOffset 0x100, WordSize 2 and eight columns. Offset 0x11A is
        /// 26 relative, so row = floor(26/8/2) = 1 and col = 13 - 8 = 5. Offset 0x11B gives 27/2 =
        /// 13, so it lands in the same cell. Both bytes of a word therefore map to one cell.
        /// </summary>
        internal (int row, int col) GetRowCol( int offset )
        {
            offset -= RegisterOffset;
            var row = (int)Math.Floor( (double)offset / ColumnHeaders.Count / WordSize );
            var col = (offset / WordSize) - (row * ColumnHeaders.Count);
            return (row, col);
        }

        private void OnDiffCacheAdd( Diff diff )
        {
            SetTableCellDiff( diff, hasDiff: true );
        }

        private void OnDiffCacheRemove( Diff diff )
        {
            SetTableCellDiff( diff, hasDiff: false );
        }

        internal void SetTableCellDiff( Diff diff, bool hasDiff )
        {
            // Diffs for other memories or devices are ignored.
            if ( diff.MemType != this.MemoryName ) return;
            if ( diff.DeviceId != this.DeviceId ) return;
            // Marks one offset per DutValue entry starting at diff.Offset. With two-byte words,
            // consecutive offsets can hit the same cell twice. An offset outside the built grid
            // makes the index lookups throw.
            for ( int registerOffset = diff.Offset; registerOffset < diff.Offset + diff.DutValue.Count; registerOffset++ )
            {
                var (rowIndex, colIndex) = GetRowCol( registerOffset );
                var cell = this.Items[rowIndex].Items[colIndex];
                cell.HasDiff = hasDiff;
            }
        }

        private void CreateCells()
        {
            // With no product or an empty memory, no rows are built. The update handlers then skip
            // their work because Items is empty.
            if ( this.Context?.Product == null ) return;
            if ( this.RegisterCount == 0 )
            {
                return;
            }

            int rItemsPerHeader = ColumnHeaders.Count;
            // see VirtualMemory::ValidateRegisterReadWrite() to understand this
            var rowCount = (int)Math.Ceiling( (decimal)this.RegisterCount / rItemsPerHeader / WordSize );
            var device = this.Context.Product.GetDevice( DeviceId );
            bool isLittleEndian = device.RegisterMap.IsLittleEndian;
            // The whole memory is read once. GetValue indexes this snapshot relative to
            // RegisterOffset.
            var virtualMemory = device.VirtualMemory.Read( this.RegisterCount, MemoryName );

            // For one-byte registers, reads wordSize consecutive entries, each cut to a byte, and
            // builds the word in device byte order. Otherwise it reads a single entry and ignores
            // wordSize. In that case the reverse and the big-endian flag together leave the
            // BitConverter bytes read as little-endian whatever the device order.
            BigInteger GetValue( int offset, int bytesPerRegister, int wordSize )
            {
                if ( bytesPerRegister == 1 )
                {
                    byte[] bytes = new byte[wordSize];
                    for ( int i = 0; i < wordSize; i++ )
                        bytes[i] = (byte)virtualMemory[(offset + i) - this.RegisterOffset];
                    return new BigInteger( bytes, isUnsigned: true, isBigEndian: !isLittleEndian );
                }
                else
                {
                    byte[] bytes = BitConverter.GetBytes( virtualMemory[offset - this.RegisterOffset] );
                    if ( !isLittleEndian ) Array.Reverse( bytes );
                    return new BigInteger( bytes, isUnsigned: true, isBigEndian: !isLittleEndian );
                }
            }

            for ( int rowIdx = 0; rowIdx < rowCount; rowIdx++ )
            {
                var isAnyCellShown = false;
                // Example: row 2 with WordSize 2 starts at RegisterOffset + 2 * 16 =
                // RegisterOffset + 32.
                int rowOffset = this.RegisterOffset + ( rowIdx * ( rItemsPerHeader * this.WordSize ) );
                var regRow = this._rowViewModelFunc.Invoke();
                regRow.RowOffset = rowOffset;
                regRow.Index = rowIdx;
                for ( int colIdx = 0; colIdx < rItemsPerHeader; colIdx++ )
                {
                    int registerOffset = rowOffset + ( colIdx * WordSize );
                    var cell = this._cellViewModelFunc.Invoke();
                    cell.Offset = registerOffset;

                    cell.Value = GetValue( registerOffset, device.RegisterMap.BytesPerRegister, this.WordSize );
                    cell.ColumnIndex = colIdx;

                    // Gathers bit sets for every byte the cell spans. Distinct removes a field
                    // that is found at both bytes of a two-byte word.
                    var bitSets = new List<IDataFieldLiveVM>();
                    for ( int i = 0; i < WordSize; i++ )
                        bitSets.AddRange( this.Context.Product.GetBitSetsAtRegisterMapOffset( registerOffset + i, MemoryName, DeviceId, true ) );
                    cell.BitSets.AddRange( bitSets.Distinct() );
                    regRow.Items.Add( cell );
                    isAnyCellShown |= cell.BitSets.Any();
                    // Ends the row after the cell holding the memory's last word, so the final row
                    // can be short. Example: RegisterCount 20 with WordSize 2 stops at relative
                    // offset 18, leaving row 1 with two cells.
                    if ( registerOffset - this.RegisterOffset == this.RegisterCount-WordSize ) break;
                }
                // In the compact view, rows whose cells have no bit sets are hidden.
                if ( Context.HostConfiguration.UseCompactRegisterView )
                    regRow.IsVisible = isAnyCellShown;
                this.Items.Add( regRow );
            }
        }

        public void Handle( PluginUnloading<ProductPluginContext, IProductPlugin> e )
        {
            // Only the unload of the plugin that owns this page's context unsubscribes it.
            if ( this.Context == e.Context )
                _eventAggregator.Unsubscribe( this );
        }

        public void Handle( VirtualMemoryChanged e )
        {
            // Filtering happens on the publishing thread. Cell updates are marshalled to the UI
            // thread because they change bound properties.
            if ( e.MemoryName != this.MemoryName ) return;
            if ( e.DeviceId != DeviceId ) return;

            Execute.OnUIThreadAsync( () =>
            {
                var device = this.Context.Product.GetDevice( e.DeviceId );
                if( this.Items.Count > 0 )
                {
                    // The one-byte-word, two-byte-register case must be tested first, or the plain
                    // WordSize == 1 branch would take it. Any other combination is logged with the
                    // data in hex.
                    if ( WordSize == 1 && device.RegisterMap.BytesPerRegister == 2)
                        OnVirtualMemoryChangedOneByteWordsTwoByteRegister( e );
                    else if ( WordSize == 2 )
                        OnVirtualMemoryChangedTwoByteWords( e );
                    else if ( WordSize == 1 )
                        OnVirtualMemoryChangedOneByteWords( e );
                    else
                    {
                        var dataHex = string.Join( ' ', e.Data.Select( x => x.ToString( "X" ) ) );
                        _logger.Warn( $"Unhandled virtual memory changed event, WordSize={WordSize}, BytesPerRegister={device.RegisterMap.BytesPerRegister}, Data(hex)={dataHex}" );
                    }
                }
            } );
        }

        /// <summary>
        /// Each Data entry is one whole register, written as the value of the cell at its offset.
        /// With WordSize 1, GetRowCol gives row = relative / 8 and col = relative % 8.
        /// </summary>
        internal void OnVirtualMemoryChangedOneByteWordsTwoByteRegister( VirtualMemoryChanged e )
        {
            for ( int i = 0; i < e.Data.Length; i++ )
            {
                int offset = e.Offset + i;
                
                var ( rowIndex, columnIndex ) = GetRowCol( offset );
                var cell = this.Items[rowIndex].Items[columnIndex];

                cell.Value = new BigInteger( e.Data[i] );
            }
        }

        internal void OnVirtualMemoryChangedOneByteWords( VirtualMemoryChanged e )
        {
            IDevice device = Context.Product.GetDevice( e.DeviceId );
            for ( int i = 0; i < e.Data.Length; )
            {
                // Example: RegisterOffset 0, e.Offset 6, four entries, BytesPerRegister 1. These
                // land at row 0 col 6, row 0 col 7, row 1 col 0 and row 1 col 1, with the while
                // loop carrying column 8 into the next row. Each step consumes BytesPerRegister
                // entries and builds one value from them in device byte order.
                var columnCount = this.ColumnHeaders.Count;

                // Like GetRowCol, the offset is taken relative to RegisterOffset.
                int rowIndex = (int)Math.Floor( (double)( e.Offset - this.RegisterOffset ) / columnCount );
                int gridColumnIndex = e.Offset - this.RegisterOffset - ( columnCount * rowIndex ) + i;

                // Offset could represent a column in a row further down the table, so we slide down the row.
                while ( gridColumnIndex > this.Items[rowIndex].Items.Count - 1)
                { 
                    gridColumnIndex -= this.Items[rowIndex].Items.Count;
                    rowIndex++;
                }
                
                var byteValues = e.Data.Skip(i).Take(device.RegisterMap.BytesPerRegister).Select(x => (byte)x).ToArray();
                this.Items[rowIndex].Items[gridColumnIndex].Value = new BigInteger( byteValues, isUnsigned: true, isBigEndian: !device.RegisterMap.IsLittleEndian );
                
                i += device.RegisterMap.BytesPerRegister;
            }
        }

        /// <summary>
        /// Patches one byte of a cell's word per Data entry. The byte's position within the word is
        /// the parity of its absolute offset.
        /// </summary>
        internal void OnVirtualMemoryChangedTwoByteWords( VirtualMemoryChanged e )
        {
            IDevice device = Context.Product.GetDevice( e.DeviceId );
            for ( int i = 0; i < e.Data.Length; i++ )
            {
                int offset = e.Offset + i;
                int byteIndex = offset % 2;
                var (rowIndex, columnIndex) = GetRowCol( offset );
                var cell = this.Items[rowIndex].Items[columnIndex];

                // As in the cell's WriteValueToVirtualMemory, padding restores the leading zeros
                // that unsigned ToByteArray drops. Little-endian 0x12 becomes [0x12,0x00], so an
                // odd offset replaces the high byte. Big-endian 0x12 becomes [0x00,0x12], so an
                // even offset replaces the high byte.
                var byteArray = cell.Value.ToByteArray( isUnsigned: true, isBigEndian: !device.RegisterMap.IsLittleEndian );
                if ( byteArray.Length != WordSize)
                {
                    Array.Resize(ref byteArray, WordSize); 
                    if ( !device.RegisterMap.IsLittleEndian ) Array.Reverse(byteArray);
                }
                byteArray[byteIndex] = (byte)e.Data[i];
                cell.Value = new BigInteger(byteArray, isUnsigned: true, isBigEndian: !device.RegisterMap.IsLittleEndian);
            }
        }

        // IHandleEvent<OffsetDiffsChanged>
        public void Handle( OffsetDiffsChanged e )
        {
            // The filtered list is built before dispatch. The cache update runs on the UI thread
            // because its callbacks set HasDiff on bound cells.
            var diffs = e.Diffs.Where( x => x.MemType == MemoryName && x.DeviceId == DeviceId ).ToList();
            Execute.OnUIThreadAsync( () =>
            {
                this._diffCache.Update( diffs );
            } );
        }

        // IHandleEvent<ConnectionChanged>
        public void Handle( ConnectionChanged e )
        {
            // Re-raises both Can properties so the read and write commands refresh when the
            // connection state changes.
            Execute.OnUIThreadAsync( () =>
            {
                this.NotifyOfPropertyChange( () => CanReadSelectedCell );
                this.NotifyOfPropertyChange( () => CanWriteSelectedCell );
            } );
        }

        public bool CanReadSelectedCell => this.SelectedCell is RegisterCellViewModel && this.Context.Product.IsConnected;
        public bool CanWriteSelectedCell => this.SelectedCell is RegisterCellViewModel && this.Context.Product.IsConnected;
        public void ReadSelectedCell()
        {
            // Checked again here because the method can be invoked directly as well as through the
            // guard property.
            if ( !CanReadSelectedCell ) return;
            var vm = this.SelectedCell as RegisterCellViewModel;
            if ( vm != null )
                this.Context.Product.ReadRegister( vm.Offset, vm.MemoryName, vm.DeviceId );
        }

        public void WriteSelectedCell()
        {
            if ( !CanWriteSelectedCell ) return;
            var vm = this.SelectedCell as RegisterCellViewModel;
            if ( vm != null )
                this.Context.Product.WriteRegister( vm.Offset, vm.MemoryName, vm.DeviceId );
        }

        /// <summary>
        /// Same rule as RegisterCellViewModel.WordSize: 2 only for the TwoByte setting with a
        /// context present, otherwise 1.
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

        // This is because the DataGrid in the View has multi-select enabled. 
        // Otherwise ActivateItem() could have been used
        private object _selectedCell;

        public object SelectedCell
        {
            get => _selectedCell;
            set
            {
                var oldValue = _selectedCell as RegisterCellViewModel;
                // Anything that is not a RegisterCellViewModel is stored as null. SetAndNotify
                // reports whether the value changed, and only a change moves the IsSelected flags,
                // publishes RegisterTableSelectedCellChanged with both cells, and refreshes the
                // command guards.
                var newValue = value as RegisterCellViewModel;
                if ( SetAndNotify( ref _selectedCell, newValue ) )
                {
                    if ( oldValue != null ) oldValue.IsSelected = false;
                    if ( newValue != null ) newValue.IsSelected = true;
                    var evt = new RegisterTableSelectedCellChanged()
                    {
                        PreviouslySelectedCell = oldValue,
                        SelectedCell = newValue
                    };
                    this._eventAggregator.PublishOnUIThread( evt );

                    NotifyOfPropertyChange( () => CanReadSelectedCell );
                    NotifyOfPropertyChange( () => CanWriteSelectedCell );
                }
            }
        }

        private bool _isOffsetValid = true;
        public bool IsOffsetValid
        {
            get => _isOffsetValid;
            set => SetAndNotify( ref _isOffsetValid, value );
        }

        private string _invalidOffsetErrorMessage;

        public string InvalidOffsetErrorMessage
        {
            get => _invalidOffsetErrorMessage;
            set => SetAndNotify( ref _invalidOffsetErrorMessage, value );
        }

        /// <summary> Select a cell based on a 4-digit hex string. </summary>
        public object SelectCellByOffset( string userHexString )
        {
            // Accepts any text int.TryParse reads as hex.
            IsOffsetValid = int.TryParse( userHexString, System.Globalization.NumberStyles.HexNumber, null, out var offset );
            InvalidOffsetErrorMessage =  IsOffsetValid ? null : "Invalid input";

            if ( IsOffsetValid )
            {
                // The valid range is RegisterOffset to RegisterOffset + RegisterCount, exclusive
                // at the top. Example with base 0x100, count 0x40 and WordSize 2: "0140" is out of
                // range, while "013F" is 63 relative and selects row 3, col 7.
                var maxOffset = this.RegisterOffset + this.RegisterCount;
                if ( offset < this.RegisterOffset || offset >= maxOffset )
                {
                    IsOffsetValid = false;
                    InvalidOffsetErrorMessage = "Out of range";
                    return null;
                }
                
                var (rowIndex, colIndex) = GetRowCol(offset);
                this.SelectedCell = this.Items[rowIndex].Items[colIndex];
                return this.SelectedCell;
            }
            return null;
        }

        private readonly IEventAgg _eventAggregator;
        /// <summary>
        /// The factories supply a fresh row or cell for each call in CreateCells.
        /// </summary>
        private readonly Func<RegisterRowViewModel> _rowViewModelFunc;
        private readonly Func<RegisterCellViewModel> _cellViewModelFunc;
        private DiffCache<Diff> _diffCache;
    }
}
