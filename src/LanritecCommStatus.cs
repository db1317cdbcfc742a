/*
 * Holds one shared snapshot of network activity and download progress for display. The setters
 * flag sends, receipts and download details. GetCommStatus returns a copy and then clears the
 * flags and the type, so each send or receipt reaches only one poll.
 */
using System;

public static class LanritecCommStatus {
	public class Status : ICloneable {
		public bool Send;
		public bool Recv;
		public eResDlType ResDlType;
		public string ResourceName;
		public long SizeDownloaded;
		public long SizeTotal;
		public int totalCount;
		public int currectCount;
		
		public object Clone() {
			return MemberwiseClone();
		}
	}

	public enum eResDlType {
		None,				// 待機中
		BulkDownload,		// dataファイルの一括ダウンロード
	}

	//----------------------------------------------------------
	// プライベート 変数
	//----------------------------------------------------------
	private static Status _status = new Status();

	//----------------------------------------------------------
	// パブリック メソッド
	//----------------------------------------------------------
	public static void SetCommSend() {
		_status.Send = true;
	}

	public static void SetCommRecv() {
		_status.Recv = true;
	}

	public static void SetResourceDownloadInfo(
		eResDlType resDlType, string resourceName, long sizeDownloaded, long sizeTotal, int totalCount, int currectCount) {
		_status.ResDlType = resDlType;
		_status.ResourceName = resourceName;
		_status.SizeDownloaded = sizeDownloaded;
		_status.SizeTotal = sizeTotal;
		_status.totalCount = totalCount;
		_status.currectCount = currectCount;
	}

	public static Status GetCommStatus() {
		// The copy is taken before the reset. The indicator shows S and R or spaces, e.g. [S, ]
		// after a send with no reply yet.
		Status status = (Status)_status.Clone();
		_status.Send = false;
		_status.Recv = false;
		_status.ResDlType = eResDlType.None;

		LanritecDebugInfo.Instance.BaseInfoAppend = string.Format("[{0},{1}]", (status.Send?"S":" "), (status.Recv?"R":" "));

		return status;
	}
}
