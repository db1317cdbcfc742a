using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 合体（友情）攻撃のカットイン管理
/// CameraController.CombineCamera（タグ CombineController）に付いている
/// 参加人数（2～4人）のカットインを表示し、参加ユニットの顔を並べる
/// </summary>
public class CombineManager : MonoBehaviour
{
	/// <summary>
	/// 2人用カットイン
	/// </summary>
	public GameObject TwoPersonCutIn;
	/// <summary>
	/// 3人用カットイン
	/// </summary>
	public GameObject ThreePersonCutIn;
	/// <summary>
	/// 4人用カットイン
	/// </summary>
	public GameObject FourPersonCutIn;

	/// <summary>
	/// 合体ボタン（ゲージMAX時の強調表示）
	/// </summary>
	[SerializeField] private GameObject _combineUpButton;

	public void StartTwoPersonCutIn()
	{
		StartCutIn(TwoPersonCutIn);
	}

	public void StartThreePersonCutIn()
	{
		StartCutIn(ThreePersonCutIn);
	}

	public void StartFourPersonCutIn()
	{
		StartCutIn(FourPersonCutIn);
	}

	/// <summary>
	/// 全カットインを消す
	/// </summary>
	public void DestractAllCutIn()
	{
		GameObject[] cutIns = { TwoPersonCutIn, ThreePersonCutIn, FourPersonCutIn };
		for (int i = 0; i < cutIns.Length; i++)
		{
			if (cutIns[i] != null)
				cutIns[i].SetActive(false);
		}
	}

	/// <summary>
	/// 合体ボタンの強調を消す
	/// </summary>
	public void DisableCombineUpButton()
	{
		if (_combineUpButton != null)
			_combineUpButton.SetActive(false);
	}

	/// <summary>
	/// カットインを表示してアニメーションを最初から再生する
	/// </summary>
	private void StartCutIn(GameObject cutIn)
	{
		if (cutIn == null)
		{
			LanritecDebug.LogError("カットインが設定されていない", "CombineManager");
			return;
		}
		cutIn.SetActive(true);

		// 参加ユニットの合体カットイン画像を並べる（子の順番＝参加順）
		GameObject bmObj = GameObject.FindWithTag("BattleManager");
		BattleManager b_Mgr = (bmObj != null) ? bmObj.GetComponent<BattleManager>() : null;
		if (b_Mgr != null && b_Mgr.CombineCutInDataUnit != null)
		{
			UITexture[] faces = cutIn.GetComponentsInChildren<UITexture>(true);
			for (int i = 0; i < faces.Length && i < b_Mgr.CombineCutInDataUnit.Count; i++)
			{
				Unit unit = b_Mgr.CombineCutInDataUnit[i].GetComponent<Unit>();
				if (unit != null && unit.CBCutInDefaultTexture != null)
					faces[i].mainTexture = unit.CBCutInDefaultTexture;
			}
		}

		UITweener[] tweens = cutIn.GetComponentsInChildren<UITweener>(true);
		for (int i = 0; i < tweens.Length; i++)
		{
			tweens[i].ResetToBeginning();
			tweens[i].PlayForward();
		}
	}
}
