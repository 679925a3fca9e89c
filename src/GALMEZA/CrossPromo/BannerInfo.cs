/*
 * Holds one banner entry from the config: an active flag, identifiers, a link and a selection
 * weight.
 */
namespace GALMEZA.CrossPromo
{
	public sealed class BannerInfo
	{
		public bool Active { get; set; }
		public string Banner_ID { get; set; }
		public string Banner_File { get; set; }
		public string Banner_Link { get; set; }
		public int Percent { get; set; }

	}
}
