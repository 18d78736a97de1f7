/*
 * Forwards static method calls, by name and arguments, to one Java class that is opened once for
 * the shared instance.
 */
using UnityEngine;

/// <summary>
/// Calls static methods of the VK plugin's Java class.
/// </summary>
public class JavaClassWrapper
{
	private const string JavaClassName = "com.example.vk.VkPlugin";

	public static readonly JavaClassWrapper instance = new JavaClassWrapper();

	private readonly AndroidJavaClass javaClass;

	private JavaClassWrapper()
	{
		javaClass = new AndroidJavaClass(JavaClassName);
	}

	public void CallStatic(string method, params object[] args)
	{
		javaClass.CallStatic(method, args);
	}

	/// <summary>
	/// The generic form returns the Java method's result, converted to T.
	/// </summary>
	public T CallStatic<T>(string method, params object[] args)
	{
		return javaClass.CallStatic<T>(method, args);
	}
}
