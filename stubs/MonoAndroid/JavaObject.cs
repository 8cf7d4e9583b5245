// Stand-in for Mono.Android's Java.Lang.Object: a managed peer of an object on the Java side
// (JavaSide.cs), and GetObject, which wraps a handle in the managed type, using the "Invoker"
// type for an abstract type as Mono.Android does.
using System;
using System.Reflection;
using Android.Runtime;

namespace Java.Lang
{
	public class Object : IDisposable
	{
		protected Object (IntPtr handle, JniHandleOwnership transfer)
		{
			Handle = handle;
		}

		public IntPtr Handle { get; private set; }

		protected virtual IntPtr ThresholdClass { get { return IntPtr.Zero; } }

		protected virtual global::System.Type ThresholdType { get { return GetType (); } }

		public static T GetObject<T> (IntPtr handle, JniHandleOwnership transfer) where T : Object
		{
			if (handle == IntPtr.Zero)
				return null;
			var type = typeof (T);
			if (type.IsAbstract)
				type = type.Assembly.GetType (type.FullName + "Invoker", true);
			return (T) Activator.CreateInstance (type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object [] { handle, transfer }, null);
		}

		public void Dispose ()
		{
			Handle = IntPtr.Zero;
		}
	}
}
