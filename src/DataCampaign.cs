/*
 * Holds the campaign list and the received-present list in one shared instance.
 */
using System.Collections.Generic;

/// <summary>
/// キャンペーン情報
/// </summary>
public class DataCampaign
{
	//--------------------------------------------
	// パラメータ
	//--------------------------------------------
	public static DataCampaign	Data;
	
	public List< ApiDef.campaignData >	CampaignList			= new List< ApiDef.campaignData >();
    
    // プレゼント受け取り確認用
    public List< ApiDef.t_presentData >	ReceivePresents	= new List< ApiDef.t_presentData >();
    
    //--------------------------------------------
    public DataCampaign()
    {
        // Each construction replaces the static Data, so other code reaches the most recently
        // built instance through DataCampaign.Data.
        Data = this;
    }
}
