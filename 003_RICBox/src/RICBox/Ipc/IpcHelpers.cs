/*
 * Converts data between the generated IPC message types and the RICBox.Core model. Data field
 * values, violations, diffs and bitset diffs are read from messages into core values, while core
 * connection settings are written into one ConnectionSettings message. Every method is static and
 * keeps no state, so calls can come in any order. ToIpcConnectionSettings picks a branch from the
 * runtime settings type and fills one adapter field, plus one protocol field for bus-based
 * adapters, using its local helpers and the internal SSC, RSense and Raa2pevk converters. Enum
 * values, field types and settings types that no branch handles raise exceptions rather than
 * yielding partly filled output.
 */
using RICBox.Core;
using System.Numerics;
using Ixtenor.Ipc.Generated;

namespace RICBox.Ipc
{
    public static class IpcHelpers
    {
        /// <summary>
        /// Returns null for an empty value; otherwise the declared type, not the payload, decides
        /// which accessor is read, so the caller must pass the type that the field was defined
        /// with.
        /// </summary>
        public static object? FromIpcDataFieldValue(DataFieldValue value, DataFieldValueType type)
        {
            // Checked before the type switch, so an empty value yields null even when its type has
            // no case below and would otherwise throw.
            if (value.IsNone)
            {
                return null;
            }
            switch (type)
            {
                case DataFieldValueType.unsigned:
                    // The BigInteger span constructor reads the bytes little-endian by default;
                    // the single byte 0xFF gives 255 here but -1 in the signed case, and an empty
                    // span gives zero.
                    return new BigInteger(value.IntValue.Span, isUnsigned: true);
                case DataFieldValueType.text:
                    return value.StringValue;
                case DataFieldValueType.@decimal:
                    return value.DecimalValue;
                case DataFieldValueType.boolean:
                    return value.BoolValue;
                case DataFieldValueType.frequency:
                    return value.FrequencyValue;
                case DataFieldValueType.signed:
                    return new BigInteger(value.IntValue.Span, isUnsigned: false);
                case DataFieldValueType.time:
                    return value.TimeValue;
                default:
                    break;
            }
            // Reached only through the default branch, for a type value with no case above.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// The three enum values are mapped by name rather than cast, so any other generated value,
        /// including the default zero value if it is not one of them, throws instead of producing a
        /// wrong category.
        /// </summary>
        public static IpcViolation ToIpcViolation(Ixtenor.Ipc.Generated.Violation violation)
        {
            return new IpcViolation
            {
                CanonicalName = violation.CanonicalName,
                IsWarning = violation.IsWarning,
                Message = violation.Message,
                Type = violation.Type switch
                {
                    Ixtenor.Ipc.Generated.ViolationType.Optimal => RICBox.Core.ViolationType.Optimal,
                    Ixtenor.Ipc.Generated.ViolationType.Specsheet => RICBox.Core.ViolationType.Specsheet,
                    Ixtenor.Ipc.Generated.ViolationType.Critical => RICBox.Core.ViolationType.Critical,
                    _ => throw new ArgumentException($"Unknown violation type {violation.Type}"),
                }
            };
        }

