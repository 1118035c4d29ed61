// Stand-in for the diagram library's serialization marker. The stand-in loader sets properties by
// name, so the attribute only documents which properties a saved diagram carries.
namespace DevExpress.Utils.Serializing;

[AttributeUsage(AttributeTargets.Property)]
public sealed class XtraSerializablePropertyAttribute : Attribute
{
}
