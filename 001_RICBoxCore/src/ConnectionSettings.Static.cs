/*
 * Holds the adapter name constants and the factories that turn an adapter name and protocol, or a
 * Python settings dict, into a concrete connection settings record. The string overload dispatches
 * first on adapter, then on protocol for adapters that support several, and returns null for any
 * combination it does not build. AdapterNames and ProtocolsPerAdapter expose the same adapter set
 * as lookup tables and are built once, when the class is first used.
 */
using System;
using System.Collections.Generic;
using Python.Runtime;

namespace RICBox.Core
{
    public static class ConnectionSettings
    {
        /// <summary>
        /// nameof makes each constant equal to its own identifier, so Emulator is the string
        /// "Emulator"; these strings are the keys for every switch and table here and in
        /// AdapterSettings.New.
        /// </summary>
        public const string Emulator       = nameof(Emulator);
        public const string FTDI           = nameof(FTDI);
        public const string Aardvark       = nameof(Aardvark);
        public const string SSC            = nameof(SSC);
        public const string RSense         = nameof(RSense);
        public const string DeVaSys        = nameof(DeVaSys);
        public const string Raa2pevk       = nameof(Raa2pevk);

        /// <summary>
        /// Returns a new default settings record; for example (FTDI, SPMI) gives FtdiSpmiSettings,
        /// while (Aardvark, SPMI) or (DeVaSys, SPI) gives null.
        /// </summary>
        public static IConnectionSettings New(string adapter, Protocol protocol)
        {
            IConnectionSettings connectionSettings;
            // String matching is exact and case-sensitive; an unknown or null adapter name reaches
            // the default branch and returns null.
            switch (adapter)
            {
                case Emulator:
                    // Emulator and FTDI accept the same four protocols; any other protocol value,
                    // such as OWI, returns null.
                    switch (protocol)
                    {
                        case Protocol.I2C:
                            connectionSettings = new EmulatorI2cSettings();
                            break;
                        case Protocol.SMBusLike:
                            connectionSettings = new EmulatorSmbusLikeSettings();
                            break;
                        case Protocol.SPI:
                            connectionSettings = new EmulatorSpiSettings();
                            break;
                        case Protocol.SPMI:
                            connectionSettings = new EmulatorSpmiSettings();
                            break;
                        default:
                            return null;
                    }
                    break;
                case FTDI:
                    switch (protocol)
                    {
                        case Protocol.I2C:
                            connectionSettings = new FtdiI2cSettings();
                            break;
                        case Protocol.SMBusLike:
                            connectionSettings = new FtdiSmbusLikeSettings();
                            break;
                        case Protocol.SPI:
                            connectionSettings = new FtdiSpiSettings();
                            break;
                        case Protocol.SPMI:
                            connectionSettings = new FtdiSpmiSettings();
                            break;
                        default:
                            return null;
                    }
                    break;
                case Aardvark:
                    switch (protocol)
                    {
                        case Protocol.I2C:
                            connectionSettings = new AardvarkI2cSettings();
                            break;
                        case Protocol.SMBusLike:
                            connectionSettings = new AardvarkSmbusLikeSettings();
                            break;
                        case Protocol.SPI:
                            connectionSettings = new AardvarkSpiSettings();
                            break;
                        // Aardvark has no SPMI case, so that pairing is rejected here, matching
                        // its entry in ProtocolsPerAdapter.
                        default:
                            return null;
                    }
                    break;
                case DeVaSys:
                    switch (protocol)
                    {
                        case Protocol.I2C:
                            connectionSettings = new DevasysI2cSettings();
                            break;
                        case Protocol.SMBusLike:
                            connectionSettings = new DevasysSmbusLikeSettings();
                            break;
                        default:
                            return null;
                    }
                    break;
                // SSC, RSense and Raa2pevk each map to one settings type and ignore the protocol
                // argument entirely, so even a protocol missing from their table entry returns a
                // non-null record.
                case SSC:
                    connectionSettings = new SscSettings();
                    break;
                case RSense:
                    connectionSettings = new RSenseSettings();
                    break;
                case Raa2pevk:
                    connectionSettings = new Raa2pevkSettings();
                    break;
                default:
                    return null;
            }

            return connectionSettings;
        }

        /// <summary>
        /// Reads the Python dict form described by <see cref="Converters.PythonSettingsConverter"/>;
        /// null as for the other overload.
        /// </summary>
        public static IConnectionSettings? New(PyObject pySettings) => Converters.PythonSettingsConverter.FromPython(pySettings);

        #region Values
        /// <summary>
        /// Lists the adapters in a fixed order, typed as a read-only list.
        /// </summary>
        public static IReadOnlyList<string> AdapterNames { get; } = new[] { Emulator, FTDI, Aardvark, SSC, RSense, DeVaSys, Raa2pevk };
        /// <summary>
        /// Maps each adapter name to its supported protocols and their ToDescription text; SSC and
        /// RSense list I2C and OWI, and Raa2pevk lists only its own protocol, although New builds
        /// their records without checking the protocol.
        /// </summary>
        public static IReadOnlyDictionary<string, IReadOnlyDictionary<Protocol, string>> ProtocolsPerAdapter { get; } =
            new Dictionary<string, IReadOnlyDictionary<Protocol, String>> { 
                { Emulator, new Dictionary<Protocol, String> { { Protocol.I2C, Protocol.I2C.ToDescription() }, { Protocol.SMBusLike, Protocol.SMBusLike.ToDescription() }, { Protocol.SPI, Protocol.SPI.ToDescription() }, { Protocol.SPMI, Protocol.SPMI.ToDescription() } } },
                { FTDI, new Dictionary<Protocol, String> { { Protocol.I2C, Protocol.I2C.ToDescription() }, { Protocol.SMBusLike, Protocol.SMBusLike.ToDescription() }, { Protocol.SPI, Protocol.SPI.ToDescription() }, { Protocol.SPMI, Protocol.SPMI.ToDescription() } } },
                { Aardvark, new Dictionary<Protocol, String> { { Protocol.I2C, Protocol.I2C.ToDescription() }, { Protocol.SMBusLike, Protocol.SMBusLike.ToDescription() }, { Protocol.SPI, Protocol.SPI.ToDescription() } } },
                { SSC, new Dictionary<Protocol, String> { { Protocol.I2C, Protocol.I2C.ToDescription() }, { Protocol.OWI, Protocol.OWI.ToDescription() } } },
                { RSense, new Dictionary<Protocol, String> { { Protocol.I2C, Protocol.I2C.ToDescription() }, { Protocol.OWI, Protocol.OWI.ToDescription() } } },
                { DeVaSys, new Dictionary<Protocol, String> { { Protocol.I2C, Protocol.I2C.ToDescription() }, { Protocol.SMBusLike, Protocol.SMBusLike.ToDescription() } } },
                { Raa2pevk, new Dictionary<Protocol, String> { { Protocol.Raa2pevk, Protocol.Raa2pevk.ToDescription() } } },
        };
        #endregion
    }
}
