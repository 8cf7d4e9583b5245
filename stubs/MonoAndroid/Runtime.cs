// Stand-in for Mono.Android's JNI layer (Android.Runtime): only the members the binding calls.
// Calls go to the Java side kept in JavaSide.cs, not to a Java VM.
using System;

namespace Android.Runtime
{
	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute (string name) { Name = name; }
		public RegisterAttribute (string name, string signature, string connector) : this (name)
		{
			Signature = signature;
			Connector = connector;
		}
		public string Name { get; }
		public string Signature { get; set; }
		public string Connector { get; set; }
		public bool DoNotGenerateAcw { get; set; }
	}

	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2,
	}

	public static class JNIEnv
	{
		/// <summary>Looks the class up once and keeps its reference in the given field.</summary>
		public static IntPtr FindClass (string classname, ref IntPtr cachedJniClassHandle)
		{
			if (cachedJniClassHandle == IntPtr.Zero)
				cachedJniClassHandle = JavaSide.FindClass (classname);
			return cachedJniClassHandle;
		}

		public static IntPtr GetMethodID (IntPtr kls, string name, string signature)
		{
			return JavaSide.GetMethodID (kls, name, signature);
		}

		public static int CallIntMethod (IntPtr jobject, IntPtr jmethod)
		{
			return (int) JavaSide.Call (jobject, jmethod);
		}
	}
}
