using UnityEngine;

/// <summary>
/// 有効な間、オブジェクトをPositionへ移動させる
/// </summary>
public class LanritecAnimationScript : MonoBehaviour
{
	public Vector3	Position;			// 移動先(ローカル座標)
	public float	Speed = 8.0f;		// 追従の速さ

	/// <summary>移動中か</summary>
	public bool isPlaying {
		get { return enabled && transform.localPosition != Position; }
	}

	void Update()
	{
		Vector3 now = transform.localPosition;
		if (now == Position) {
			return;
		}
		Vector3 next = Vector3.Lerp(now, Position, Mathf.Clamp01(Speed * Time.deltaTime));
		if ((next - Position).sqrMagnitude < 0.0001f) {
			next = Position;
		}
		transform.localPosition = next;
	}
}
