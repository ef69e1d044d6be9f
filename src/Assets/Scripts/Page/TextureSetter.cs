using UnityEngine;

/// <summary>
/// 共通リソースのテクスチャを UITexture に設定する
/// </summary>
public class TextureSetter : MonoBehaviour
{
	/// <summary>
	/// CommonResourceManager のテクスチャ名
	/// </summary>
	public string TextureKeyName = string.Empty;

	private string m_pSetKeyName;

	void Start()
	{
		Reload();
	}

	void Update()
	{
		// 開始後に名前が指定された場合
		if( m_pSetKeyName != TextureKeyName )
		{
			Reload();
		}
	}

	/// <summary>
	/// テクスチャを再設定
	/// </summary>
	public void Reload()
	{
		m_pSetKeyName = TextureKeyName;
		UITexture uiTex = GetComponent<UITexture>();
		Texture2D tex = CommonResourceManager.GetTexture( TextureKeyName );
		if( uiTex != null && tex != null )
		{
			uiTex.mainTexture = tex;
		}
	}
}
