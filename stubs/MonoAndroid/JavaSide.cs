// Stand-in for the Java side of an Android process: a table of Java classes with int methods
// and of objects of those classes, reached through JNIEnv. It holds the Java class
// com/google/android/exoplayer2/Timeline, whose objects have a number of windows and periods.
using System;
using System.Collections.Generic;

namespace Android.Runtime
{
	public static class JavaSide
	{
		sealed class JavaClass
		{
			public string Name;
			public Dictionary<string, Func<JavaInstance, long>> Methods = new Dictionary<string, Func<JavaInstance, long>> ();
		}

		sealed class JavaInstance
		{
			public JavaClass Class;
			public long[] Fields;
		}

		static readonly object sync = new object ();
		static readonly List<JavaClass> classes = new List<JavaClass> ();
		static readonly List<KeyValuePair<JavaClass, Func<JavaInstance, long>>> methods = new List<KeyValuePair<JavaClass, Func<JavaInstance, long>>> ();
		static readonly List<JavaInstance> objects = new List<JavaInstance> ();

		static JavaSide ()
		{
			var timeline = new JavaClass { Name = "com/google/android/exoplayer2/Timeline" };
			timeline.Methods ["getWindowCount()I"] = o => o.Fields [0];
			timeline.Methods ["getPeriodCount()I"] = o => o.Fields [1];
			classes.Add (timeline);
		}

		/// <summary>Makes a Java-side Timeline and returns its handle.</summary>
		public static IntPtr NewTimeline (int windowCount, int periodCount)
		{
			lock (sync) {
				objects.Add (new JavaInstance { Class = classes [0], Fields = new long [] { windowCount, periodCount } });
				return new IntPtr (objects.Count);
			}
		}

		internal static IntPtr FindClass (string name)
		{
			lock (sync) {
				var index = classes.FindIndex (c => c.Name == name);
				// A missing class throws InvalidOperationException here, whereas JNI's FindClass
				// returns null and leaves a NoClassDefFoundError pending.
				if (index < 0)
					throw new InvalidOperationException ("java.lang.NoClassDefFoundError: " + name);
				return new IntPtr (index + 1);
			}
		}

		internal static IntPtr GetMethodID (IntPtr kls, string name, string signature)
		{
			lock (sync) {
				var cls = classes [(int) kls - 1];
				if (!cls.Methods.TryGetValue (name + signature, out var method))
					throw new InvalidOperationException ("java.lang.NoSuchMethodError: " + cls.Name + "." + name + signature);
				methods.Add (new KeyValuePair<JavaClass, Func<JavaInstance, long>> (cls, method));
				return new IntPtr (methods.Count);
			}
		}

		internal static long Call (IntPtr jobject, IntPtr jmethod)
		{
			JavaInstance target;
			KeyValuePair<JavaClass, Func<JavaInstance, long>> method;
			lock (sync) {
				target = objects [(int) jobject - 1];
				method = methods [(int) jmethod - 1];
			}
			// This stub throws when the object is not of the method's class, whereas plain JNI
			// does no such check and the call is undefined.
			if (target.Class != method.Key)
				throw new InvalidOperationException ("java.lang.IncompatibleClassChangeError: " + target.Class.Name);
			return method.Value (target);
		}
	}
}
