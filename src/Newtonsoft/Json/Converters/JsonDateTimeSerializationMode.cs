namespace Newtonsoft.Json.Converters
{
  /// <summary>
  /// Specifies how dates are formatted when writing JSON text.
  /// </summary>
  public enum JsonDateTimeSerializationMode
  {
    Local,
    Utc,
    Unspecified,
    /// <summary>
    /// RoundtripKind keeps the DateTime Kind, so a value reads back as written.
    /// </summary>
    RoundtripKind,
  }
}
