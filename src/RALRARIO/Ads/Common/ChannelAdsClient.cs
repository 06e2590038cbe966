namespace RALRARIO.Ads.Common
{
	using UnityEngine;
	using System;

	using RALRARIO.Channel;

	/// <summary>
	/// One channel ad slot (banner, icon, interstitial, native interstitial, interstitial video or
	/// reward video, by the type code given to CreateChannelAds).
	/// </summary>
	public class ChannelAdsClient: AndroidJavaProxy
	{
		private AndroidJavaObject adsClient;

		/// <summary>
		/// The proxy passes itself to the Java ad client, which calls the on* methods below by
		/// name.
		/// </summary>
		public ChannelAdsClient():

		base(Utils.ChannelAdsListenerName)
		{
			AndroidJavaObject unityActivity = new AndroidJavaClass(Utils.UnityActivityClassName)
				.GetStatic<AndroidJavaObject>("currentActivity");
			adsClient = new AndroidJavaObject(Utils.ChannelAdsClassName,unityActivity,this);
		}

		//--------------广告-------------------
		/// <summary>
		/// Loads the ad; the content is {type code, ad id}, passed on as two arguments.
		/// </summary>
		public void CreateChannelAds(object[] _content)
		{
			adsClient.Call("CreateChannelAds",_content);
		}

		public void ShowChannelAds()
		{
			adsClient.Call("ShowChannelAds");
		}

		public void DestroyChannelAds()
		{
			adsClient.Call("DestroyChannelAds");
		}

		#region AdsCallback

		public event EventHandler<EventArgs> OnAdClosed;

		public event EventHandler<EventArgs> OnVideoCloseAfterComplete;

		/// <summary>
		/// The on* names must match the Java listener interface; renaming them breaks the
		/// callbacks.
		/// </summary>
		public void onAdClosed(string msg)
		{
			Utils.Log("onAdClosed");
			if (OnAdClosed != null) {
				OnAdClosed (this,EventArgs.Empty);
			}
		}

		/// <summary>
		/// A video was watched to its end and closed; the reward is granted by the handler.
		/// </summary>
		public void onVideoCloseAfterComplete(string msg)
		{
			Utils.Log("onVideoCloseAfterComplete");
			if (OnVideoCloseAfterComplete != null) {
				OnVideoCloseAfterComplete (this,EventArgs.Empty);
			}
		}
		#endregion
	}
}
