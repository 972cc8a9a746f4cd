// Stands in for the Unity engine's Instantiate: copies an object, its children and the fields Unity would
// save of its components (public ones of the game's scripts, the engine's own state of engine components),
// pointing references to objects inside the copy at their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		// Unity does not follow nested serialized classes deeper than this.
		private const int MaxDepth = 7;

		public static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject go = original as GameObject;
			Component component = original as Component;
			if (go is null && component is null)
			{
				Object asset = original.CloneAsset();
				asset.name = original.name + "(Clone)";
				return asset;
			}
			GameObject source = go ?? component.gameObject;
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject root;
			Engine.Building++;
			try
			{
				root = CopyHierarchy(source, copies);
				foreach (KeyValuePair<Object, Object> pair in copies)
				{
					if (pair.Key is Component)
						CopyFields(pair.Key, pair.Value, copies, 0);
				}
			}
			finally
			{
				Engine.Building--;
			}
			root.name = source.name + "(Clone)";
			root.transform.position = position ?? source.transform.position;
			root.transform.rotation = rotation ?? source.transform.rotation;
			root.ApplyActiveState();
			return go is null ? copies[component] : root;
		}

		private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.SetActive(source.activeSelf);
			copy._appliedActive = false;
			copies[source] = copy;
			copies[source.transform] = copy.transform;
			foreach (Component component in source._components)
			{
				if (component is Transform || component._destroyed)
					continue;
				Component added = (Component)Activator.CreateInstance(component.GetType(), true);
				copy.AttachComponent(added);
				copies[component] = added;
			}
			foreach (Transform child in source.transform._children)
			{
				Transform childCopy = CopyHierarchy(child.gameObject, copies).transform;
				childCopy._parent = copy.transform;
				copy.transform._children.Add(childCopy);
			}
			return copy;
		}

		private static void CopyFields(object from, object to, Dictionary<Object, Object> copies, int depth)
		{
			for (Type type = from.GetType(); type != null && type != typeof(Object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (IsSaved(field))
						field.SetValue(to, CopyValue(field.GetValue(from), copies, depth));
				}
			}
		}

		private static bool IsSaved(FieldInfo field)
		{
			if (field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsInitOnly || field.IsLiteral)
				return false;
			// Only public fields of the game's scripts are copied here; unlike Unity, which also
			// copies a private field marked SerializeField, this stub leaves such a field at the
			// value the copy's constructor gives it.
			return (field.IsPublic || field.DeclaringType.Namespace == "UnityEngine") && IsSavedType(field.FieldType);
		}

		private static bool IsSavedType(Type type)
		{
			// Any struct is copied here, also one of the game's own that Unity would not serialize
			// and so would not copy.
			if (type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
				return true;
			if (type.IsArray)
				return type.GetArrayRank() == 1 && IsSavedType(type.GetElementType());
			if (type.IsGenericType)
				return type.GetGenericTypeDefinition() == typeof(List<>) && IsSavedType(type.GetGenericArguments()[0]);
			return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && !typeof(Delegate).IsAssignableFrom(type)
				&& (type.Namespace == null || !type.Namespace.StartsWith("System"));
		}

		private static object CopyValue(object value, Dictionary<Object, Object> copies, int depth)
		{
			if (value == null)
				return null;
			Object reference = value as Object;
			if (!(reference is null))
			{
				Object copy;
				return copies.TryGetValue(reference, out copy) ? copy : reference;
			}
			Type type = value.GetType();
			if (type.IsValueType || value is string)
				return value;
			if (depth >= MaxDepth)
				return null;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), copies, depth + 1), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null)
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list)
					copy.Add(CopyValue(item, copies, depth + 1));
				return copy;
			}
			bool hasConstructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
			object instance = hasConstructor ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
			CopyFields(value, instance, copies, depth + 1);
			return instance;
		}
	}
}
