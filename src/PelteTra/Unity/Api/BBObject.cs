/*
 * Holds a banner's identifiers and store link, copies them between instances, and turns the link
 * into a URL for the current platform.
 */
using System;

namespace PelteTra.Unity.Api
{
	public class BBObject
	{
		public string url;
		public string link;
		
		public int bid;
		public int cid;
		public string unique;
		
		public BBObject(){
			
		}
		
		/// <summary>
		/// A null parent leaves every field at its default.
		/// </summary>
		public BBObject(BBObject parent){
			if(parent != null){
				this.url = parent.url;
				this.link = parent.link;

				this.bid = parent.bid;
				this.cid = parent.cid;
				this.unique = parent.unique;
			}
		}

		public bool isInit{get{
					// Both null and empty count as uninitialised.
					return this.unique != null && this.unique != String.Empty;
				}}

		/// <summary>
		/// Null is ignored, so existing values stay.
		/// </summary>
		public void Set(BBObject parent){
			if(parent != null){
				this.url = parent.url;
				this.link = parent.link;

				this.bid = parent.bid;
				this.cid = parent.cid;
				this.unique = parent.unique;
			}
		}

		public string LinkToPlatfom(){
			switch(QuariToSettings.platform){
				case QuariToTargetPlatform.EDITOR:
				return QuariToUtils.ConvertURLToGoogle(this.link);
				case QuariToTargetPlatform.ANDROID:
				return QuariToUtils.ConvertURLToGoogle(this.link);
				case QuariToTargetPlatform.IOS:
				return QuariToUtils.ConvertURLToIOS(this.link);
				case QuariToTargetPlatform.OTHER:
				return this.link;
				default:
				return this.link;
			}

		}
	}
}
