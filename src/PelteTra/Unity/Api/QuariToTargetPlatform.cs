/*
 * The target platform: editor, Android, iOS or other, with EDITOR at 0.
 */
namespace PelteTra.Unity.Api
{
	public enum QuariToTargetPlatform
	{
		EDITOR,
		ANDROID,
		IOS,
		OTHER
	}
}
