namespace Newtonsoft.Json.Serialization
{
  /// <summary>
  /// Creates an object which will then be populated by the serializer.
  /// </summary>
  public delegate object ObjectConstructor<T>(params object[] args);
}
