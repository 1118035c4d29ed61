/*
 * Metadata field wrapper that adds nothing to DataFieldLive beyond the IMetadataLive interface.
 */
using Python.Runtime;

namespace RICBox.Core
{
    public class MetadataLive : DataFieldLive, IMetadataLive
    {
        public MetadataLive(PyObject pythonObject) : base(pythonObject)
        {

        }
    }
}
