// Stand-in for Unity's Android Java bridge (UnityEngine.AndroidJNI, UnityEngine.AndroidJavaClass): there is no
// Java VM, so calls to static Java methods are recorded in AndroidJavaClass.calls (and the void ones logged),
// and CallStatic<T> answers what the host or a test last set for that method with AndroidJavaClass.SetAnswer
// (default(T) if nothing was set).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class AndroidJNI
    {
        public static int AttachCurrentThread()
        {
            Debug.Log("AndroidJNI: AttachCurrentThread");
            return 0;
        }
    }

    public class AndroidJavaClass
    {
        /// <summary>Every static call in order: Java class, method name, arguments.</summary>
        public static readonly List<(string className, string method, object[] args)> calls = new List<(string, string, object[])>();

        static readonly Dictionary<string, object> answers = new Dictionary<string, object>();

        readonly string className;

        public AndroidJavaClass(string className) => this.className = className;

        /// <summary>Host/test API: what the Java side answers from now on to CallStatic&lt;T&gt;(method).</summary>
        public static void SetAnswer(string method, object answer) => answers[method] = answer;

        public void CallStatic(string methodName, params object[] args)
        {
            Record(methodName, args);
            Debug.Log("AndroidJavaClass: " + className + "." + methodName + "(" + string.Join(", ", calls[calls.Count - 1].args) + ")");
        }

        /// <summary>Not logged: the game polls such queries several times a second.</summary>
        public T CallStatic<T>(string methodName, params object[] args)
        {
            Record(methodName, args);
            return answers.TryGetValue(methodName, out var answer) ? (T)answer : default(T);
        }

        void Record(string methodName, object[] args)
        {
            calls.Add((className, methodName, args ?? new object[0]));
        }
    }
}
