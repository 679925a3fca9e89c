/*
 * Exception codes whose only member, WRONG_SDK_VERSION, is -1, so 0 names nothing.
 */
namespace PelteTra.Unity.Api
{
	public enum QuariToExceptionType
	{
		WRONG_SDK_VERSION = -1
	}
}
