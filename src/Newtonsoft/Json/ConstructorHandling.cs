namespace Newtonsoft.Json
{
  /// <summary>Specifies how constructors are used when initializing objects during deserialization by the <see cref="T:Newtonsoft.Json.JsonSerializer"/>.</summary>
  public enum ConstructorHandling
  {
    /// <summary>First attempt to use the public default constructor, then fall back to single paramatized constructor, then the non-public default constructor.</summary>
    Default,
    /// <summary>
    /// A non-public default constructor is used before falling back to a single parameterized
    /// constructor.
    /// </summary>
    AllowNonPublicDefaultConstructor,
  }
}
