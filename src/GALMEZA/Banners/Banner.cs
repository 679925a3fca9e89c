/*
 * Serializable banner entry: store link, sprite, loading flags and display rate.
 */
using System;
using UnityEngine;

namespace GALMEZA.Banners
{
	[Serializable]
	public class Banner {
		public string marketURL;
		public Sprite sprite;
		public bool IsLoading;
		public bool IsLoaded;
		public float ShowRate = 1f;
	}
}
