/*
 * Assembles the gacha student list of up to five entries in three passes: active-deck members
 * first, then characters queued through AddFreshman, then shuffled owned characters until the list
 * is full. Every addition goes through AddStudent, which skips duplicates and overflow, except
 * that a freshman replaces an existing entry for the same character. The freshman queue is kept in
 * PlayerPrefs, cached in _freshman after the first load, and written back after each push or pop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ガチャの生徒データクラス
/// </summary>
public class DataStudent
{
	/// <summary>
	/// This cap is enforced by AddStudent and by both fill loops.
	/// </summary>
	private const int MaxStudents = 5;
	public static DataStudent Instance;

	/// <summary>
	/// Stays null until LoadFreshmanList first runs; after that, every load reuses this object.
	/// </summary>
	private Freshman _freshman;

	/// <summary>
	/// 選択の種類
	/// </summary>
	public enum SelectionType
	{
		DeckMember = 0,	// デッキ編成
		Freshman,		// 新人
		Random			// ランダム
	}

	/// <summary>
	/// 生徒情報
	/// </summary>
	public class Student
	{
		public int MCharId;				// 生徒マスターID
		public SelectionType Type;		// 選択の種類

		public Student(int m_char_id, SelectionType type)
		{
			MCharId = m_char_id;
			Type = type;
		}
	}

	/// <summary>
	/// 新人情報
	/// </summary>
	private class Freshman
	{
		public List<int> MCharId = new List<int>();
	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public DataStudent()
	{
		Instance = this;
	}

	/// <summary>
	/// 生徒リスト取得
	/// </summary>
	public List<Student> GetStudents()
	{
		List<Student> students = new List<Student>();

		// デッキ編成の生徒をセット
		SetFixedStudents(ref students);

		// 新人ガチャ対象者のセット
		bool is_save = SetFreshmanStudents(ref students);

		// 新人ガチャ情報の保存
		if (is_save == true) {
			PlayerPrefs.Save();
		}

		// 足りない分はランダムで埋める。
		SetRandomStudents(ref students);

		return students;
	}

	/// <summary>
	/// 固定メンバーのセット
	/// </summary>
	private void SetFixedStudents(ref List<Student> students)
	{
		ApiDef.t_deckData deck = DataUserInfo.Data.GetActiveDeck();
		if (deck == null) {
			return;
		}

		foreach (DataUserInfo.CharDtatRef member in deck.CharData) {
			if (member == null) {
				continue;
			}
			AddStudent(ref students, member.m_char.id, SelectionType.DeckMember);
		}
	}

	/// <summary>
	/// 新人ガチャ対象者のセット
	/// </summary>
	private bool SetFreshmanStudents(ref List<Student> students)
	{
		bool is_save = false;

		// The loop stops when the list is full or the queue is empty. A freshman that duplicates a
		// deck member is swapped in without growing the list, so the loop keeps popping. Freshmen
		// still queued once the list is full wait for the next call.
		while (students.Count < MaxStudents) {
			int m_char_id = GetFreshman();
			if (m_char_id < 0) {
				break;
			}

			AddStudent(ref students, m_char_id, SelectionType.Freshman);
			is_save = true;
		}

		return is_save;
	}

	/// <summary>
	/// ランダムに生徒をセットする
	/// </summary>
	private void SetRandomStudents(ref List<Student> students)
	{
		List<ApiDef.t_charData> charList = new List<ApiDef.t_charData>(DataUserInfo.Data.CharList);
		for (int i = charList.Count - 1; i > 0; i--) {
			// Fisher–Yates shuffle on a copy, so CharList keeps its own order. The integer Range
			// excludes its upper bound, so with three characters i=2 picks j from 0..2 and i=1
			// picks from 0..1.
			int j = UnityEngine.Random.Range(0, i + 1);
			ApiDef.t_charData tmp = charList[i];
			charList[i] = charList[j];
			charList[j] = tmp;
		}

		foreach (ApiDef.t_charData chara in charList) {
			if (students.Count >= MaxStudents) {
				break;
			}
			AddStudent(ref students, chara.CharId, SelectionType.Random);
		}
	}

	/// <summary>
	/// 生徒情報を追加する
	/// </summary>
	private void AddStudent(ref List<Student> students, int m_char_id, SelectionType type)
	{
		// 重複チェック
		int dupe_index = students.FindIndex((Student d) => { return d.MCharId == m_char_id; });
		if (dupe_index >= 0) {
			// 新人ガチャの場合は、既存の情報を置き換える。
			if (type != SelectionType.Freshman) {
				return;
			}
			// The old entry is removed and the freshman is appended at the end, so its position
			// moves.
			students.RemoveAt(dupe_index);
		}

		// 上限チェック
		if (students.Count >= MaxStudents) {
			return;
		}

		// 情報を追加
		students.Add(new Student(m_char_id, type));
	}

	/// <summary>
	/// 新人情報を追加する
	/// </summary>
	public void AddFreshman(int m_char_id)
	{
		// 新人情報のロード
		LoadFreshmanList();

		// 新人情報の追加
		_freshman.MCharId.Add(m_char_id);

		// 新人情報の保存
		SaveFreshmanList();
	}

	/// <summary>
	/// 新人生徒を取得する
	/// </summary>
	private int GetFreshman()
	{
		// 新人情報のロード
		LoadFreshmanList();

		if (_freshman.MCharId.Count == 0) {
			return -1;
		}

		// 先頭要素を取得して削除
		int m_char_id = _freshman.MCharId[0];
		// The queue is first-in first-out: the oldest AddFreshman entry comes out first.
		_freshman.MCharId.RemoveAt(0);

		// 変更を保存して終了
		SaveFreshmanList();
		return m_char_id;
	}

	/// <summary>
	/// 新人ガチャ情報のロード
	/// </summary>
	private void LoadFreshmanList()
	{
		if (_freshman != null) {
			return;
		}
		_freshman = PlayerPrefsMgr.GetClass<Freshman>(PlayerPrefsMgr.eKey.Freshman);

		if (_freshman == null) {
			_freshman = new Freshman();
		}
	}

	/// <summary>
	/// 新人ガチャ情報の保存
	/// </summary>
	private void SaveFreshmanList()
	{
		PlayerPrefsMgr.SetClass<Freshman>(PlayerPrefsMgr.eKey.Freshman, _freshman);
	}
}