        /// <summary>
        /// Settings types with no case here, and null (which no type pattern matches), reach the
        /// default branch and throw. Adding a new adapter or protocol combination needs its own
        /// case, since nothing is inferred from base types.
        /// </summary>
        public static Ixtenor.Ipc.Generated.ConnectionSettings ToIpcConnectionSettings(IConnectionSettings settings)
        {
            var ipcSettings = new Ixtenor.Ipc.Generated.ConnectionSettings();
            switch (settings)
            {
                case EmulatorI2cSettings emulatorI2CSettings:
                    ipcSettings.EmulatorSettings = ToEmulatorSettings(emulatorI2CSettings.AdapterSettings);
                    ipcSettings.I2CSettings = ToI2cSettings(emulatorI2CSettings.ProtocolSettings);
                    break;
                case EmulatorSmbusLikeSettings emulatorSmbusLikeSettings:
                    ipcSettings.EmulatorSettings = ToEmulatorSettings(emulatorSmbusLikeSettings.AdapterSettings);
                    ipcSettings.SmbusLikeSettings = ToSmbusSettings(emulatorSmbusLikeSettings.ProtocolSettings);
                    break;
                case EmulatorSpiSettings emulatorSpiSettings:
                    ipcSettings.EmulatorSettings = ToEmulatorSettings(emulatorSpiSettings.AdapterSettings);
                    ipcSettings.SpiSettings = ToSpiSettings(emulatorSpiSettings.ProtocolSettings);
                    break;
                case EmulatorSpmiSettings emulatorSpmiSettings:
                    ipcSettings.EmulatorSettings = ToEmulatorSettings(emulatorSpmiSettings.AdapterSettings);
                    ipcSettings.SpmiSettings = ToSpmiSettings(emulatorSpmiSettings.ProtocolSettings);
                    break;
                case FtdiI2cSettings ftdiI2CSettings:
                    ipcSettings.FtdiSettings = ToFtdiSettings(ftdiI2CSettings.AdapterSettings);
                    ipcSettings.I2CSettings = ToI2cSettings(ftdiI2CSettings.ProtocolSettings);
                    break;
                case FtdiSmbusLikeSettings ftdiSmbusLikeSettings:
                    ipcSettings.FtdiSettings = ToFtdiSettings(ftdiSmbusLikeSettings.AdapterSettings);
                    ipcSettings.SmbusLikeSettings = ToSmbusSettings(ftdiSmbusLikeSettings.ProtocolSettings);
                    break;
                case FtdiSpiSettings ftdiSpiSettings:
                    ipcSettings.FtdiSettings = ToFtdiSettings(ftdiSpiSettings.AdapterSettings);
                    ipcSettings.SpiSettings = ToSpiSettings(ftdiSpiSettings.ProtocolSettings);
                    break;
                case FtdiSpmiSettings ftdiSpmiSettings:
                    ipcSettings.FtdiSettings = ToFtdiSettings(ftdiSpmiSettings.AdapterSettings);
                    ipcSettings.SpmiSettings = ToSpmiSettings(ftdiSpmiSettings.ProtocolSettings);
                    break;
                case AardvarkI2cSettings aardvarkI2CSettings:
                    ipcSettings.AardvarkSettings = ToAardvarkSettings(aardvarkI2CSettings.AdapterSettings);
                    ipcSettings.I2CSettings = ToI2cSettings(aardvarkI2CSettings.ProtocolSettings);
                    break;
                case AardvarkSmbusLikeSettings aardvarkSmbusLikeSettings:
                    ipcSettings.AardvarkSettings = ToAardvarkSettings(aardvarkSmbusLikeSettings.AdapterSettings);
                    ipcSettings.SmbusLikeSettings = ToSmbusSettings(aardvarkSmbusLikeSettings.ProtocolSettings);
                    break;
                case AardvarkSpiSettings aardvarkSpiSettings:
                    ipcSettings.AardvarkSettings = ToAardvarkSettings(aardvarkSpiSettings.AdapterSettings);
                    ipcSettings.SpiSettings = ToSpiSettings(aardvarkSpiSettings.ProtocolSettings);
                    break;
                case DevasysI2cSettings devasysI2CSettings:
                    ipcSettings.DevasysSettings = ToDevasysSettings(devasysI2CSettings.AdapterSettings);
                    ipcSettings.I2CSettings = ToI2cSettings(devasysI2CSettings.ProtocolSettings);
                    break;
                case DevasysSmbusLikeSettings devasysSmbusLikeSettings:
                    ipcSettings.DevasysSettings = ToDevasysSettings(devasysSmbusLikeSettings.AdapterSettings);
                    ipcSettings.SmbusLikeSettings = ToSmbusSettings(devasysSmbusLikeSettings.ProtocolSettings);
                    break;
                case SscSettings sscSettings:
                    ipcSettings.SscSettings = ToSscSettings(sscSettings.AdapterSettings);
                    break;
                case RSenseSettings rsenseSettings:
                    ipcSettings.RsenseSettings = ToRSenseSettings(rsenseSettings.AdapterSettings);
                    break;
                case Raa2pevkSettings raa2pevkSettings:
                    ipcSettings.Raa2PevkSettings = ToRaa2pevkSettings(raa2pevkSettings.AdapterSettings);
                    break;
                default:
                    // For null settings the ?. yields null, so the message ends with an empty type
                    // name instead of throwing a NullReferenceException.
                    throw new ArgumentException($"Unhandled settings type {settings?.GetType()}");
            }
            return ipcSettings;
            // Local helpers placed after the return; they run only when the switch cases above
            // call them.
            Ixtenor.Ipc.Generated.ConnectionSettings.Types.EmulatorSettings ToEmulatorSettings(EmulatorSettings emulatorSettings)
            {
                // Always builds an empty message, whatever the input holds, so only the field
                // being set reaches the other side.
                return new Ixtenor.Ipc.Generated.ConnectionSettings.Types.EmulatorSettings();
            }
            Ixtenor.Ipc.Generated.ConnectionSettings.Types.FtdiSettings ToFtdiSettings(FtdiSettings ftdiSettings)
            {
                var ipcftdiSettings = new Ixtenor.Ipc.Generated.ConnectionSettings.Types.FtdiSettings();
                // Null, empty or whitespace Index and Channel are never assigned, so the message
                // keeps its default for them instead of receiving a blank string.
                if (!string.IsNullOrWhiteSpace(ftdiSettings.Index))
                {
                    ipcftdiSettings.Index = ftdiSettings.Index;
                }
                if (!string.IsNullOrWhiteSpace(ftdiSettings.Channel))
                {
                    ipcftdiSettings.Channel = ftdiSettings.Channel;
                }
                return ipcftdiSettings;
            }
            Ixtenor.Ipc.Generated.ConnectionSettings.Types.AardvarkSettings ToAardvarkSettings(AardvarkSettings aardvarkSettings)
            {
                return new Ixtenor.Ipc.Generated.ConnectionSettings.Types.AardvarkSettings { Port = aardvarkSettings.Port };
            }
            Ixtenor.Ipc.Generated.ConnectionSettings.Types.DeVaSysSettings ToDevasysSettings(DevasysSettings devasysSettings)
            {
                return new Ixtenor.Ipc.Generated.ConnectionSettings.Types.DeVaSysSettings { SerialNumber = devasysSettings.SerialNumber };
            }
            // Address, clock rate and offset size are copied unchanged, with no range checks here.
            Ixtenor.Ipc.Generated.ConnectionSettings.Types.I2cSettings ToI2cSettings(I2cSettings i2cSettings)
            {
                return new Ixtenor.Ipc.Generated.ConnectionSettings.Types.I2cSettings
                {
                    Address = i2cSettings.Address,
                    ClockRate = i2cSettings.ClockRate,
                    OffsetSize = i2cSettings.OffsetSize
                };
            }
            Ixtenor.Ipc.Generated.ConnectionSettings.Types.SmbusLikeSettings ToSmbusSettings(SmbusLikeSettings smbusSettings)
            {
                return new Ixtenor.Ipc.Generated.ConnectionSettings.Types.SmbusLikeSettings
                {
                    Address = smbusSettings.Address,
                    ClockRate = smbusSettings.ClockRate,
                    OffsetSize = smbusSettings.OffsetSize
                };
            }
            Ixtenor.Ipc.Generated.ConnectionSettings.Types.SpiSettings ToSpiSettings(SpiSettings spiSettings)
            {
                // Bit order and mode are shifted up by one before the cast because the generated
                // numbering starts one higher; a core value of 0 becomes generated value 1, so
                // changing either enum on one side breaks this mapping.
                return new Ixtenor.Ipc.Generated.ConnectionSettings.Types.SpiSettings
                {
                    BitOrder = (Ixtenor.Ipc.Generated.SpiBitOrder)(spiSettings.BitOrder + 1),
                    ClockRate = spiSettings.ClockRate,
                    Mode = (Ixtenor.Ipc.Generated.SpiMode)(spiSettings.Mode + 1),
                    OffsetSize = spiSettings.OffsetSize,
                    ThreeWire = spiSettings.ThreeWire
                };
            }
            // SPMI carries no clock rate, so only address and offset size are copied.
            Ixtenor.Ipc.Generated.ConnectionSettings.Types.SpmiSettings ToSpmiSettings(SpmiSettings spmiSettings)
            {
                return new Ixtenor.Ipc.Generated.ConnectionSettings.Types.SpmiSettings
                {
                    Address = spmiSettings.Address,
                    OffsetSize = spmiSettings.OffsetSize
                };
            }
        }

