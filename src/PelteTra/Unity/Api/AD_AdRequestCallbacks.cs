/*
 * Banner callbacks: one with no arguments and one that passes a bool status.
 */
namespace PelteTra.Unity.Api
{
	public delegate void BannerCallback();
	
	public delegate void BannerStatusCallback(bool value);
}
