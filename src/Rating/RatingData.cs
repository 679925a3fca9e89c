/*
 * Keeps an integer counter for each rating type and saves them all as one separator-joined
 * PlayerPrefs string. Cache writes the values in dictionary order, and Load reads them back by
 * position in that same order. Drop zeroes the counters and saves immediately.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Rating
{
	public class RatingData
	{
		private const string PREFS_NAME = "rt_data";
		private const char PREFS_SEPARATOR = ';';

		private Dictionary<RatingType, int> _counters =new Dictionary<RatingType, int>()
		{
			{RatingType.VIP, 0},
			{RatingType.SURVIVAL, 0},
			{RatingType.HUNTERS, 0},
			{RatingType.RESOURCE, 0},
		};
		
		public void Load()
		{
			if(PlayerPrefs.HasKey(PREFS_NAME)){
                string[] data = PlayerPrefs.GetString(PREFS_NAME).Split(PREFS_SEPARATOR);
                int i = 0;
                // The keys are copied to a list because assigning to the dictionary while
                // enumerating its own Keys would invalidate the enumerator.
                foreach (RatingType type in new List<RatingType>(_counters.Keys)){
					_counters[type] = int.Parse( data[i]);
					i++;
				}
				            
			}
		}
		
		public int GetValue(RatingType type)
		{
			return _counters[type];
		}
		
		public void AddValue(RatingType type, int incrementValue )
		{
			_counters[type] += incrementValue;
		}
		
		public void AddValue(RatingType type)
		{
			_counters[type] += 1;
		}

		public void Cache()
		{
			string result = string.Empty;
            foreach (int i in _counters.Values)
            {
                // The counters 3, 0, 5, 1 are stored as "3;0;5;1;"; the trailing separator leaves
                // an empty last element that Load never reads.
                result += i.ToString() + PREFS_SEPARATOR.ToString();
            }

			PlayerPrefs.SetString(PREFS_NAME, result);
		}

		public void Drop()
		{
			foreach (RatingType type in new List<RatingType>(_counters.Keys)){
				_counters[type] = 0;
			}

			Cache();
		}
	}
}
