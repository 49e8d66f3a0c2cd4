// Small helpers the level builders share: make objects under a parent, add NGUI controls joined to script methods.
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

	// An EventDelegate to target.method with args, "$self" replaced by self.
	static EventDelegate Call(Object target, string method, object[] args, Object self)
	{
		object[] parameters = new object[args != null ? args.Length : 0];
		for (int i = 0; i < parameters.Length; i++)
			parameters[i] = (args[i] as string) == "$self" ? self : args[i];
		return new EventDelegate(target, method, parameters);
	}
}
