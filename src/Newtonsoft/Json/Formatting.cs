namespace Newtonsoft.Json
{
  /// <summary>
  /// Specifies formatting options for the <see cref="T:Newtonsoft.Json.JsonTextWriter"/>.
  /// </summary>
  public enum Formatting
  {
    /// <summary>
    /// No special formatting is applied. This is the default.
    /// </summary>
    None,
    /// <summary>
    /// Child objects are indented using the writer's Indentation and IndentChar settings.
    /// </summary>
    Indented,
  }
}
