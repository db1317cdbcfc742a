/*
 * Loads and unloads scenes additively by name, using an Inspector-built catalogue of main scenes
 * that each own a list of sub scenes. Every load goes through the LoadScene coroutine. It starts
 * one LoadSceneAsync, records the operation in SceneBuffer under the scene name, and clears
 * LoadOperation when it finishes; the loaders refuse to start while LoadOperation is set. A
 * main-scene load first unloads the previously recorded main scene and its subs. Sub-scene loads
 * stack up in LoadedSubScenes, so unloading one reactivates the latest one left. The fade
 * overloads run the coroutine twins between LanritecFadeAnimationScript fade-out and fade-in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LanritecSceneManager : LanritecSingletonMonoBehaviour
{

    /// <summary>
    /// Name of the main scene recorded as loaded; an empty string means none, and the load and
    /// unload methods keep it current.
    /// </summary>
    [SerializeField]
    private string LoadedMainScene;

    /// <summary>
    /// Catalogue searched by SceneName for every load and unload; names not listed are rejected.
    /// </summary>
    public List<MainScene> AllSceneList;

    public static LanritecSceneManager Instance;

    /// <summary>
    /// Sub scenes loaded through this manager, in load order; the last entry is reactivated when
    /// another one is unloaded.
    /// </summary>
    private List<string> LoadedSubScenes = new List<string>();

    /// <summary>
    /// Non-null only while a LoadScene coroutine is waiting, and that is what blocks a second load
    /// from starting.
    /// </summary>
    private AsyncOperation LoadOperation;


    /// <summary>
    /// Async operations by scene name, kept after loading so SwitchViewLoadScene can change
    /// activation later; entries are removed on unload.
    /// </summary>
    private Dictionary<string, AsyncOperation> SceneBuffer =new Dictionary<string, AsyncOperation>();


    [System.Serializable]
    public class MainScene
    {
        /// <summary>
        /// Hidden in the Inspector, yet SceneName is what every lookup in this class matches
        /// against.
        /// </summary>
        [HideInInspector]
        public string CategoryName;
        [HideInInspector]
        public string SceneName;

        public Object MainSceneObj;

        public List<SubScene> SubScene;
    }
    [System.Serializable]
    public class SubScene
    {
        [HideInInspector]
        public string CategoryName;
        [HideInInspector]
        public string SceneName;

        public Object SubSceneObj;
    }



    /// <summary>
    /// True from the start of LoadScene until its wait loop ends.
    /// </summary>
    [HideInInspector]
    public bool IsLoading = false;

    [HideInInspector]
    public float LoadingProgress = 0.0f;


    /// <summary>
    /// Cleared at the start of each load request and set only by a successful completion, so a
    /// rejected request leaves it false.
    /// </summary>
    [HideInInspector]
    public bool LoadComp = false;



    private void Awake()
    {
        // Keeps the first instance; a later one destroys its own GameObject.
        if (Instance!=null)
        {
            Destroy(this.gameObject);

        }
        else
        {
            Instance = this;
        }
        FinishInitialize();
    }


    /// <summary>
    /// アプリ再起動
    /// </summary>
	public void RestartApp()
	{
        //ルーム抜けたりとか
		PhotonNetwork.Disconnect ();
		// LoadScene without a mode loads in single mode, which replaces every loaded scene, after
		// leaving the network session.
		SceneManager.LoadScene ("CommonScene");
	}

    /// <summary>
    /// 親シーンのロードユーティリティ
    /// </summary>
    /// <param name="SceneName">シーンの名前</param>
    /// <param name="isSetActive">trueならActiveにする</param>
    /// <param name="isActivation">trueならシーンの初期化まで行う</param>
    public void LoadMainScene(string SceneName, bool isSetActive , bool isActivation = true)
    {
        // Checks run in order: scene already loaded, operation for it already buffered, another
        // load in flight; each rejection logs and returns without loading.
        LoadComp = false;


        foreach (MainScene mscene in AllSceneList)
        {

            if (mscene.SceneName == SceneName)
            {
                if (SceneManager.GetSceneByName(SceneName).isLoaded)
                {
                    LanritecDebug.LogWarning("The MainScene has already Load");
                    return;
                }
                else
                {
                    if (SceneBuffer.ContainsKey(SceneName))
                    {
                        LanritecDebug.LogErrorContinue("You can not read the many scene");
                        return;
                    }
                }

                if (LoadOperation!=null)
                {
                    LanritecDebug.LogErrorContinue("Other scene is loading");
                    return;
                }

                //バッファ上に他のシーンがあるなら削除
                if (LoadedMainScene != "")
                {
                    // A different recorded main scene is unloaded first, with its sub scenes, and
                    // unused assets are released as well.
                    if (SceneName != LoadedMainScene) UnLoadMainScene(LoadedMainScene, true);
                }

                // Returns before loading finishes; LoadedMainScene and LoadComp change only in the
                // callback once LoadScene ends.
                StartCoroutine(LoadScene(SceneName,isActivation, isSetActive, () => 
                {
                    LoadedMainScene = mscene.SceneName;
                    LoadComp = true ;
                }));

                //loadasync
                return;
            }
        }


        // Reached only when no catalogue entry has this SceneName.
        LanritecDebug.LogError("MainScene isLoad failed");
    }

    /// <summary>
    /// Fade variant: fades out, runs LoadMainSceneIE, then fades in, all inside a coroutine, so
    /// this call returns at once.
    /// </summary>
    public void LoadMainScene(string SceneName ,bool isSetActive,float Fadeinterval,System.Action OnFadeAction = null,
        bool isActivation = true)
    {

        StartCoroutine(FadeChangeScene(SceneName, Fadeinterval, isSetActive, true, OnFadeAction, isActivation));
    }

    /// <summary>
    /// Coroutine twin of LoadMainScene with the same checks; it waits on LoadScene and records the
    /// result afterwards, so FadeChangeScene can wait for the whole load.
    /// </summary>
    IEnumerator LoadMainSceneIE(string SceneName , bool isSetActive, bool isActivation = true)
    {
        LoadComp = false;


        foreach (MainScene mscene in AllSceneList)
        {

            if (mscene.SceneName == SceneName)
            {
                if (SceneManager.GetSceneByName(SceneName).isLoaded)
                {
                    LanritecDebug.LogErrorContinue("The MainScene has already Load");
                    yield break;
                }
                else
                {
                    if (SceneBuffer.ContainsKey(SceneName))
                    {
                        LanritecDebug.LogErrorContinue("You can not read the many scene");
                        yield break;
                    }
                }

                if (LoadOperation != null)
                {
                    LanritecDebug.LogErrorContinue("Other scene is loading");
                    yield break;
                }

                //バッファ上に他のシーンがあるなら削除
                if (LoadedMainScene != "")
                {
                    if (SceneName != LoadedMainScene)  UnLoadMainScene(LoadedMainScene, true);
                }

                yield return StartCoroutine(LoadScene(SceneName, isActivation,isSetActive));
                LoadedMainScene = SceneName;
                LoadComp = true;

                yield break;
            }
        }


        LanritecDebug.LogError("MainScene isLoad failed");
    }

    /// <summary>
    /// 子供シーンのロードユーティリティ
    /// </summary>
    /// <param name="SceneName">シーンの名前</param>
    /// <param name="isSetActive">trueならActiveにする</param>
    /// <param name="isActivation">trueならシーンの初期化まで行う</param>
    public void LoadSubScene(string SceneName, bool isSetActive, bool isActivation = true)
    {
        // Searches every main scene's SubScene list and uses the first matching name; unlike the
        // main-scene path, nothing already loaded is unloaded first.
        LoadComp = false;


        foreach (MainScene mscene in AllSceneList)
        {
            foreach (SubScene sscene in mscene.SubScene)
            {
                if (sscene.SceneName == SceneName)
                {
                    if (SceneManager.GetSceneByName(SceneName).isLoaded)
                    {
                        LanritecDebug.LogErrorContinue("The SubScene has already Load");
                        return;
                    }
                    else
                    {
                        if (SceneBuffer.ContainsKey(SceneName))
                        {
                            LanritecDebug.LogErrorContinue("You can not read the many scene");
                            return;
                        }
                    }

                    if (LoadOperation != null)
                    {
                        LanritecDebug.LogErrorContinue("Other scene is loading");
                        return;
                    }


                  

                    // The sub scene is added to LoadedSubScenes only once LoadScene finishes.
                    StartCoroutine(LoadScene(SceneName, isActivation,isSetActive,()=> {

                        LoadedSubScenes.Add(sscene.SceneName);
                        LoadComp = true;
                    }));

                    //loadasync
                    return;
                }
            }
        }

        LanritecDebug.LogError("SubScene isLoad failed");
    }

    /// <summary>
    /// Fade variant for sub scenes: fades out, runs LoadSubSceneIE, then fades in.
    /// </summary>
    public void LoadSubScene(string SceneName, bool isSetActive ,float Fadeinterval, System.Action OnFadeAction = null,bool isActivation = true)
    {

        StartCoroutine(FadeChangeScene(SceneName, Fadeinterval, isSetActive, false, OnFadeAction, isActivation));
    }

    /// <summary>
    /// Coroutine twin of LoadSubScene that waits for LoadScene before recording the sub scene and
    /// setting LoadComp.
    /// </summary>
    IEnumerator LoadSubSceneIE(string SceneName, bool isSetActive, bool isActivation = true)
    {
        LoadComp = false;


        foreach (MainScene mscene in AllSceneList)
        {
            foreach (SubScene sscene in mscene.SubScene)
            {
                if (sscene.SceneName == SceneName)
                {
                    if (SceneManager.GetSceneByName(SceneName).isLoaded)
                    {
                        LanritecDebug.LogErrorContinue("The SubScene has already Load");
                        yield break;
                    }
                    else
                    {
                        if (SceneBuffer.ContainsKey(SceneName))
                        {
                            LanritecDebug.LogErrorContinue("You can not read the many scene");
                            yield break;
                        }
                    }



                    if (LoadOperation != null)
                    {
                        LanritecDebug.LogErrorContinue("Other scene is loading");
                        yield break;
                    }
                    yield return StartCoroutine(LoadScene(SceneName, isActivation, isSetActive));
                    LoadedSubScenes.Add(sscene.SceneName);
                    LoadComp = true;
                    yield break;
                }
            }
        }

        LanritecDebug.LogError("SubScene isLoad failed");
    }



    /// <summary>
    /// Requires the main scene to be loaded, then unloads every listed sub scene whether or not it
    /// is loaded, then the main scene, and clears the recorded state.
    /// </summary>
    public void UnLoadMainScene(string SceneName,bool isUnloadResource = false)
    {
        foreach (MainScene mscene in AllSceneList)
        {
            if (mscene.SceneName == SceneName)
            {


                if (!SceneManager.GetSceneByName(SceneName).isLoaded)
                {
                    LanritecDebug.LogErrorContinue("The scene is not loaded");
                    return;
                }

                if (isUnloadResource)
                {
                    // Unused assets are released here before the scenes unload, whereas
                    // UnLoadSubScene releases them after.
                    Resources.UnloadUnusedAssets();
                }

                for (int i = 0; i < mscene.SubScene.Count; i++)
                {
                    // Each sub scene is unloaded by name and its buffered operation dropped, so it
                    // can be loaded again later.
                    SceneManager.UnloadScene(mscene.SubScene[i].SceneName);
                    SceneBuffer.Remove(mscene.SubScene[i].SceneName);
                }
               
                SceneManager.UnloadScene(SceneName);
                SceneBuffer.Remove(SceneName);
                // Clears every recorded sub scene and the main-scene name, so the next
                // LoadMainScene has nothing to unload first.
                LoadedSubScenes.Clear();
                LoadedMainScene = "";
               
                return;
            }
        }

        LanritecDebug.LogErrorContinue("MainScene isUnLoad failed");
    }


    /// <summary>
    /// After unloading, the active scene falls back to the most recently loaded remaining sub
    /// scene, or to the owning main scene when none remain. Example: with subs A then B loaded,
    /// unloading B activates A, and unloading A next activates the main scene. A name not in the
    /// catalogue returns silently without a log.
    /// </summary>
    public void UnLoadSubScene(string SceneName,bool isUnloadResource= false)
    {
        foreach (MainScene mscene in AllSceneList)
        {
            foreach (SubScene sscene in mscene.SubScene)
            {
                if (sscene.SceneName == SceneName)
                {


                    if (!SceneManager.GetSceneByName(SceneName).isLoaded)
                    {
                        LanritecDebug.LogErrorContinue("The scene is not loaded");

                        return;
                    }

                    SceneManager.UnloadScene(SceneName);

                    if (isUnloadResource)
                    {
                        Resources.UnloadUnusedAssets();
                    }

                    LoadedSubScenes.Remove(SceneName);
                    SceneBuffer.Remove(SceneName);

                    if (LoadedSubScenes.Count != 0)
                    {
                        SetActiveScene(LoadedSubScenes[LoadedSubScenes.Count - 1]);

                    }
                    else
                    {
                        SetActiveScene(mscene.SceneName);
                    }
                   

                    return;
                }
            }
        }

    }

    public Scene GetActiveScene()
    {
        return SceneManager.GetActiveScene();
    }

    /// <summary>
    /// Lists the names of all loaded scenes by index; an empty result comes back as null, not an
    /// empty list.
    /// </summary>
    public List<string> GetAllScenes()
    {
        List<string> ret = new List<string>();

        for (int i = 0; i < GetLoadSceneNum(); i++)
        {

            ret.Add(SceneManager.GetSceneAt(i).name);
        }

        return ret.Count == 0 ? null : ret;
    }



    public Scene GetSceneByName(string Scenename)
    {
        return SceneManager.GetSceneByName(Scenename);
    }

    public int GetSceneCountInBuildSettings()
    {
        return SceneManager.sceneCountInBuildSettings;
    }

    public int GetLoadSceneNum()
    {
        return SceneManager.sceneCount;
    }



    /// <summary>
    /// GetSceneByName yields an invalid Scene for a name that is not loaded, and then this returns
    /// false without moving the object.
    /// </summary>
    public bool MoveGameObjectToScene(GameObject obj,string scenename)
    {
        Scene S = SceneManager.GetSceneByName(scenename);

       

        if (S.IsValid())
        {
            SceneManager.MoveGameObjectToScene(obj, S);
            return true;
        }

        return false;
       
    }


    /// <summary>
    /// Sets the active scene without the validity check in SetActiveScene; LoadScene calls it only
    /// after the scene has been activated.
    /// </summary>
    void SetActiveLoadAsyncScene(string scenename)
    {
        Scene pScene = GetSceneByName(scenename);

        SceneManager.SetActiveScene(pScene);


    }

    /// <summary>
    /// Logs an error instead of throwing when the name does not resolve to a loaded scene.
    /// </summary>
    public void SetActiveScene(string scenename)
    {
        Scene S = GetSceneByName(scenename);

        if (S.IsValid())
        {
            SceneManager.SetActiveScene(S);

        }
        else
        {
            LanritecDebug.LogError("Active Scene Set is Failed");
        }

        

    }


    /// <summary>
    /// シーンのロードを行う
    /// </summary>
    IEnumerator LoadScene(string scenename ,bool isActivation , bool isSetActive ,System.Action endaction = null)
    {
        IsLoading = true;

        // Always additive, so scenes already loaded stay loaded.
        LoadOperation = SceneManager.LoadSceneAsync(scenename, LoadSceneMode.Additive);

        // Activation is held off first and turned back on only when isActivation is true.
        LoadOperation.allowSceneActivation = false;

        // Recorded under the name before waiting, so repeated requests for the same scene are
        // rejected while it loads.
        SceneBuffer[scenename] = LoadOperation;

        // With activation allowed, the loop waits for isDone. Without it, Unity stops progress at
        // 0.9 and never sets isDone, so the loop exits at 0.9 and the scene stays pending until
        // SwitchViewLoadScene allows activation.
        if (isActivation) LoadOperation.allowSceneActivation = true;

        while (!LoadOperation.isDone && (isActivation || LoadOperation.progress < 0.9f)) yield return null;

        LoadOperation = null;

        IsLoading = false;

        
        LanritecDebug.Log(scenename + " Load is Complete");

        // Only an activated scene can become active; a held scene is skipped.
        if (isSetActive && isActivation) this.SetActiveLoadAsyncScene(scenename);

        // The callback runs after IsLoading is cleared and after the optional activation.
        if (endaction != null) endaction();
    }

     /// <summary>
     /// Setting this to true lets a load held at 0.9 finish; a name missing from SceneBuffer logs
     /// an error.
     /// </summary>
     public void SwitchViewLoadScene(string SceneName, bool OnFlg)
    {
        if (SceneBuffer.ContainsKey(SceneName))
        {
            SceneBuffer[SceneName].allowSceneActivation = OnFlg;
        }
        else
        {
            LanritecDebug.LogErrorContinue("The scene is not loaded");
        }
    }

    /// <summary>
    /// Fade out, load, fade in, each awaited in turn; OnFadeAction is passed to FadeOutAnimation as
    /// its callback.
    /// </summary>
    IEnumerator FadeChangeScene(string scene_name, float fadeinterval, bool isSetActive, bool isMainScene , System.Action OnFadeAction = null , bool isActivation = false)
    {
        if (OnFadeAction != null)
        {
            yield return StartCoroutine(LanritecFadeAnimationScript.Instance.FadeOutAnimation(fadeinterval, 0f, 
                () => { OnFadeAction(); }));

        }
        else
        {
            yield return StartCoroutine(LanritecFadeAnimationScript.Instance.FadeOutAnimation(fadeinterval, 0f));
        }
     

        // The fade-in runs after the coroutine twin ends, even when the load request was rejected.
        if (isMainScene)
        {
            yield return StartCoroutine(LoadMainSceneIE(scene_name, isSetActive, isActivation));
        }
        else
        {
            yield return StartCoroutine(LoadSubSceneIE(scene_name, isSetActive, isActivation));
        }


        yield return StartCoroutine(LanritecFadeAnimationScript.Instance.FadeInAnimation(fadeinterval, 0f));

    }
}
