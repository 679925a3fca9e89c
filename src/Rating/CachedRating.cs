/*
 * Holds one rating type's entries together with the time they were cached.
 */
using System;

namespace Rating
{
	public class CachedRating
	{
		public GetRatingInfo[] RatingInfo;
		public RatingType RType;
		public DateTime CacheTime;
	}
}
