using System.Linq;

namespace RICBox.Core.ViewModels
{
    /// <summary>
    /// This adds no behaviour of its own; it only gives the wrapped field back typed as
    /// IMetadataLive, and the cast holds because the constructor only accepts IMetadataLive.
    /// </summary>
    public class MetadataLiveVM : DataFieldLiveVM, IMetadataLiveVM
    {
        #region Properties

        /// <summary>
        /// The original <see cref="IMetadataLive"/> object from which this object is instantiated.
        /// </summary>
        protected new IMetadataLive Field => (IMetadataLive)base.Field;

        #endregion

        /// <summary>
        /// Creates a new instance of the <see cref="MetadataLiveVM"/> class.
        /// </summary>
        /// <param name="metadataLive">The original instance of <see cref="IMetadataLive"/>.</param>
        public MetadataLiveVM(IMetadataLive metadataLive) : base(metadataLive) { }
    }
}
