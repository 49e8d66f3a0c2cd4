// Small helpers the level builders share: make objects under a parent, add NGUI controls joined to script methods.
using System.Collections.Generic;
using UnityEngine;

public static class SceneKit
{
	// A new object under parent (null: at the scene root).
	public static GameObject Obj(string name, GameObject parent = null)
	{
		return Obj(name, parent != null ? parent.transform : null);
	}

	public static GameObject Obj(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
		}
		return go;
	}

	// A button whose onClick calls target.method(args); "$self" in args stands for the button.
	public static UIButton Button(string name, GameObject parent, Object target, string method, params object[] args)
	{
		GameObject go = Obj(name, parent);
		UIButton button = go.AddComponent<UIButton>();
		if (button.onClick == null)
			button.onClick = new List<EventDelegate>();
		if (target != null && method != null)
			button.onClick.Add(Call(target, method, args, button));
		return button;
	}

	// A toggle started at value whose onChange calls target.method(args); "$self" in args stands for the toggle.
	public static UIToggle Toggle(string name, GameObject parent, bool value, Object target, string method, params object[] args)
	{
		GameObject go = Obj(name, parent);
		UIToggle toggle = go.AddComponent<UIToggle>();
		toggle.value = value;
		if (toggle.onChange == null)
			toggle.onChange = new List<EventDelegate>();
		if (target != null && method != null)
			toggle.onChange.Add(Call(target, method, args, toggle));
		return toggle;
	}

	public static UILabel Label(string name, GameObject parent, string text)
	{
		GameObject go = Obj(name, parent);
		UILabel label = go.AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	// A blank box: a renderer with local bounds of that size and a box collider of that size, at position (local to parent).
	public static GameObject Box(string name, GameObject parent, Vector3 position, Vector3 size, string layer = null)
	{
		GameObject go = Obj(name, parent);
		go.transform.localPosition = position;
		if (layer != null)
			go.layer = LayerMask.NameToLayer(layer);
		Renderer renderer = go.AddComponent<Renderer>();
		renderer.localBounds = new Bounds(Vector3.zero, size);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		return go;
	}

	// An EventDelegate to target.method with args, "$self" replaced by self.
	public static EventDelegate Call(Object target, string method, object[] args, Object self)
	{
		object[] parameters = new object[args != null ? args.Length : 0];
		for (int i = 0; i < parameters.Length; i++)
			parameters[i] = (args[i] as string) == "$self" ? self : args[i];
		return new EventDelegate(target, method, parameters);
	}
}
