/*
 * Event message with no data; only its type carries meaning.
 */
namespace RICBox.Core.Events;


public class ConfigChanged
{
}
