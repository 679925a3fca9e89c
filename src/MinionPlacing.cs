/*
 * Summons one minion near the player. TurnOn despawns any minion it is tracking, spawns the prefab
 * from the pool with creep behaviour off, and starts a coroutine. Each frame the coroutine samples
 * the navmesh until it finds a point high enough. It then places and activates the minion, makes
 * the player its leader and attaches a temporary marker.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using GALMEZA.Patterns;

public class MinionPlacing : Singleton<MinionPlacing>
{
	/// <summary>
	/// Used both as the lowest accepted navmesh height and as the offset above the minion from
	/// which the marker ray starts.
	/// </summary>
	private const float MaxLegth = 10;

	public static bool isPlacing;

	private GameObject minion;
	public GameObject friendlyArrow;

	public void TurnOn(GameObject prefab)
	{
		if (PlacingItemSystem.Instance)
		{
			PlacingItemSystem.Instance.TurnOff(true);
		}

		isPlacing = true;

		if (minion)
		{
			SmartPool.Instance.Despawn(minion);
		}

		minion = SmartPool.Instance.Spawn(prefab);
		minion.GetComponent<AI.SmartAI>().leader = null;
		minion.GetComponent<AI.SmartAI>().SetActiveCreep(false);
		StartCoroutine(Placing(minion.transform));
	}

	IEnumerator Placing(Transform tr)
	{
        GoogleAnalyticsService.SendEvent("Interface", "petPanel summon " + minion.name, "Pets");

        while (minion)
		{
			// The candidate point is about 3 units behind the player, plus a random offset of up
			// to 2 units.
			Vector3 randomPose = PlayerStats.instance.transform.position + Random.insideUnitSphere * 2 - (PlayerStats.instance.transform.forward * 3);
			NavMeshHit hit;
			if (NavMesh.SamplePosition(randomPose, out hit, 45, NavMesh.AllAreas))
			{
				// Points at or below y = 10 are rejected and retried on the next frame. The loop
				// ends on acceptance or once the minion reference is gone.
				if (hit.position.y > MaxLegth)
				{
					tr.position = hit.position;
					tr.localScale = Vector3.one;
                    AI.SmartAI ai = minion.GetComponent<AI.SmartAI>();
					ai.SetActiveCreep(true);
					ai.isCanAttack = true;
					ai.spawnSpot = null;
					ai.leader = PlayerStats.instance.transform;

					RaycastHit raycastHit;

					// The ray points straight down from 10 units above the minion and reaches 20
					// units. The marker goes at the hit point if there is one, otherwise at the
					// minion. Either way it is destroyed after 15 seconds.
					if (Physics.Raycast(new Ray(tr.transform.position + tr.transform.up * MaxLegth, -tr.transform.up), out raycastHit, 20))
					{
						GameObject friendlyArrowObj = Instantiate(friendlyArrow, tr, false);
						friendlyArrowObj.transform.SetParent(tr);
						friendlyArrowObj.transform.position = raycastHit.point;
						Destroy(friendlyArrowObj, 15);
					}
					else
					{
						GameObject friendlyArrowObj = Instantiate(friendlyArrow, tr, false);
						friendlyArrowObj.transform.SetParent(tr);
						friendlyArrowObj.transform.position = tr.position;
						Destroy(friendlyArrowObj, 15);
					}

					break;
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Placing never clears isPlacing, so this is where it is reset.
	/// </summary>
	public void TurnOff()
	{
		if (minion)
		{
			SmartPool.Instance.Despawn(minion);
		}
		isPlacing = false;
	}
}
