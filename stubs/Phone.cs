// Stand-in for the phone's telephony (Android.Telephony, the hidden ITelephony) and for the JNI
// calls that reach it (Android.Runtime.JNIEnv): handles for objects, classes and methods by name.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Content;

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        public const string ActionPhoneStateChanged = "android.intent.action.PHONE_STATE";
        public const string ExtraState = "state";
        public const string ExtraStateIdle = "IDLE";
        public const string ExtraStateOffhook = "OFFHOOK";

        internal static readonly TelephonyManager Instance = new TelephonyManager();
        static string state = ExtraStateIdle;

        /// <summary>A change of the call state is broadcast to the registered receivers.</summary>
        internal static bool SetState(string newState)
        {
            lock (Device.Lock)
            {
                if (state == newState)
                    return false;
                state = newState;
                var intent = new Intent(ActionPhoneStateChanged);
                intent.PutExtra(ExtraState, newState);
                Device.Broadcast(intent);
                return true;
            }
        }

        /// <summary>Hidden from the public API; reached through JNI.</summary>
        ITelephony GetITelephony() => new ITelephony();
    }

    /// <summary>com.android.internal.telephony.ITelephony.</summary>
    class ITelephony : Java.Lang.Object
    {
        bool EndCall() => TelephonyManager.SetState(TelephonyManager.ExtraStateIdle);
    }
}

namespace Android.Runtime
{
    public static class JNIEnv
    {
        static readonly Dictionary<IntPtr, object> references = new Dictionary<IntPtr, object>();
        static long last;

        internal static IntPtr Ref(object target)
        {
            lock (references)
            {
                var handle = (IntPtr)(++last);
                references[handle] = target;
                return handle;
            }
        }

        static object Get(IntPtr handle)
        {
            lock (references)
                return references[handle];
        }

        /// <summary>Java's method names are matched to the stand-in's without regard to case.</summary>
        public static IntPtr GetMethodID(IntPtr jclass, string name, string sig) =>
            Ref(((Java.Lang.Class)Get(jclass)).Type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase));

        public static IntPtr GetObjectClass(IntPtr jobject) => ((Java.Lang.Object)Get(jobject)).Class.Handle;
        public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod) => Ref(Call(jobject, jmethod));
        public static bool CallBooleanMethod(IntPtr jobject, IntPtr jmethod) => (bool)Call(jobject, jmethod);

        public static void DeleteLocalRef(IntPtr handle)
        {
            lock (references)
                references.Remove(handle);
        }

        static object Call(IntPtr jobject, IntPtr jmethod) => ((MethodInfo)Get(jmethod)).Invoke(Get(jobject), null);
    }
}
