using UnityEngine;

/// <summary>
/// アルバム画像データ
/// </summary>
public class AlbumImageData
{
	/// <summary>
	/// アルバムID
	/// </summary>
	public string id;

	/// <summary>
	/// アルバム画像
	/// </summary>
	public Texture2D album_image;

	/// <summary>
	/// サムネイル画像
	/// </summary>
	public Texture2D thumb_image;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="id"></param>
	public AlbumImageData(string id)
	{
		this.id = id;
	}
}
