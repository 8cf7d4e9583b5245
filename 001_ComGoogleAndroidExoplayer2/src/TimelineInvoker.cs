/*
 * Wraps a handle to a Java Timeline object so managed code can read its period and window counts.
 * Each count property resolves its Java method ID on first use, keeps it in a static field shared
 * by all instances, then calls that method on the wrapped handle.
 */
using System;
using Android.Runtime;

namespace Com.Google.Android.Exoplayer2
{

	[global::Android.Runtime.Register("com/google/android/exoplayer2/Timeline", DoNotGenerateAcw=true)]
	internal class TimelineInvoker : Timeline {
		static IntPtr id_getPeriodCount;
		static IntPtr id_getWindowCount;
		static IntPtr id_getIndexOfPeriod_Ljava_lang_Object_;
		static IntPtr id_getPeriod_ILcom_google_android_exoplayer2_Timeline_Period_Z;
		static IntPtr id_getWindow_ILcom_google_android_exoplayer2_Timeline_Window_ZJ;
		public TimelineInvoker (global::System.IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer) {}
		protected override global::System.Type ThresholdType {
			get {
				return typeof (TimelineInvoker);
			}
		}
		public override int PeriodCount {
			[global::Android.Runtime.Register ("getPeriodCount", "()I", "GetGetPeriodCountHandler")] get {
				// A zero ID means the method has not been resolved yet, so the lookup runs only
				// until the first success.
				if (id_getPeriodCount == IntPtr.Zero)
					id_getPeriodCount = JNIEnv.GetMethodID (class_ref, "getPeriodCount", "()I");
				try {
					return JNIEnv.CallIntMethod  (Handle, id_getPeriodCount);
				} finally {
				}
			}
		}
		public override int WindowCount {
			[global::Android.Runtime.Register ("getWindowCount", "()I", "GetGetWindowCountHandler")] get {
				if (id_getWindowCount == IntPtr.Zero)
					id_getWindowCount = JNIEnv.GetMethodID (class_ref, "getWindowCount", "()I");
				try {
					// The Java int comes back unchanged.
					return JNIEnv.CallIntMethod  (Handle, id_getWindowCount);
				} finally {
				}
			}
		}
	}
}
