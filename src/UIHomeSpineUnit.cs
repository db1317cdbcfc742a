using System.Collections;
using UnityEngine;

/// <summary>
/// ホームを歩き回る生徒のSpineユニット（モーション確認用の表示にも使う）
/// </summary>
public class UIHomeSpineUnit : MonoBehaviour
{
	[HideInInspector] public int UnitmID;
	[HideInInspector] public bool isViewMode = false;	// モーション確認用（歩かない）

	public UnityEngine.UI.Text CharacterNameText;
	[SerializeField] private GameObject _freshmanMark;	// 新入生マーク

	private bool _isFreshman = false;
	public bool IsFreshman
	{
		get { return _isFreshman; }
		set
		{
			_isFreshman = value;
			if (_freshmanMark != null)
				_freshmanMark.SetActive(value);
		}
	}

	// 歩く範囲（ホーム床面）
	private const float AREA_MIN_X = -4.0f;
	private const float AREA_MAX_X = 4.0f;
	private const float AREA_MIN_Z = -2.5f;
	private const float AREA_MAX_Z = 0f;
	private const float MOVE_SPEED = 1.0f;		// 1秒あたり
	private const float WAIT_MIN = 1.0f;
	private const float WAIT_MAX = 3.0f;

	private SpineManager _spineManager;
	private Coroutine _crMove;

	private void Awake()
	{
		_spineManager = GetComponent<SpineManager>();
	}

	/// <summary>
	/// 歩き回り開始
	/// </summary>
	public void StartMoveUnit()
	{
		if (isViewMode)
			return;
		StopMoveUnit();
		_crMove = StartCoroutine(CrMove());
	}

	/// <summary>
	/// 歩き回り停止（その場で待機）
	/// </summary>
	public void StopMoveUnit()
	{
		if (_crMove != null)
		{
			StopCoroutine(_crMove);
			_crMove = null;
		}
		if (_spineManager != null)
			_spineManager.SetUnitAnimation(SpineManager.eUnitMotion.wait, true);
	}

	/// <summary>
	/// モーション再生（モーション確認）
	/// </summary>
	public void OnRequestAnimation(SpineManager.eUnitMotion motion, bool isLoop)
	{
		if (_spineManager != null)
			_spineManager.SetUnitAnimation(motion, isLoop);
	}

	private IEnumerator CrMove()
	{
		while (true)
		{
			// 待機
			_spineManager.SetUnitAnimation(SpineManager.eUnitMotion.wait, true);
			yield return new WaitForSeconds(Random.Range(WAIT_MIN, WAIT_MAX));

			// 次の目的地へ歩く
			Vector3 target = new Vector3(Random.Range(AREA_MIN_X, AREA_MAX_X), transform.localPosition.y, Random.Range(AREA_MIN_Z, AREA_MAX_Z));
			_spineManager.FlipX(target.x < transform.localPosition.x);
			_spineManager.SetUnitAnimation(SpineManager.eUnitMotion.move, true);
			while ((transform.localPosition - target).sqrMagnitude > 0.0001f)
			{
				transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, MOVE_SPEED * Time.deltaTime);
				yield return null;
			}
		}
	}
}