        /// <summary>
        /// Offset and both values pass through unchanged; a blank or whitespace Memtype or DeviceId
        /// becomes null, so core code checks only for null rather than also for empty strings.
        /// </summary>
        public static RICBox.Core.Diff FromIpcDiff(Ixtenor.Ipc.Generated.Diff diff) => new RICBox.Core.Diff(diff.Offset, diff.VmValue, diff.DutValue, string.IsNullOrWhiteSpace(diff.Memtype) ? null : diff.Memtype, string.IsNullOrWhiteSpace(diff.DeviceId) ? null : diff.DeviceId);

        /// <summary>
        /// Both values are decoded as signed little-endian, unlike the unsigned data field case, so
        /// a single byte 0x80 gives -128; a blank Memtype becomes null as in FromIpcDiff.
        /// </summary>
        public static RICBox.Core.BitSetDiff FromIpcBitSetDiff(Ixtenor.Ipc.Generated.BitSetDiff bitsetdiff)
            => new(bitsetdiff.CanonicalName, new BigInteger(bitsetdiff.VmValue.Span, isUnsigned: false), new BigInteger(bitsetdiff.DutValue.Span, isUnsigned: false), string.IsNullOrWhiteSpace(bitsetdiff.Memtype) ? null : bitsetdiff.Memtype);
        /// <summary>
        /// Copies all five SSC fields one to one with no validation; called from the SscSettings
        /// case of ToIpcConnectionSettings.
        /// </summary>
        internal static Ixtenor.Ipc.Generated.ConnectionSettings.Types.SscSettings ToSscSettings(SscAdapterSettings sscSettings)
        {
            return new Ixtenor.Ipc.Generated.ConnectionSettings.Types.SscSettings
            {
                Address = sscSettings.Address,
                Baud = sscSettings.Baud,
                Interface = sscSettings.Interface,
                Port = sscSettings.Port,
                Speed = sscSettings.Speed
            };
        }

