// Stand-in for NGUI (Tasharen Entertainment): the widgets, scroll views, button message, slider and input that
// the game's scripts and the console player use. They hold their values; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

	public float alpha = 1f;
	public int width = 100;
	public int height = 100;
	public AspectRatioSource keepAspectRatio;
}

public class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled }

	public Type type;
	public float fillAmount = 1f;
}

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;
}

public class UISprite : UIBasicSprite
{
}

public class UILabel : UIWidget
{
	public string text = "";
	public int fontSize = 16;
	public Vector2 effectDistance;
}

public class UIScrollView : MonoBehaviour
{
	public void ResetPosition()
	{
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

public class UIButton : MonoBehaviour
{
}

// クリック（OnClick）で target の functionName を、押されたオブジェクトを引数に呼ぶ
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!string.IsNullOrEmpty(functionName)) Engine.Send(target != null ? target : gameObject, functionName, gameObject);
	}
}

// 値が変わると eventReceiver の functionName を新しい値で呼ぶ
public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName;
	float m_fValue = 1f;

	public float value
	{
		get { return m_fValue; }
		set
		{
			value = Mathf.Clamp01(value);
			if (m_fValue == value) return;
			m_fValue = value;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) Engine.Send(eventReceiver, functionName, value);
		}
	}
}

// 入力欄：value を代入すると label の文字も変わる
public class UIInput : MonoBehaviour
{
	public UILabel label;
	string m_sValue = "";

	public string value
	{
		get { return m_sValue; }
		set
		{
			m_sValue = value;
			if (label != null) label.text = value;
		}
	}
}
