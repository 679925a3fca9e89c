/*
 * Ad reward kinds, with NONE as the zero default value.
 */
namespace Advertise
{
	public enum RewardType
	{
		NONE,
		ADD_GOLD,
		HEAL_UP,
		SKIP_CRAFT,
		ADD_RESOURCES,
		PLAYER_RESPAWN,
		PET_FOX,
	}
}
