/*
 * Builds a view of the current event from the master tables and filters it by each part's time
 * window. MakeEventData must run first: it copies the event list, then for the character and
 * currency tables takes the event id from the first record, keeps only records with that id, and
 * creates a Period from the matching event row. GetMasterData then fills the shared Master
 * object's character and currency lists only while the current server time lies inside each
 * period. GetCharaMagnificationSum reads whatever list the last GetMasterData call left there.
 */
using System.Collections.Generic;
using System;
using static ApiDef;

public class DataEvent
{
    private const string _tagLog = "DataEvent";

    /// <summary>
    /// Instance
    /// </summary>
    public static DataEvent Instance;

    /// <summary>
    /// マスタデータ
    /// </summary>
    private Master MasterData = new Master();

    /// <summary>
    /// イベントキャラクタリスト
    /// </summary>
    private List<EventChar> _eventChar;

    /// <summary>
    /// イベント通貨リスト
    /// </summary>
    private List<EventCurrency> _eventCurrency;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public DataEvent()
    {
        // Each new instance replaces the static Instance.
        Instance = this;
    }

    /// <summary>
    /// イベントデータ生成指示
    /// </summary>
    public void MakeEventData()
    {
        // Calling this again rebuilds the periods and private lists from the current master
        // tables.
        MakeEventMaster();
        MakeEventCharMaster();
        MakeEventCurrencyMaster();
    }

    /// <summary>
    /// データの取得
    /// </summary>
    /// <returns></returns>
    public Master GetMasterData()
    {
        // --------- ここから ---------
        // サーバで残り時間チェック行えば
        // 必要なくなる処理です
        // --------- ここまで ---------

        MasterData.CharData = SetEventData(MasterData.CharPeriod, _eventChar);
        // The same Master object is changed and returned on every call, so a caller holding it
        // sees a list turn null once its period ends.
        MasterData.CurrencyData = SetEventData(MasterData.CurrencyPeriod, _eventCurrency);
        return MasterData;
    }

    /// <summary>
    /// イベントデータの設定
    /// </summary>
    /// <param name="p"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    private T SetEventData<T>(Period p, T data) where T : class
    {
        if (p == null) return null;

        // A null period or a remaining time of -1 yields null; at the exact end moment the
        // remaining time is 0, so the data is still returned.
        return p.GetRemainTime() >= 0 ? data : null;
    }

    /// <summary>
    /// イベントデータ生成制御
    /// </summary>
    private void MakeEventDataCtrl<TMaster, TData>(
        ref List<TMaster> master,
        ref Period period,
        ref List<TData> masterData,
        ref List<TData> privateData,
        Func<List<TMaster>, int> GetID,
        Func<TMaster, int, TData> SetData)
        where TData : class
    {
        // Clearing first means an empty master table leaves that part inactive; privateData is not
        // cleared here, but with a null period GetMasterData never returns it.
        period = null;
        masterData = null;

        // --------- ここから ---------
        // マスタのデータが存在しない
        // 対象イベントではないとみなす
        // --------- ここまで ---------
        if (master.Count == 0) return;

        // --------- ここから ---------
        // イベントIDはイベントに参加する
        // マスタ達が持つIDは必ず全て同じ
        //
        // 注：
        // 別のイベント共通連動したいケースが
        // 出でくる場合は個別対応すること
        // --------- ここまで ---------
        int eventId = GetID(master);

        // 任意（主に通貨）データ作成
        privateData = new List<TData>();
        // Records whose event id differs from the first record's are dropped when SetData returns
        // null, so only one event is served.
        foreach (var item in master)
        {
            var data = SetData(item, eventId);
            if (data != null) privateData.Add(data);
        }

        // 時間作成
        period = Period.CreateData(eventId);
    }

    /// <summary>
    /// イベント関連のマスターデータ生成
    /// </summary>
    private void MakeEventMaster()
    {
        MasterData.EventInfo = DataMaster.mEvent;
    }

