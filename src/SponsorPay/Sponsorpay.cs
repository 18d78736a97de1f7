using UnityEngine;
using System;

namespace SponsorPay
{
	public class SPLocation
	{
		public double Long { get; set; }
		public double Lat { get; set; }
	}

	public class SPUtils
	{
		public static void printWarningMessage()
		{
#if UNITY_EDITOR
			Debug.Log ("WARNING: SponsorPay plugin is not available while in the Unity editor.");
#elif UNITY_DASHBOARD_WIDGET
			Debug.Log ("WARNING: SponsorPay plugin is not available for dashboard widgets.");
#elif UNITY_WEBPLAYER
			Debug.Log ("WARNING: SponsorPay plugin is not available for web player.");
#else
			Debug.Log ("WARNING: SponsorPay plugin is not available on this platform.");
#endif

			Debug.Log ("WARNING: the \"" + GetMethodName () + "\" method does not do anything");
		}

		private static String GetMethodName ()
		{
			var st = new System.Diagnostics.StackTrace();
			var sf = st.GetFrame(2);
			return sf.GetMethod().Name;
		}
	}
}
