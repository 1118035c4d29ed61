/*
 * Declares an adapter settings record with no members beyond those inherited from AdapterSettings.
 */
namespace RICBox.Core;

public record EmulatorSettings : AdapterSettings;
