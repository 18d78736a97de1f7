using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// A Dictionary that can be a field of a saved [Serializable] object.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
	public SerializableDictionary()
	{
	}

	protected SerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}
}
