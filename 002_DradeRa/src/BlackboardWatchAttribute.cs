/*
 * Method attribute, allowed several times on one method, that stores only the field-name string
 * passed to its constructor.
 */
using System;

[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
public class BlackboardWatchAttribute : Attribute
{
	public string KeyFieldName { get; }

	public BlackboardWatchAttribute(string keyFieldName)
	{
		KeyFieldName = keyFieldName;
	}
}
