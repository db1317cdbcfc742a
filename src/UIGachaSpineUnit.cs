/*
 * Plays a character's special attack on the gacha screen. It swaps the spine data to the given
 * unit, starts the spattack motion and plays the effect skeleton when effect data loads for that
 * unit. It then plays the unit's gacha voice.
 */
using UnityEngine;

public class UIGachaSpineUnit : MonoBehaviour
{
	private SpineManager _spineManager;

	private GameObject EffectSkeletonObj;

	private SkeletonAnimation EffectSkeletonAnimation;

	private void Awake()
	{
		_spineManager = GetComponent<SpineManager>();
		// Cached once here; OnPlaySpMotion uses both the SpineManager and this child.
		EffectSkeletonObj = base.transform.FindChild("EffectSkeletonAnimation").gameObject;
		if (EffectSkeletonObj != null)
		{
			EffectSkeletonAnimation = EffectSkeletonObj.GetComponent<SkeletonAnimation>();
		}
	}

	private void Start()
	{
	}

	public void OnPlaySpMotion(int UnitmID)
	{
		ABLoaderSpineChar.ChangeSpineData(base.gameObject, UnitmID);
		// Parses "spattack" into the motion enum, ignoring case, and starts it on the swapped
		// skeleton.
		_spineManager.SetUnitAnimation((SpineManager.eUnitMotion)(int)System.Enum.Parse(typeof(SpineManager.eUnitMotion), "spattack", true), false);
		// The effect plays only if the effect skeleton exists and effect1 data loaded for this
		// unit. Its renderer is switched on first if it was hidden.
		if (EffectSkeletonAnimation.skeleton != null && ABLoaderSpineChar.ChangeSpineEffectData(base.gameObject, UnitmID, ABLoaderSpineChar.eEffectState.effect1))
		{
			if (!EffectSkeletonObj.GetComponent<MeshRenderer>().enabled)
			{
				EffectSkeletonObj.GetComponent<MeshRenderer>().enabled = true;
			}
			EffectSkeletonAnimation.state.SetAnimation(0, "01_spattack", false);
		}
		VoiceController.Instance.PlayVoice(UnitmID, VoiceController.eVoiceCategory.Gacha);
	}
}