        /// <summary>
        /// Same one-to-one copy for RSense, which has no baud field.
        /// </summary>
        internal static Ixtenor.Ipc.Generated.ConnectionSettings.Types.RSenseSettings ToRSenseSettings(RSenseAdapterSettings rsenseSettings)
        {
            return new Ixtenor.Ipc.Generated.ConnectionSettings.Types.RSenseSettings
            {
                Address = rsenseSettings.Address,
                Interface = rsenseSettings.Interface,
                Port = rsenseSettings.Port,
                Speed = rsenseSettings.Speed
            };
        }

        /// <summary>
        /// One-to-one copy of the six Raa2pevk fields, with Channel and Mode passed through
        /// unchanged rather than shifted like the SPI enums.
        /// </summary>
        internal static Ixtenor.Ipc.Generated.ConnectionSettings.Types.Raa2pevkSettings ToRaa2pevkSettings(Raa2pevkAdapterSettings raaSettings)
        {
            return new Ixtenor.Ipc.Generated.ConnectionSettings.Types.Raa2pevkSettings
            {
                Address = raaSettings.Address,
                Channel = raaSettings.Channel,
                Interface = raaSettings.Interface,
                Mode = raaSettings.Mode,
                Port = raaSettings.Port,
                Speed = raaSettings.Speed
            };
        }
    }
}
