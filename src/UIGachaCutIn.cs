/*
 * Plays a one-second gacha cut-in for one character. StartGachaCutIn first resets everything
 * through EndGachaCutIn, shows the cut-in and Spine objects, loads the character's cut-in sprite
 * and tints the additive background by attribute. It then schedules the same reset and hides its
 * own GameObject after the delay. The three alpha setters let other code fade the sprites
 * separately from that sequence.
 */
using UnityEngine;

public class UIGachaCutIn : MonoBehaviour
{
	public GameObject GachaCutinBG_1;
	public GameObject GachaCutinBG_2;
	public GameObject GachaKojo;
	public GameObject GachaName;
	public GameObject GachaCutInObj;
	public GameObject GachaCutinBGTop;
	public GameObject GachaCutinBGBottom;
	public GameObject SpineObj;
	public GameObject SPCutinBG_Additive;
	Color32 BGRed = new Color32(0xff, 0x36, 0x00, 0xff);
	Color32 BGWater = new Color32(0x00, 0x6a, 0xd7, 0xff);
	Color32 BGWood = new Color32(0x04, 0xa0, 0x01, 0xff);
	Color32 BGLight = new Color32(0xc9, 0x8a, 0x00, 0xff);
	Color32 BGDark = new Color32(0x82, 0x00, 0xc4, 0xff);

	void Awake()
	{
		
	}

	//ガチャレアリティ演出
	public void StartGachaCutIn(int mUnitID = 0)
	{
		EndGachaCutIn();
		float waittime = 1.0f;
		GachaCutInObj.SetActive(true);
		SpineObj.SetActive(true);
		SpineObj.GetComponent<UIGachaSpineUnit>().OnPlaySpMotion(mUnitID);
		// mUnitID must exist in DataMaster.mChar, because Find returns null otherwise and reading
		// .id throws. The sprite is replaced only when the asset dictionary holds "SpCutIn.png",
		// so the reset above leaves it null when it is absent.
		var dic = ABLoaderSpineChar.GetAssetDic(DataMaster.mChar.Find(c => c.id == mUnitID).id);
		//キャラクター画像
		if (dic.ContainsKey("SpCutIn.png"))
			this.GachaCutInObj.GetComponent<SpriteRenderer>().sprite = 
				Sprite.Create(dic["SpCutIn.png"] as Texture2D, new Rect(0, 0, 1024, 640), new Vector2(0.5f, 0.5f));

		// If the attribute matches no case, col stays new Color(), which is transparent black with
		// all channels 0.
		Color col = new Color();

		Unit_Base.eAttribute attzoku = (Unit_Base.eAttribute)DataMaster.mChar.Find(c => c.id == mUnitID).m_attribute_id;
		switch (attzoku)
		{
			case Unit_Base.eAttribute.None:
				col = new Color32(0xff, 0xff, 0xff, 255);
				break;
			case Unit_Base.eAttribute.Fire:
				col = BGRed;
				break;
			case Unit_Base.eAttribute.Water:
				col = BGWater;
				break;
			case Unit_Base.eAttribute.Wood:
				col = BGWood;
				break;
			case Unit_Base.eAttribute.Light:
				col = BGLight;
				break;
			case Unit_Base.eAttribute.Darkness:
				col = BGDark;
				break;
			default:
				break;
		}

		SPCutinBG_Additive.GetComponent<SpriteRenderer>().color = col;	

		// Runs only if this GameObject is active when the coroutine starts; after one second it
		// resets the parts and then deactivates the whole object.
		StartCoroutine(LanritecUtil.Instance.DelayAction(waittime, () =>
			{
				this.EndGachaCutIn();
				this.gameObject.SetActive(false);
			}));
	}

	/// <summary>
	/// Puts the parts back in their start state: hidden, the cut-in at x = 10 and the kojo at x =
	/// -10, both with alpha 0, and the sprite cleared so a unit without a cut-in image doesn't show
	/// the previous one.
	/// </summary>
	public void EndGachaCutIn()
	{
		GachaCutInObj.SetActive(false);
		SpineObj.SetActive(false);
		this.GachaCutInObj.transform.localPosition = new Vector3(10, 0, 0);
		this.GachaKojo.transform.localPosition = new Vector3(-10, 0, 0);
		this.GachaCutInObj.GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, 0);
		this.GachaKojo.GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, 0);
		this.GachaCutInObj.GetComponent<SpriteRenderer>().sprite = null;
	}

	/// <summary>
	/// value is cast to byte, so it is expected in 0–255; for example 127.9 becomes alpha 127,
	/// about half. RGB is always forced to white.
	/// </summary>
	public void AlphaChangeSPCutInObj(float value)
	{
		this.GachaCutInObj.GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, (byte)value);
	}

	public void AlphaChangeSPKojo(float value)
	{
		this.GachaKojo.GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, (byte)value);
	}
	public void AlphaChangeSPName(float value)
	{
		this.GachaName.GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, (byte)value);
	}
}
