using System.Runtime.InteropServices;

namespace Zenmetor.Flurry
{
	public class FlurryAppCircle
	{
	private const string importName = "flurryplugin";
	
	[DllImport(importName)]
	private static extern void Zenmetor_Flurry_SetAppCircleEnabled(bool enabled);
	
	[DllImport(importName)]
	private static extern void Zenmetor_Flurry_SetReengagementEnabled(bool enabled);

		public static void SetEnabled(bool enabled)
		{
#if UNITY_IPHONE && !UNITY_EDITOR || UNITY_ANDROID && !UNITY_EDITOR
		Zenmetor_Flurry_SetAppCircleEnabled(enabled);
#endif
		}
		
		public static void SetReengagementEnabled(bool enabled)
		{
#if UNITY_IPHONE && !UNITY_EDITOR || UNITY_ANDROID && !UNITY_EDITOR
		Zenmetor_Flurry_SetReengagementEnabled(enabled);
#endif
		}
	}
}
