using System;
using Android.Runtime;

namespace Com.Google.Android.Exoplayer2
{
	/// <summary>
	/// Binding of the abstract Java class com/google/android/exoplayer2/Timeline: only what
	/// TimelineInvoker uses. Instances made on the Java side are wrapped by TimelineInvoker.
	/// </summary>
	[global::Android.Runtime.Register ("com/google/android/exoplayer2/Timeline", DoNotGenerateAcw=true)]
	public abstract class Timeline : global::Java.Lang.Object {
		static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/google/android/exoplayer2/Timeline", ref java_class_handle);
			}
		}
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}
		protected override global::System.Type ThresholdType {
			get { return typeof (Timeline); }
		}
		protected Timeline (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		public abstract int PeriodCount {
			[Register ("getPeriodCount", "()I", "GetGetPeriodCountHandler")] get;
		}
		public abstract int WindowCount {
			[Register ("getWindowCount", "()I", "GetGetWindowCountHandler")] get;
		}
	}
}
