/*
 * Return-point stack of SceneData for GameManager. PushSceneStack adds the scene being left, a
 * StackPop request pops the entry to go back to, and menu-style transitions clear it. A List backs
 * it so that Push can search and truncate. Pushing a scene that is already present cuts the stack
 * back to that entry instead of adding a duplicate.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameMgrSceneStack {

	public class SceneData{

		public string Scene;
		public string[] Param;
		public object InsideInfo;
		public bool FixSceneName;

		/// <summary>
		/// シーン名指定させないコンストラクタ
		/// </summary>
		public SceneData(){

		}

		public SceneData(string scene, string param, object insideInfo=null, bool fixSceneName=false){
			this.Scene = scene;
			// The param text is split on commas. A null or empty string leaves Param null.
			if(!string.IsNullOrEmpty(param)){
				this.Param = param.Split(new char[]{','});
			}
			this.InsideInfo = insideInfo;
			this.FixSceneName = fixSceneName;
		}

		public SceneData(string scene, string[] param, object insideInfo){
			this.Scene = scene;
			this.Param = param;
			this.InsideInfo = insideInfo;
		}

	}
	
	/// <summary>
	/// コレクション用にList宣言
	/// </summary>
	private List<SceneData> _stack = new List<SceneData>();
	
	/// <summary>
	/// スタックに追加する(お手軽POP方式)
	/// </summary>
	/// <param name="data">データ</param>
	public void Push(SceneData data)
	{
		for (int i = _stack.Count-1; i >= 0; i--) {
			if (_stack[i].Scene == data.Scene) {
				// 同じのを検出した場合は、その後ろのシーンを消去
				int c = _stack.Count - i - 1;
				if (c > 0) {
					// 正常な削除
					_stack.RemoveRange(i + 1, c);
				}
				return;
			}
		}
		_stack.Add (data);
	}
	
	/// <summary>
	/// スタックから取り出す(POP)
	/// 当然これだけを呼んでいる訳では無いので、注意
	/// </summary>
	/// <returns>The pop.</returns>
	public SceneData Pop()
	{
		SceneData result;
		// 空の場合はホームに飛ばす
		if (_stack.Count == 0) {
			result = new SceneData();
			result.Scene = GameManager.eGameState.Home.ToString();
		} else {
			result = _stack [_stack.Count-1];
			_stack.RemoveAt (_stack.Count - 1);
		}
		return result;
	}
	
	/// <summary>
	/// クリアにする(メニュー用)
	/// </summary>
	public void Clear()
	{
		_stack.Clear ();
	}
}