    /// <summary>
    /// イベントキャラクタのマスターデータ生成
    /// </summary>
    private void MakeEventCharMaster()
    {
        MakeEventDataCtrl(
            ref DataMaster.mEventChar,
            ref MasterData.CharPeriod,
            ref MasterData.CharData,
            ref _eventChar,
            ((master) =>
            {
                // The first record decides the event id; the table cannot be empty here because of
                // the count check.
                return master[0].m_event_id;
            }),
            ((master, eventId) =>
            {
                if (master.m_event_id != eventId)
                {
                    LanritecDebug.LogError("イベント特効キャラマスタに複数のm_event_idが存在する。(１種類しか許容しない仕様)", _tagLog);
                    return null;
                }
                return new EventChar()
                {
                    m_char_id = master.m_char_id,
                    magnification = master.magnification,
                };
            })
        );
    }

    /// <summary>
    /// キャラを所持している倍率を算出し返す
    /// </summary>
    /// <returns></returns>
    public int GetCharaMagnificationSum()
    {
        int res = 0;
        // With no active character data the multiplier is 1 rather than 0.
        if (MasterData.CharData == null) return 1;
        foreach (var item in MasterData.CharData)
        {
            if (DataUserInfo.Data.HasChara(item.m_char_id))
            {
                res += item.magnification;
            }
        }

        // Sums the magnifications of owned characters; owning ones worth 2 and 3 gives 5, and
        // owning none gives 1.
        return res == 0 ? 1 : res;
    }

    /// <summary>
    /// イベント通貨のマスターデータ生成
    /// </summary>
    private void MakeEventCurrencyMaster()
    {
        MakeEventDataCtrl(
            ref DataMaster.mEventCurrency,
            ref MasterData.CurrencyPeriod,
            ref MasterData.CurrencyData,
            ref _eventCurrency,
            ((master) =>
            {
                return master[0].m_event_id;
            }),
            ((master, eventId) =>
            {
                if (master.m_event_id != eventId)
                {
                    LanritecDebug.LogError("イベント通貨マスタに複数のm_event_idが存在する。(１種類しか許容しない仕様)", _tagLog);
                    return null;
                }
                // The record's own id is stored as the item id.
                return new EventCurrency()
                {
                    m_item_id = master.id,
                };
            })
        );
    }

    /// <summary>
    /// マスタデータ格納クラス
    /// </summary>
    public class Master
    {
        public List<DataMaster.Event> EventInfo;
        public Period CharPeriod;
        public List<EventChar> CharData;
        public Period CurrencyPeriod;
        public List<EventCurrency> CurrencyData;
    }

    /// <summary>
    /// 開催期間
    /// </summary>
    public class Period
    {
        public int EventId;
        public long Start;
        public long End;
        public int RemainTime;

        /// <summary>
        /// データ作成
        /// </summary>
        /// <param name="eventId"></param>
        /// <returns></returns>
        public static Period CreateData(int eventId)
        {
            // An event id with no event row returns null after logging, which keeps that part's
            // list hidden.
            var info = DataMaster.mEvent.Find((d) => { return d.id == eventId; });
            if (info == null)
            {
                LanritecDebug.LogError("イベントIDが存在しない。(イベントマスタデータに問題がある)", _tagLog);
                return null;
            }

            return new Period()
            {
                EventId = eventId,
                Start = info.start,
                End = info.end,
            };
        }
        public int GetRemainTime()
        {
            // Start and End are compared with the server-converted time divided by 1000, so they
            // must be in that same unit.
            long now = LanritecApi.GetNowTimeConvServer() / 1000;

            if (Start > now || now > End)
            {
                return -1;
            }

            // Inside the window this returns the units left, also cached in RemainTime: Start 100,
            // End 500 and now 300 give 200.
            RemainTime = (int)(End - now);

            return RemainTime;
        }
    }
    /// <summary>
    /// イベントキャラデータクラス
    /// </summary>
    public class EventChar
    {
        public int m_char_id;
        public int magnification;
    }
    /// <summary>
    /// イベント通貨データクラス
    /// </summary>
    public class EventCurrency
    {
        public int m_item_id;
    }
}
