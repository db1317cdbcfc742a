using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// マスターデータ取得 (resource/get_master, t=テーブル名、空ならすべて)
/// 応答: {"data_list":{"error_code":"0","mChar":[{...},...],"mItem":[...],...}}
///   data_list にDataMasterのリスト名(mCurrency, mChar...)ごとの配列。要素はそのクラスのフィールド名と値
///   （数値は数値でも文字列でもよい。List&lt;int&gt;は数値の配列）
/// 受け取ったテーブルはDataMasterの同名のリストを置き換える
/// </summary>
public class Api_01002_GetMaster
	: LanritecApi
	, LanritecApi.LanritecApiCallback
{
	private Dictionary<string, object> _dataList;

	void LanritecApi.LanritecApiCallback.OnAnalyzeJson(LanritecApi.LanritecApiRes res)
	{
		Dictionary<string, object> root = null;
		try
		{
			root = MiniJSON.Json.Deserialize(res.WwwText) as Dictionary<string, object>;
		}
		catch (System.Exception)
		{
		}
		object dataList;
		if (root == null || !root.TryGetValue("data_list", out dataList) || !(dataList is Dictionary<string, object>))
		{
			res.ErrorCode = 98003001;
			return;
		}
		_dataList = (Dictionary<string, object>)dataList;
		object errorCode;
		if (!_dataList.TryGetValue("error_code", out errorCode) || errorCode == null)
		{
			res.ErrorCode = 98004001;
			return;
		}
		if (!int.TryParse(Convert.ToString(errorCode, CultureInfo.InvariantCulture), out res.ApiResponse))
		{
			res.ApiResponse = -1;
			res.ErrorCode = 98004002;
			return;
		}
	}

	void LanritecApi.LanritecApiCallback.OnAnalyzeData(LanritecApi.LanritecApiRes res)
	{
		try
		{
			foreach (KeyValuePair<string, object> table in _dataList)
			{
				if (table.Key == "error_code")
				{
					continue;
				}
				FieldInfo listField = typeof(DataMaster).GetField(table.Key, BindingFlags.Public | BindingFlags.Static);
				if (listField == null || !listField.FieldType.IsGenericType
					|| listField.FieldType.GetGenericTypeDefinition() != typeof(List<>))
				{
					LanritecDebug.LogWarning("不明なマスターテーブル: " + table.Key, GetType().Name);
					continue;
				}
				listField.SetValue(null, MakeList(listField.FieldType, table.Value as List<object>));
			}
		}
		catch (System.Exception e)
		{
			LanritecDebug.LogWarning("マスターデータ解析失敗: " + e.Message, GetType().Name);
			res.ErrorCode = 98005001;
		}
	}

	void LanritecApi.LanritecApiCallback.OnFinish(LanritecApi.LanritecApiRes res)
	{
	}

	void LanritecApi.LanritecApiCallback.OnError(LanritecApi.LanritecApiRes res)
	{
	}

	public static IEnumerator CrApiComm(string tableName = "")
	{
		Api_01002_GetMaster api = GameManager.Instance.gameObject.AddComponent<Api_01002_GetMaster>();
		Dictionary<string, string> body = new Dictionary<string, string>();
		body["t"] = tableName;
		api.StartApiComm(1002, "resource/get_master", body, api, true, true);
		IEnumerator cr = api.CrIsDone();
		yield return GameManager.Instance.StartCoroutine(cr);
		yield return cr.Current;
	}

	#region 変換
	private static object MakeList(Type listType, List<object> src)
	{
		if (src == null)
		{
			throw new System.Exception("テーブルが配列でない");
		}
		IList list = (IList)Activator.CreateInstance(listType);
		Type elemType = listType.GetGenericArguments()[0];
		foreach (object one in src)
		{
			list.Add(ConvertValue(elemType, one));
		}
		return list;
	}

	private static object MakeElement(Type type, Dictionary<string, object> src)
	{
		object obj = Activator.CreateInstance(type);
		foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			object value;
			if (f.IsInitOnly || !src.TryGetValue(f.Name, out value))
			{
				continue;
			}
			f.SetValue(obj, ConvertValue(f.FieldType, value));
		}
		return obj;
	}

	private static object ConvertValue(Type type, object value)
	{
		if (value == null)
		{
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}
		if (type == typeof(string))
		{
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
		if (type.IsEnum)
		{
			string s = Convert.ToString(value, CultureInfo.InvariantCulture);
			long num;
			if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out num))
			{
				return Enum.ToObject(type, num);
			}
			return Enum.Parse(type, s, true);
		}
		if (type == typeof(bool))
		{
			string s = Convert.ToString(value, CultureInfo.InvariantCulture);
			bool b;
			if (bool.TryParse(s, out b))
			{
				return b;
			}
			return Convert.ToInt64(s, CultureInfo.InvariantCulture) != 0;
		}
		if (type.IsPrimitive || type == typeof(decimal))
		{
			if (value is string && ((string)value).Length == 0)
			{
				return Activator.CreateInstance(type);
			}
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
		if (type.IsArray)
		{
			List<object> src = value as List<object> ?? new List<object>();
			Array array = Array.CreateInstance(type.GetElementType(), src.Count);
			for (int i = 0; i < src.Count; i++)
			{
				array.SetValue(ConvertValue(type.GetElementType(), src[i]), i);
			}
			return array;
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
		{
			return MakeList(type, value as List<object> ?? new List<object>());
		}
		Dictionary<string, object> dic = value as Dictionary<string, object>;
		if (dic != null)
		{
			return MakeElement(type, dic);
		}
		throw new System.Exception("変換できない値: " + type.Name);
	}
	#endregion
}
