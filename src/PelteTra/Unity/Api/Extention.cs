/*
 * Fluent setters that each attach one callback to a banner and return it, plus a search by name
 * through a GameObject hierarchy.
 */
using System;
using UnityEngine;

namespace PelteTra.Unity.Api
{
	public static class Extention
	{
		public static T OnLoad<T>(this T t, BannerStatusCallback action) where T : BannerObject
		{
			// Assignment replaces any earlier callback rather than adding to it, and returning T
			// keeps the subclass type for chaining.
			t.onLoad = action;
			return t;
		}

		public static T OnShow<T>(this T t, BannerStatusCallback action) where T : BannerObject
		{
			t.onShow = action;
			return t;
		}

		public static T OnClick<T>(this T t, BannerCallback action) where T : BannerObject
		{
			t.onClick = action;
			return t;
		}

		public static T OnClose<T>(this T t, BannerCallback action) where T : BannerObject
		{
			t.onClose = action;
			return t;
		}

		public static GameObject FindObject(this GameObject parent, string name)
		{
			// Passing true includes inactive children, and the array also holds the parent itself,
			// so its own name can match.
			Transform[] trs = parent.GetComponentsInChildren<Transform>(true);
			foreach(Transform t in trs){
				if(t.name.CompareTo(name) == 0){
					return t.gameObject;
				}
			}
			return null;
		}
	}
}
