/*
 * Tints the map sprites and swaps the cloud and ocean sprite names to match a difficulty id.
 */
using UnityEngine;

//難易度によって色を変えるスクリプト
public class MapColorMgr : MonoBehaviour
{
	[SerializeField]
	private UISprite[] _jpnMaps;
	[SerializeField]
	private UISprite _cloud_L;
	[SerializeField]
	private UISprite _cloud_R;
	[SerializeField]
	private UISprite _ocean;

	//マップ色
	private readonly Color[] COL_JPN = new Color[]
	{
		new Color(0.169f,1f,0.929f),	//スカイ
		new Color(1f,0.969f,0f),		//フォクシー
		new Color(1f,0.247f,0.855f)
		};

	private readonly string[] SPRNAME_CLOUD_L = new string[]
	{
		"map_bg_kumo01",
		"map_bg_kumo01ex",
		"map_bg_kumo01ul"
	};

	private readonly string[] SPRNAME_CLOUD_R = new string[]
	{
		"map_bg_kumo02",
		"map_bg_kumo02ex",
		"map_bg_kumo02ul"
	};

	private readonly string[] SPRNAME_OCEAN = new string[]
	{
		"map_bg_half",
		"map_bg_ex_half",
		"map_bg_ul_half"
	};

	void Start()
	{

	}

	/// <summary>
	/// difficultId is 1-based because every table is indexed with difficultId - 1: 1 picks the
	/// first color and names, 3 the last, and any value outside 1..3 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public void SetColor(int difficultId)
	{
		// Every sprite in _jpnMaps gets the same color.
		foreach(UISprite map in _jpnMaps)
		{
			map.color = COL_JPN[difficultId - 1];
		}

		_cloud_L.spriteName = SPRNAME_CLOUD_L[difficultId - 1];
		_cloud_R.spriteName = SPRNAME_CLOUD_R[difficultId - 1];


		_ocean.spriteName = SPRNAME_OCEAN[difficultId - 1];
	}
}
