using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace qualelia
{
	/// <summary>
	/// Field-by-field ISerializable support: writes every instance field declared by the given type,
	/// and on reading sets the fields present in the stream (fields added in later versions keep
	/// their initial value).
	/// </summary>
	public static class SerializationHelper
	{
		private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private const string VersionName = "SerializationHelper.Version";

		public static void Serialize(object obj, Type type, SerializationInfo info)
		{
			Serialize(obj, type, info, 0);
		}

		public static void Serialize(object obj, Type type, SerializationInfo info, int version)
		{
			info.AddValue(VersionName, version);
			foreach (FieldInfo field in type.GetFields(Fields))
			{
				if (field.IsNotSerialized)
					continue;
				info.AddValue(field.Name, field.GetValue(obj), field.FieldType);
			}
		}

		public static void Deserialize(object obj, Type type, SerializationInfo info)
		{
			foreach (SerializationEntry entry in info)
			{
				if (entry.Name == VersionName)
					continue;
				FieldInfo field = type.GetField(entry.Name, Fields);
				if (field == null || field.IsNotSerialized)
					continue;
				field.SetValue(obj, info.GetValue(entry.Name, field.FieldType));
			}
		}
	}
}
