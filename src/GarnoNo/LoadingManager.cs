/*
 * Keeps one current scene and one current level loaded additively beside the bootstrap scene. Each
 * is swapped by loading the new one and unloading the one recorded before. Awake sets input,
 * frame-rate and sleep settings and marks the first load. Start then loads the initial scene and,
 * if enabled, the permanent scenes. PreviousScene and PreviousLevel hold the names to unload on
 * the next swap, so every load must go through these methods to keep them accurate.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

namespace GarnoNo
{
    public class LoadingManager : MonoSingleton<LoadingManager>
    {
        [SerializeField] private List<string> PermanentScenes;

        [SerializeField] private bool WillLoadPermanentScenes;

        [SerializeField] private bool LoadAsync = false;
        [SerializeField] private string InitialScene = "GameScene";
        [SerializeField, ReadOnly] private string PreviousScene = string.Empty;
        [SerializeField, ReadOnly] private string PreviousLevel = string.Empty;

        public bool IsFirstLoad { get; set; }

        /// <summary>
        /// Awake this instance.
        /// </summary>
        protected void Awake()
        {
            Input.multiTouchEnabled = false;
            Application.targetFrameRate = 60;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Input.simulateMouseWithTouches = false;
            // Only set true here; nothing in this class clears it.
            IsFirstLoad = true;
        }

        /// <summary>
        /// Runs before all first frame updates.
        /// </summary>
        protected void Start()
        {
            Initialize();
            if (WillLoadPermanentScenes) LoadPermanentScenes();
        }

        protected virtual void Initialize()
        {
            LoadInitialScene();
        }


        public virtual void LoadScene(string name)
        {
            var lastScene = PreviousScene;

            // The new scene is requested before the old one is unloaded, so some scene besides the
            // bootstrap stays present.
            SceneManager.LoadScene(name, LoadSceneMode.Additive);
            SceneManager.UnloadSceneAsync(lastScene);

            PreviousScene = name;
        }

        public virtual void LoadLevel(string name)
        {
            SceneManager.LoadScene(name, LoadSceneMode.Additive);

            var lastScene = PreviousLevel;
            // The first level has no previous level, so the empty name is skipped.
            if (!string.IsNullOrEmpty(lastScene))
            {
                SceneManager.UnloadSceneAsync(lastScene);
            }

            PreviousLevel = name;
        }

        public void ClearLevel()
        {
            var lastScene = PreviousLevel;

            if (!string.IsNullOrEmpty(lastScene))
            {
                SceneManager.UnloadSceneAsync(lastScene);
            }

            // Cleared so the next LoadLevel or ClearLevel does not unload this level a second
            // time.
            PreviousLevel = string.Empty;
        }

        public static void LoadInitialScene()
        {
            // A count of 1 means only the bootstrap scene is open, so the initial scene is loaded.
            // Otherwise the scene at index 1 is taken as the current scene.
            if (SceneManager.sceneCount == 1)
            {
                if (!Instance.LoadAsync)
                {
                    SceneManager.LoadScene(Instance.InitialScene, LoadSceneMode.Additive);
                }
                else
                {
                    Instance.StartCoroutine(Instance.LoadSceneAsync(Instance.InitialScene));
                }

                // Recorded at once, even in async mode before loading finishes, so the next
                // LoadScene unloads it.
                Instance.PreviousScene = Instance.InitialScene;
            }
            else
            {
                Instance.PreviousScene = SceneManager.GetSceneAt(1).name;
            }
        }

        /// <summary>
        /// Load the scene.
        /// </summary>
        /// <param name="nameOfScene"> Name of the scene to load.</param>
        IEnumerator LoadSceneAsync(string nameOfScene)
        {
            AsyncOperation asyncLoad =
                SceneManager.LoadSceneAsync(nameOfScene,
                    LoadSceneMode.Additive);
            // Polls once per frame until loading completes; nothing else happens in the coroutine.
            while (!asyncLoad.isDone)
            {
                yield return null;
            }
        }

        private void LoadPermanentScenes()
        {
            foreach (string scene in PermanentScenes)
            {
                // Permanent scenes are never recorded, so LoadScene and LoadLevel never unload
                // them.
                SceneManager.LoadScene(scene, LoadSceneMode.Additive);
            }
        }
    }
}
