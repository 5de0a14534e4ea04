/*
 * Keeps one persistent scene loader that tells the start menu, the lobby and game maps apart by
 * the loaded level name, and loads them asynchronously. Every load goes through LoadMap. LoadMap
 * pauses Photon's message queue while the new scene loads. DelayQueueRun resumes the queue one
 * second after the load finishes. The instance is stored in Awake and survives scene changes, so
 * other code reaches it through singleton.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneList : MonoBehaviour
{

    static SceneList _singleton;
    public static SceneList singleton
    {
        get { return _singleton; }
    }

    public string LobbySceneName;

    public string StartMenuSceneName;

    public enum Scene
    {
        Start,
        Lobby,
        Game
    }

    [System.Serializable]
    public class AllMaps
    {       
        public string sceneName;
        public Texture2D mapPreview;
    }

    public List<AllMaps> allMaps;

    /// <summary>
    /// Any loaded level whose name matches neither the start menu nor the lobby counts as a game
    /// scene.
    /// </summary>
    public Scene scene
    {
        get
        {
            if (Application.loadedLevelName == StartMenuSceneName)
                return Scene.Start;
            else if (Application.loadedLevelName == LobbySceneName)
                return Scene.Lobby;
            else // other else === Game
                return Scene.Game;
        }
    }

    public string GetRandomMapName()
    {
        // The integer overload of Random.Range excludes its upper bound, so the index falls
        // between 0 and Count - 1.
        return allMaps[Random.Range(0, allMaps.Count)].sceneName;
    }

    void Awake()
    {
        _singleton = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        // go to start menu
        LoadStartMenuMap();
    }

    // ----- --------- Loading map --------- ----- //

    public void LoadRoomMap()
    {
        StartCoroutine(LoadMap(RoomCustomProp.singleton.mapName));
    }

    public void LoadStartMenuMap()
    {
        StartCoroutine(LoadMap(StartMenuSceneName));
    }

    public void LoadLobbyMap()
    {
        StartCoroutine(LoadMap(LobbySceneName));
    }

    public void LoadPracticeScene()
    {
        // Practice always uses the first entry of allMaps.
        StartCoroutine(LoadMap(allMaps[0].sceneName));
    }

    IEnumerator LoadMap(string sceneName)
    {
        print("LoadMap " + sceneName);

        // If a level is already loading, no second load starts, but the queue is still resumed
        // below.
        if (!Application.isLoadingLevel)
        {
            if (PhotonNetwork.connected)
                PhotonNetwork.isMessageQueueRunning = false;

            Application.backgroundLoadingPriority = ThreadPriority.High;
            AsyncOperation async = Application.LoadLevelAsync(sceneName);
            yield return async;
        }

        // queue must be deployed
        // if isMessageQueueRunning =false, it doesn't deploy rpc calls and callbacks.        
        StartCoroutine(DelayQueueRun(1));
    }

    IEnumerator DelayQueueRun(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (PhotonNetwork.connected)
            PhotonNetwork.isMessageQueueRunning = true;
    }
}
