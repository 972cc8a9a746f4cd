// Stands in for the Unity engine's player loop: the host calls RunFrame once a frame. It gives the scripts
// Start, FixedUpdate, Update, LateUpdate and OnGUI, steps Invoke calls and coroutines, renders the cameras
// (which draw nothing) and destroys at the end of the frame what Destroy asked for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		private static readonly List<Behaviour> _behaviours = new List<Behaviour>();
		private static readonly List<Object> _toDestroy = new List<Object>();
		private static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> _messages = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		private static readonly Dictionary<Type, PropertyInfo> _isDone = new Dictionary<Type, PropertyInfo>();
		private static int _frameCount;

		// Above zero while Instantiate builds a copy: its scripts wake once the whole copy is made.
		internal static int Building;

		public static void RunFrame(float deltaTime)
		{
			_frameCount++;
			Time.NextFrame(deltaTime);
			Behaviour[] behaviours = _behaviours.ToArray();
			foreach (Behaviour behaviour in behaviours)
			{
				if (behaviour._running && !behaviour._started)
				{
					behaviour._started = true;
					Call(behaviour, "Start");
				}
			}
			Send(behaviours, "FixedUpdate");
			Send(behaviours, "Update");
			foreach (Behaviour behaviour in behaviours)
			{
				MonoBehaviour script = behaviour as MonoBehaviour;
				if (!(script is null) && !script._destroyed)
				{
					RunInvocations(script);
					foreach (Routine routine in script._routines.ToArray())
					{
						if (routine.Ready(_frameCount))
							Step(script, routine);
					}
				}
			}
			Send(behaviours, "LateUpdate");
			foreach (Behaviour behaviour in behaviours)
			{
				Camera camera = behaviour as Camera;
				if (!(camera is null) && camera._running)
					camera.Render();
			}
			GUILayoutUtility.Drawn.Clear();
			GUILayoutUtility.DrawnAt.Clear();
			foreach (Behaviour behaviour in behaviours)
			{
				// Each OnGUI lays out its controls from the top left of the screen.
				if (behaviour._running && behaviour._started && FindMessage(behaviour.GetType(), "OnGUI")[0] != null)
				{
					GUILayoutUtility.BeginGUI();
					Call(behaviour, "OnGUI");
				}
			}
			DestroyQueued();
		}

		// Ends the game: OnApplicationQuit to the scripts of active objects, then the scene is unloaded: as in Unity, every
		// script is disabled (OnDisable) before any is destroyed (OnDestroy), so none finds another's object gone.
		public static void Quit()
		{
			foreach (Behaviour behaviour in _behaviours.ToArray())
			{
				if (!behaviour._destroyed && behaviour._gameObject.activeInHierarchy)
					Call(behaviour, "OnApplicationQuit");
			}
			foreach (Behaviour behaviour in _behaviours.ToArray())
				behaviour.Deactivate();
			foreach (GameObject go in Objects.ToArray())
			{
				if (go.transform.parent is null)
					go.DestroyNow();
			}
			_toDestroy.Clear();
			_behaviours.Clear();
		}

		private static void Send(Behaviour[] behaviours, string message)
		{
			foreach (Behaviour behaviour in behaviours)
			{
				if (behaviour._running && behaviour._started)
					Call(behaviour, message);
			}
		}

		internal static void Register(GameObject go)
		{
			Objects.Add(go);
		}

		internal static void Unregister(GameObject go)
		{
			Objects.Remove(go);
		}

		internal static void Track(Behaviour behaviour)
		{
			_behaviours.Add(behaviour);
		}

		internal static void QueueDestroy(Object obj)
		{
			if (obj._destroyQueued)
				return;
			obj._destroyQueued = true;
			_toDestroy.Add(obj);
		}

		private static void DestroyQueued()
		{
			Object[] queued = _toDestroy.ToArray();
			_toDestroy.Clear();
			foreach (Object obj in queued)
				obj.DestroyNow();
			_behaviours.RemoveAll(behaviour => behaviour._destroyed);
		}

		// Gives a lifecycle message (a method without parameters, public or not) to a script.
		internal static void Call(Behaviour behaviour, string message)
		{
			MethodInfo[] methods = FindMessage(behaviour.GetType(), message);
			if (methods[0] != null)
				Invoke(behaviour, methods[0], null);
		}

		// SendMessage: the method of that name taking the value, or taking nothing; false when there is none.
		internal static bool CallMessage(Component target, string message, object value)
		{
			MethodInfo[] methods = FindMessage(target.GetType(), message);
			if (methods[1] != null && (value != null || methods[0] == null))
				Invoke(target, methods[1], new[] { value });
			else if (methods[0] != null)
				Invoke(target, methods[0], null);
			else
				return false;
			return true;
		}

		private static MethodInfo[] FindMessage(Type type, string message)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!_messages.TryGetValue(type, out byName))
				_messages[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] methods;
			if (byName.TryGetValue(message, out methods))
				return methods;
			methods = new MethodInfo[2];
			for (Type at = type; at != null && at != typeof(Object); at = at.BaseType)
			{
				foreach (MethodInfo method in at.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int count = method.GetParameters().Length;
					if (method.Name == message && count < 2 && methods[count] == null)
						methods[count] = method;
				}
			}
			byName[message] = methods;
			return methods;
		}

		// As in Unity, what a script throws is logged and the frame goes on.
		private static void Invoke(object target, MethodInfo method, object[] arguments)
		{
			try
			{
				method.Invoke(target, arguments);
			}
			catch (TargetInvocationException e)
			{
				Debug.Write(e.InnerException, LogType.Exception);
			}
		}

		internal sealed class Invocation
		{
			public readonly string MethodName;
			public readonly float Time;

			public Invocation(string methodName, float time)
			{
				MethodName = methodName;
				Time = time;
			}
		}

		private static void RunInvocations(MonoBehaviour script)
		{
			foreach (Invocation invocation in script._invocations.ToArray())
			{
				if (invocation.Time > Time.time || script._destroyed)
					continue;
				script._invocations.Remove(invocation);
				Call(script, invocation.MethodName);
			}
		}

		// A coroutine: the routine and the routines it waits on, innermost on top.
		internal sealed class Routine
		{
			public readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
			public int ResumeFrame;
			public float ResumeTime;
			public object WaitOn;

			public Routine(IEnumerator routine)
			{
				Stack.Push(routine);
			}

			public bool Ready(int frame)
			{
				return frame >= ResumeFrame && Time.time >= ResumeTime && (WaitOn == null || IsDone(WaitOn));
			}
		}

		// Runs the coroutine to its next yield and notes what it waits for.
		internal static void Step(MonoBehaviour owner, Routine routine)
		{
			while (owner._routines.Contains(routine))
			{
				IEnumerator top = routine.Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.Write(e, LogType.Exception);
					owner._routines.Remove(routine);
					return;
				}
				if (!more)
				{
					routine.Stack.Pop();
					if (routine.Stack.Count == 0)
						owner._routines.Remove(routine);
					continue;
				}
				object yielded = top.Current;
				routine.ResumeFrame = _frameCount + 1;
				routine.ResumeTime = 0f;
				routine.WaitOn = null;
				IEnumerator inner = yielded as IEnumerator;
				if (inner != null)
				{
					routine.Stack.Push(inner);
					continue;
				}
				WaitForSeconds wait = yielded as WaitForSeconds;
				if (wait != null)
					routine.ResumeTime = Time.time + wait.Seconds;
				else if (yielded != null && IsDoneProperty(yielded.GetType()) != null)
					routine.WaitOn = yielded;
				return;
			}
		}

		internal static void StopCoroutines(Behaviour behaviour)
		{
			MonoBehaviour script = behaviour as MonoBehaviour;
			if (!(script is null))
				script._routines.Clear();
		}

		// A yielded object with an isDone property (a WWW) holds the coroutine until it is done.
		private static PropertyInfo IsDoneProperty(Type type)
		{
			PropertyInfo property;
			if (!_isDone.TryGetValue(type, out property))
			{
				property = type.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
				_isDone[type] = property != null && property.PropertyType == typeof(bool) ? property : null;
			}
			return _isDone[type];
		}

		private static bool IsDone(object waitOn)
		{
			return (bool)IsDoneProperty(waitOn.GetType()).GetValue(waitOn);
		}
	}
}
