/*
 * Holds the deserialized banner configuration: a version, an application id and the list of banner
 * entries.
 */
using System.Collections.Generic;

namespace GALMEZA.CrossPromo
{
	public sealed class BannersConfig
	{
		public int Version { get; set; }
		public int Application_ID { get; set; }
		public List<BannerInfo> Banners { get; set; }
		
	}
}
