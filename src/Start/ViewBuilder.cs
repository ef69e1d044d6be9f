/*
 * Creates the GameObject trees that scenes and views are built from. Every helper goes through
 * Child, which parents the new object only when a parent is given. The other helpers add NGUI
 * components and wire callbacks by storing the receiver's GameObject and a method name. An event
 * then reaches each component on that object that has a method of that name.
 */
using UnityEngine;

/// <summary>
/// シーンとプレハブ（ビュー）を組み立てる補助。Unity エディタのシーン・プレハブの代わりに、
/// スクリプトの public フィールドが求めるオブジェクトを最小限のツリーで作る。
/// </summary>
public static class ViewBuilder
{
	/// <summary>子オブジェクト（parent が null ならルート）</summary>
	public static GameObject Child( GameObject parent, string name )
	{
		GameObject obj = new GameObject( name );
		if( parent != null )
		{
			obj.transform.parent = parent.transform;
		}
		return obj;
	}

	/// <summary>コンポーネント付きの子オブジェクト</summary>
	public static T Add<T>( GameObject parent, string name ) where T : Component
	{
		return Child( parent, name ).AddComponent<T>();
	}

	public static UILabel Label( GameObject parent, string name, string text = "" )
	{
		UILabel lbl = Add<UILabel>( parent, name );
		lbl.text = text;
		return lbl;
	}

	public static UITexture Tex( GameObject parent, string name )
	{
		return Add<UITexture>( parent, name );
	}

	/// <summary>クリックで receiver のメソッドを呼ぶボタン（NGUI UIButtonMessage）</summary>
	public static GameObject Button( GameObject parent, string name, Component receiver, string method )
	{
		GameObject obj = Child( parent, name );
		Bind( obj, receiver, method );
		return obj;
	}

	public static void Bind( GameObject obj, Component receiver, string method )
	{
		// Every bound object gets a UITexture and a UIButton, so callers can read the button's
		// UITexture as soon as Button returns.
		obj.AddComponent<UITexture>();
		obj.AddComponent<UIButton>();
		UIButtonMessage msg = obj.AddComponent<UIButtonMessage>();
		msg.target = receiver.gameObject;
		msg.functionName = method;
	}

	/// <summary>文字入力（NGUI UIInput）。入力先のラベルを返す</summary>
	public static UILabel Input( GameObject parent, string name )
	{
		UIInput input = Add<UIInput>( parent, name );
		input.label = Label( input.gameObject, "Label" );
		return input.label;
	}

	/// <summary>値の変更を receiver のメソッドへ知らせるスライダー</summary>
	public static UISlider Slider( GameObject parent, string name, Component receiver, string method )
	{
		UISlider slider = Add<UISlider>( parent, name );
		slider.eventReceiver = receiver.gameObject;
		slider.functionName = method;
		return slider;
	}

	/// <summary>ポップアップ・ページのルート（UIWidget と本体スクリプト、CloseBtn）</summary>
	public static T Root<T>( string name, string closeMethod = null ) where T : MonoBehaviour
	{
		GameObject obj = Child( null, name );
		obj.AddComponent<UIWidget>();
		T com = obj.AddComponent<T>();
		// Without a close handler no CloseBtn child exists, and a later lookup of CloseBtn on the
		// root finds nothing.
		if( closeMethod != null )
		{
			Button( obj, "CloseBtn", com, closeMethod );
		}
		return com;
	}
}
