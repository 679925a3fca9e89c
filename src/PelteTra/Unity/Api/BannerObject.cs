/*
 * Adds a token, a sprite and four callbacks to the banner data. Each event method runs its
 * callback at most once and then clears it, and Click also opens the platform link.
 */
using System;
using UnityEngine;

namespace PelteTra.Unity.Api
{
	public class BannerObject: BBObject
	{
		public string token;
		
		public Sprite sprite;

		public BannerStatusCallback onLoad;
		public BannerStatusCallback onShow;
		public BannerCallback onClick;
		public BannerCallback onClose;

		public BannerObject(){
			
		}
		
		public BannerObject(BBObject parent):base(parent){
			
		}

		public void Set(BannerObject parent){
			base.Set(parent);
			if(parent != null){
				this.token = parent.token;

				this.sprite = parent.sprite;
			}else{
				// On null, the base fields keep their values because base.Set ignores null, and
				// only token and sprite are reset. Callbacks are never copied.
				this.token = String.Empty;

				this.sprite = null;
			}
		}

		public void Loaded(bool status){

				if(onLoad != null) {
					onLoad(status);
					onLoad = null;
				}
			
		}

		public void Show(bool status){

				if(onShow != null) {
					onShow(status);
					onShow = null;
				}
			
		}

		public void Click(){
				if(onClick != null) {
					onClick();
					onClick = null;
				}

				// The URL opens whether or not a click callback was set.
				string url = LinkToPlatfom();

				Debug.Log("OpenURL: "+url);

				Application.OpenURL(url);
		}

		public void Close(){

				if(onClose != null) {
					onClose();
					onClose = null;
				}
			
		}
	}
}
