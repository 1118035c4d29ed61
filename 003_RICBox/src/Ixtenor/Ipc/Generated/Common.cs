#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace Ixtenor.Ipc.Generated;

#region Enums
/// <summary>
/// Zero means the bit order was not set, so the wire default never selects either bit order.
/// </summary>
public enum SpiBitOrder {
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("SPI_BIT_ORDER_UNSPECIFIED")]
  Unspecified = 0,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("SPI_BIT_ORDER_MSB_FIRST")]
  MsbFirst = 1,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("SPI_BIT_ORDER_LSB_FIRST")]
  LsbFirst = 2,
}

/// <summary>
/// This enum combines CPOL and CPHA (in that order) to a more compact representation
/// </summary>
public enum SpiMode {
  /// <summary>
  /// Each mode's value is its number plus one, because zero is kept for the unspecified value;
  /// Mode2, for example, is 3.
  /// </summary>
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("SPI_MODE_UNSPECIFIED")]
  Unspecified = 0,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("SPI_MODE_0")]
  Mode0 = 1,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("SPI_MODE_1")]
  Mode1 = 2,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("SPI_MODE_2")]
  Mode2 = 3,
  /// <summary>
  /// Mode4 has the value 4, where the pattern of the modes before it would give Mode3; these values
  /// must match the wire numbers.
  /// </summary>
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("SPI_MODE_4")]
  Mode4 = 4,
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Enum type name matches protocol buffer.")]
public enum ConnectionProtocol {
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("CONNECTION_PROTOCOL_UNSPECIFIED")]
  Unspecified = 0,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("CONNECTION_PROTOCOL_CUSTOM")]
  Custom = 1,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("CONNECTION_PROTOCOL_I2C")]
  I2C = 2,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("CONNECTION_PROTOCOL_SPI")]
  Spi = 4,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("CONNECTION_PROTOCOL_OWI")]
  Owi = 8,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("CONNECTION_PROTOCOL_SSC")]
  Ssc = 16,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("CONNECTION_PROTOCOL_SMBUSLIKE")]
  Smbuslike = 32,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("CONNECTION_PROTOCOL_RS232")]
  Rs232 = 64,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("CONNECTION_PROTOCOL_RSENSE")]
  Rsense = 128,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("CONNECTION_PROTOCOL_RAA2PEVK")]
  Raa2Pevk = 256,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("CONNECTION_PROTOCOL_SPMI")]
  Spmi = 512,
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Enum type name matches protocol buffer.")]
public enum ConnectionAdapter {
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("CONNECTION_ADAPTER_UNSPECIFIED")]
  Unspecified = 0,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("CONNECTION_ADAPTER_EMULATOR")]
  Emulator = 1,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("CONNECTION_ADAPTER_FTDI")]
  Ftdi = 2,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("CONNECTION_ADAPTER_AARDVARK")]
  Aardvark = 3,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("CONNECTION_ADAPTER_PROMIRA")]
  Promira = 4,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("CONNECTION_ADAPTER_SSC")]
  Ssc = 5,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("CONNECTION_ADAPTER_RSENSE")]
  Rsense = 6,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("CONNECTION_ADAPTER_DEVASYS")]
  Devasys = 7,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("CONNECTION_ADAPTER_RAA2PEVK")]
  Raa2Pevk = 8,
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Enum type name matches protocol buffer.")]
public enum Raa2pevkInterface {
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("RAA2PEVK_INTERFACE_NONE")]
  None = 0,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("RAA2PEVK_INTERFACE_LS_UART_1W")]
  LsUart1W = 1,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("RAA2PEVK_INTERFACE_HS_UART_1W")]
  HsUart1W = 4,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("RAA2PEVK_INTERFACE_HS_UART_2W")]
  HsUart2W = 8,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("RAA2PEVK_INTERFACE_HS_SPI")]
  HsSpi = 16,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("RAA2PEVK_INTERFACE_LS_I2C")]
  LsI2C = 32,
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Enum type name matches protocol buffer.")]
public enum Raa2pevkFlavour {
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("RAA2PEVK_FLAVOUR_DEFAULT")]
  Default = 0,
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("RAA2PEVK_FLAVOUR_RAA2S47XX")]
  Raa2S47Xx = 1,
}

/// <summary>
/// Additional configuration for the Smart IO to be used in the original RAA2SMARTIOANDPROG
/// interface. For the RAA2PASSTHROUGHBOARD the interface must be set to none
/// (which is default).
/// </summary>
public enum SafeSpiMode {
  /// <summary>
  /// The communication will use CLK not inverted and MSB (Most significant bit) first
  /// </summary>
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("SAFE_SPI_MODE_DEFAULT")]
  Default = 0,
  /// <summary>
  /// CLK (setting MSB 0x10)
  /// </summary>
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("SAFE_SPI_MODE_CLK_INVERTED")]
  ClkInverted = 1,
  /// <summary>
  /// CLK by delay (setting file 0x20)
  /// </summary>
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("SAFE_SPI_MODE_CLK_DELAY")]
  ClkDelay = 2,
  /// <summary>
  /// MSB first (setting MSB 0x40)
  /// </summary>
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("SAFE_SPI_MODE_MSB_FIRST")]
  MsbFirst = 8,
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Enum type name matches protocol buffer.")]
public enum DataFieldValueType {
  /// <summary>
  /// Type of DataField is not known
  /// </summary>
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("DATA_FIELD_VALUE_TYPE_UNKNOWN")]
  Unknown = 0,
  /// <summary>
  /// Type of DataField is Unsigned Int
  /// </summary>
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("DATA_FIELD_VALUE_TYPE_UNSIGNED_INT")]
  UnsignedInt = 1,
  /// <summary>
  /// Type of DataField is String
  /// </summary>
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("DATA_FIELD_VALUE_TYPE_STRING")]
  String = 2,
  /// <summary>
  /// Type of DataField is Decimal
  /// </summary>
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("DATA_FIELD_VALUE_TYPE_DECIMAL")]
  Decimal = 3,
  /// <summary>
  /// Type of DataField is Bool
  /// </summary>
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("DATA_FIELD_VALUE_TYPE_BOOL")]
  Bool = 4,
  /// <summary>
  /// Type of DataField is Frequency
  /// </summary>
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("DATA_FIELD_VALUE_TYPE_FREQUENCY")]
  Frequency = 5,
  /// <summary>
  /// Type of DataField is Signed Int
  /// </summary>
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("DATA_FIELD_VALUE_TYPE_SIGNED_INT")]
  SignedInt = 6,
  /// <summary>
  /// Type of DataField is Time
  /// </summary>
  [global::Google.Protobuf.Reflection.OriginalNameAttribute("DATA_FIELD_VALUE_TYPE_TIME")]
  Time = 7,
}

#endregion
