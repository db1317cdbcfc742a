/*
 * Stores battle stats of player units in one static list shared by every instance. Constructing
 * DataPlayerUnit replaces that list with a new empty one, so earlier entries are dropped. Until
 * the first construction, the list is null.
 */
using System.Collections.Generic;
/// <summary>
/// Battle用Playerのステータスデータ.
/// </summary>
public class DataPlayerUnit
{
	static List<PlayerUnit> _data;

	public class PlayerUnit
	{
		public int      UnitID;            //このサーバーIDは全キャラ共通。
		public int      mUnitID;
		public string   UnitName;
		public Unit_Base.eUnitType     _UnitType;
        public Unit_Base.eAttribute	_Attribute;
		public int      MAXHP;
		public int      HP;
		public int      ATK;        //SERVERでAtk_ObjのaDataから来てる。
		public int      SATK;       //マジック攻撃力    マジック無いかもだけど。
		public int      SPATK;      //スペシャル攻撃力  SP自体が固定だし。無いかもだけど。
		public int      DEF;        //防御力
		public float    SPD;        //攻撃速度（Atk_Objで参照してる奴だ。Defの3.0f-5.0fまで詳細あり）
		public float    Fast;
		public float	AtkSmashPower;
		public int      SpID;       //SpIDからDataSPが参照できる。
		public float    AttackRangeX;
		public float    AttackRangeY;
		public string   AttackHitEffect;
		public string   _bulletPref;
		public string   _deffenderPref;
		public string	SpineAssetBundle;
		public string	IconImageName;
		public int		SpineCacheLevel;
		public string	SpBtnSpriteName;
	}

    public static List<PlayerUnit> Data {
        get {
            return _data;
        }
    }

    public DataPlayerUnit(UnitData unitDataList = null)
    {
        _data = new List<PlayerUnit>();
    }

    /// <summary>
    /// 対象が存在しても存在していなくてもよい場合使用。あった場合のみここから取り出す
    /// </summary>
    public static PlayerUnit GetPlayerData(int charID)
    {
        // Matches on UnitID and returns null without logging when nothing matches. The constructor
        // must have run first, or Data is null and the call throws.
        return Data.Find(item => item.UnitID == charID);
    }
}
