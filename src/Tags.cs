/*
 * Constants for Unity tag names, used when comparing GameObject tags.
 */
using UnityEngine;

public static class Tags
{
	public const string FIRE_PLACE = "FirePlace";
	public const string PLAYER = "Player";
	public const string TERRAIN = "Terrain";
}
