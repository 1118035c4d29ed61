/*
 * ConnectionSettings.New is checked to build the right settings type for a supported adapter name
 * and protocol, and to return null for an unsupported pair, for a name in the wrong case and for a
 * null name. The second test walks ProtocolsPerAdapter and builds settings for every listed pair.
 * It checks that the adapter part has the type AdapterSettings.New gives for that adapter and the
 * protocol part, when present, the type ProtocolSettings.New gives for that protocol. It also
 * checks that each description is the protocol's name.
 */
using RICBox.Core;
using Xunit;

namespace RICBox.Tests.Core;

public class ConnectionSettingsTests
{
    [Theory]
    [InlineData(ConnectionSettings.Emulator, Protocol.I2C, typeof(EmulatorI2cSettings))]
    [InlineData(ConnectionSettings.Emulator, Protocol.SPMI, typeof(EmulatorSpmiSettings))]
    [InlineData(ConnectionSettings.FTDI, Protocol.SPI, typeof(FtdiSpiSettings))]
    [InlineData(ConnectionSettings.FTDI, Protocol.SMBusLike, typeof(FtdiSmbusLikeSettings))]
    [InlineData(ConnectionSettings.Aardvark, Protocol.I2C, typeof(AardvarkI2cSettings))]
    [InlineData(ConnectionSettings.DeVaSys, Protocol.SMBusLike, typeof(DevasysSmbusLikeSettings))]
    [InlineData(ConnectionSettings.SSC, Protocol.OWI, typeof(SscSettings))]
    [InlineData(ConnectionSettings.RSense, Protocol.Custom, typeof(RSenseSettings))]
    [InlineData(ConnectionSettings.Raa2pevk, Protocol.Raa2pevk, typeof(Raa2pevkSettings))]
    [InlineData(ConnectionSettings.Aardvark, Protocol.SPMI, null)]
    [InlineData(ConnectionSettings.DeVaSys, Protocol.SPI, null)]
    [InlineData("emulator", Protocol.I2C, null)]
    [InlineData(null, Protocol.I2C, null)]
    public void NewPicksTheSettingsOfAdapterAndProtocol(string? adapter, Protocol protocol, Type? expected)
    {
        // The null-conditional turns a null result into a null Type, so the null rows pass only if
        // New returns null instead of throwing; the null-forgiving operator lets the null adapter
        // row reach New.
        Assert.Equal(expected, ConnectionSettings.New(adapter!, protocol)?.GetType());
    }

    [Fact]
    public void EveryListedPairHasSettingsOfItsAdapterAndProtocol()
    {
        Assert.Equal(["Emulator", "FTDI", "Aardvark", "SSC", "RSense", "DeVaSys", "Raa2pevk"], ConnectionSettings.AdapterNames);
        // Sorting both sides ties the dictionary keys to exactly the listed adapter names while
        // ignoring the dictionary's own order.
        Assert.Equal(ConnectionSettings.AdapterNames.Order(), ConnectionSettings.ProtocolsPerAdapter.Keys.Order());
        foreach (var (adapter, protocols) in ConnectionSettings.ProtocolsPerAdapter)
        {
            foreach (var (protocol, description) in protocols)
            {
                var settings = ConnectionSettings.New(adapter, protocol);
                Assert.IsType(AdapterSettings.New(adapter).GetType(), settings.AdapterSettings);
                // SSC, RSense and Raa2pevk carry everything in their adapter settings.
                if (settings.ProtocolSettings is not null)
                    Assert.IsType(ProtocolSettings.New(protocol)!.GetType(), settings.ProtocolSettings);
                Assert.Equal(protocol.ToString(), description);
            }
        }
    }
}
