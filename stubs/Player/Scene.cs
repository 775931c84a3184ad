// Stand-in for the Unity scene files, which are not written: Build gives every scene what the code
// shows every scene holding, then that scene's own objects (the method named after the scene with
// "Scene" after it, in the files of this folder: a file per scene or group of scenes). No art: the
// sprites are blank. The members below are what those builders share.
using System;
using System.Reflection;
using UnityEngine;

public static partial class Scene
{
	public static void Build(string scene)
	{
		// The main camera (popups place themselves by its iPadCameraAdjust), the state machine's hook
		// and the GlobalUIController that the buttons call.
		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<iPadCameraAdjust>();
		new GameObject("StateMachine").AddComponent<StateMachineUnityHook>();
		new GameObject("GlobalUIController") { tag = "GlobalUIController" }.AddComponent<GlobalUIController>();
		MethodInfo own = typeof(Scene).GetMethod(scene + "Scene", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
		if (own != null)
			own.Invoke(null, null);
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	public static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = Child(parent, name);
		return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
	}

	// A field of the object's class or of a class it derives from, private ones too.
	public static void Set(object target, string field, object value)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(target, value); return; }
		}
		throw new MissingFieldException(field);
	}

	// A button whose tap calls that method of the script.
	public static UIButton Button(GameObject parent, string name, MonoBehaviour script, string method)
	{
		UIButton button = Child<UIButton>(parent, name);
		button.scriptWithMethodToInvoke = script;
		button.methodToInvoke = method;
		return button;
	}

	// A button whose tap calls that handler of the scene's GlobalUIController.
	public static UIButton Button(GameObject parent, string name, string handler)
	{
		return Button(parent, name, UnityEngine.Object.FindObjectOfType<GlobalUIController>(), handler);
	}

	// An object of the scene with the tag the code finds it by.
	public static GameObject Tagged(string name, string tag)
	{
		return new GameObject(name) { tag = tag };
	}

	public static ScrollBar ScrollBar(GameObject parent, string name)
	{
		ScrollBar bar = Child<ScrollBar>(parent, name);
		Set(bar, "_background", Child<SimpleSprite>(bar.gameObject, "Background"));
		Set(bar, "_bar", Child<SimpleSprite>(bar.gameObject, "Bar"));
		return bar;
	}
}
