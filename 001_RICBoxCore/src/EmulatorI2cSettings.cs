/*
 * Pairs I2cSettings protocol settings with EmulatorSettings adapter settings through the generic
 * ConnectionSettings record.
 */
namespace RICBox.Core;

using JaldeVia.Core.Protocol.Ssc;
using JaldeVia.UI.Core.GeneralModels;

public record EmulatorI2cSettings : ConnectionSettings<I2cSettings, EmulatorSettings>;
