using UnityEngine;

/// <summary>
/// 変身時にユニットの横に出すフキダシ
/// 最初に白いフキダシを光らせ、色付きのフキダシに切り替えて、時間が来たら消える
/// </summary>
public class UIHenshinFScript : MonoBehaviour
{
	/// <summary>
	/// フキダシテクスチャ（ユニットから）
	/// </summary>
	public Texture2D T_HenshinHukidashi;
	/// <summary>
	/// フキダシ白テクスチャ（ユニットから）
	/// </summary>
	public Texture2D T_HenshinHukidashiSiro;

	[SerializeField] private Renderer _hukidashiRenderer;		// 色付きを描く
	[SerializeField] private Renderer _hukidashiSiroRenderer;	// 白を描く
	[SerializeField] private float _flashTime = 0.15f;		// 白を出す時間
	[SerializeField] private float _lifeTime = 1.5f;		// 表示時間

	private float _time;

	void Start()
	{
		if (_hukidashiRenderer == null || _hukidashiSiroRenderer == null)
		{
			Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
			if (_hukidashiRenderer == null && renderers.Length > 0)
				_hukidashiRenderer = renderers[0];
			if (_hukidashiSiroRenderer == null && renderers.Length > 1)
				_hukidashiSiroRenderer = renderers[1];
		}

		if (_hukidashiRenderer != null)
		{
			_hukidashiRenderer.material.mainTexture = T_HenshinHukidashi;
			_hukidashiRenderer.enabled = false;
		}
		if (_hukidashiSiroRenderer != null)
		{
			_hukidashiSiroRenderer.material.mainTexture = T_HenshinHukidashiSiro;
			_hukidashiSiroRenderer.enabled = true;
		}
		_time = 0f;
	}

	void Update()
	{
		_time += Time.deltaTime;

		// 白 → 色付き
		if (_time >= _flashTime)
		{
			if (_hukidashiSiroRenderer != null)
				_hukidashiSiroRenderer.enabled = false;
			if (_hukidashiRenderer != null)
				_hukidashiRenderer.enabled = true;
		}

		if (_time >= _lifeTime)
			Destroy(gameObject);
	}
}
