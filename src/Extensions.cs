using UnityEngine;

public static class Extensions
{
	/// <summary>
	/// Picks a random item, weighted by the matching percents.
	/// </summary>
	[ContextMenu("Randomize Weather")]
	public static T PickRandomWithPercents<T>(this T[] data, float[] percents)
	{
		if (data.Length != percents.Length)
		{
			Debug.LogWarning("Different Length");
		}
		T output = default(T);
		float mult = Random.value; //0to1 convert
		float sum = 0;
		//sum percents
		for (int i = 0; i < data.Length; i++)
		{
			sum += percents[i];
		}
		//multiply
		mult = mult * sum;
		sum = 0;

		for (int i = 0; i < data.Length; i++)
		{
			//current pos
			sum += percents[i];
			//if passed
			if (mult < sum)
			{
				output = data[i];
				break;
			}
		}

		return output;
	}
}
