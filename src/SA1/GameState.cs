/*
 * Keeps one game state object alive across scenes. The first instance becomes the static instance
 * and survives scene loads, and any later copy destroys itself. It loads and saves GameData, which
 * holds three save slots and an SFX flag, as JSON in the persistent data folder. It also sets up
 * banner and interstitial ads through Appodeal, tracks level progress for the current slot, and
 * sends an analytics event when the app pauses. Level indexes 0 to 3 map to four level scenes, and
 * 4 or any other value maps to the main menu.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;
using System.Collections.Generic;
using UnityEngine.Analytics;

using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

namespace SA1 {
[Serializable]
public class SaveSlot {
    public bool inUse = false;
    public int  level = 0;       // current (last) level unlocked, 0 is first level
    public int  lives;           // current (last) number of lives

    private const int kStartLivesCount = 5;

    public override string ToString() {
        return "Slot: " + "In use: " + (inUse ? "Yes" : "No") + "Level: " + level + " Lives: " + lives;
    }

    /// <summary>
    /// Resets the slot to a new game: in use, first level, five lives.
    /// </summary>
    public void Use(){
        inUse = true;
        level = 0;
        lives = kStartLivesCount;
    }

    /// <summary>
    /// Labels match the scene order in SceneForLevel. Level 4 means every level is done, and any
    /// other value gives an empty string.
    /// </summary>
    public string LevelDescription() {
        switch (level) {
            case 0: return "1-1";
            case 1: return "1-2";
            case 2: return "2-1";
            case 3: return "2-2";
            case 4: return "Complete!";

            default: return string.Empty;
        }
    }
}

[Serializable]
public class GameData {
    public SaveSlot[] saveSlots;
    public bool SFX;

    public void Initialize() {
        // The default data is exactly three unused slots with SFX on. ToString reads slots 0 to 2
        // directly.
        saveSlots = new SaveSlot[3] { 
            new SaveSlot() { inUse = false, }, 
            new SaveSlot() { inUse = false, }, 
            new SaveSlot() { inUse = false, }, 
        };
        SFX = true;
    }

    public override string ToString()
    {
        string desc = "1: " + saveSlots[0] + "\n2: " + saveSlots[1] + "\n3: " + saveSlots[2] + "\nSFX: " + (SFX ? "Enabled" : "Disabled");
        return desc;
    }
}

public class GameState : MonoBehaviour, IInterstitialAdListener, IBannerAdListener
{
        public static GameState instance = null;
        public GameData gameData;

        public SaveSlot currentSlot;

        public bool restartFromCheckpoint = false;
        public int  checkpointID = 0;
        public int  currentLevel = 0;       // 0-based

        public float timeSinceLastAD = 0.0f;
        public const float kTimeBetweenADs = 60.0f * 2.0f;

        private string fileName = "gameData.bin";
        bool isPaused = false;

        /// <summary>
        /// ShowAD tries an interstitial once deathsSinceLastAD has reached this count.
        /// </summary>
        const int ADInterval = 4;
        /// <summary>
        /// Per-level death counts, allocated with 10 entries in Awake. The pause event reports only
        /// the first four.
        /// </summary>
        public int[] deaths;
        int ads = 0;
        public float lastDeathX = 0;
        public float lastDeathY = 0;

        int deathsSinceLastAD = 0;               // number of deaths since the last AD was shown

        string appKey = "YOUR_APPODEAL_APP_KEY";

        void Awake()
        {
                Application.targetFrameRate = 60; // iOS defaults to 30 fps which is NOT acceptable.
                // This runs before the singleton check, so even a copy that then destroys itself
                // allocates its own array.
                deaths = new int[10];

                // Only the first GameState loads save data and configures the ad SDK. Any later
                // copy destroys its own game object.
                if (instance == null)
                {
                        instance = this;
                        DontDestroyOnLoad(gameObject);
                        LoadSaveData();
                         Appodeal.setLogLevel(Appodeal.LogLevel.None);
                        Appodeal.setTesting(false);
                        Appodeal.disableLocationPermissionCheck();
                        Appodeal.disableWriteExternalStoragePermissionCheck();
                        Appodeal.setChildDirectedTreatment(false);
                        Appodeal.muteVideosIfCallsMuted(true);
                        Appodeal.setAutoCache(Appodeal.INTERSTITIAL, true);
                        Appodeal.setAutoCache(Appodeal.BANNER_BOTTOM, true);
                        Appodeal.setSmartBanners(true);
                        Appodeal.setBannerAnimation(false);
                        Appodeal.setTabletBanners(false);
                        Appodeal.setBannerBackground(true);
                        // This object receives the banner and interstitial callbacks handled in
                        // the regions below.
                        Appodeal.setBannerCallbacks(this);
                        Appodeal.setInterstitialCallbacks(this);
                        Appodeal.initialize(appKey, Appodeal.BANNER_VIEW | Appodeal.INTERSTITIAL);     
                        // Every scene unload notifies SFXPlayer and hides the bottom banner.
                        SceneManager.sceneUnloaded += OnSceneUnload;           
                }
                else
                {
                        Destroy(gameObject);
                }
        }

        public void LoadSaveData()
        {
                // An existing file is parsed as JSON. A parse error, a null result or a missing
                // slot array falls back to fresh default data in memory, without writing it back.
                if(File.Exists(Application.persistentDataPath + "/" + fileName))
                {
                Debug.Log("GameData file exists!");

                        string json = File.ReadAllText(Application.persistentDataPath + "/" + fileName);

                        try {
                                gameData = JsonUtility.FromJson<GameData>(json);
                        } catch (ArgumentException) {
                                gameData = null;
                        }

                        if (gameData == null || gameData.saveSlots == null) {
                                gameData = new GameData();
                                gameData.Initialize();
                        }
                }
                else
                {
                        Debug.Log("GameData file does not exist! Creating default game data...");

                        // With no file, defaults are built and written out. The method then calls
                        // itself once, and that call takes the file-exists branch and reads them
                        // back.
                        gameData = new GameData();
                        gameData.Initialize();

                        // Creates an empty file and closes its handle; SaveData then overwrites
                        // it.
                        File.Create(Application.persistentDataPath + "/" + fileName).Close();

                        SaveData();
                        LoadSaveData();

                        Debug.Log("Done.");
                }

                Debug.Log(gameData);
        }

        public void SaveData()
        {
                Debug.Log("Saving data to persistent store.");

                // Replaces the whole file with the JSON of gameData.
                File.WriteAllText(Application.persistentDataPath + "/" + fileName, JsonUtility.ToJson(gameData));

                Debug.Log("Done.");
        }

        public void Update() {
            // Accumulates frame time. It is reset only when an interstitial is shown, and its
            // value goes into the pause event.
            timeSinceLastAD += Time.deltaTime;
        }

        public void OnSceneUnload(Scene scene)
        {
            SFXPlayer.SceneChanged();
            Appodeal.hide(Appodeal.BANNER_BOTTOM); 
        }
        public void ShowAD()
        {
            // Shows the bottom banner if it is ready; otherwise asks the SDK to cache one.
            if (Appodeal.canShow(Appodeal.BANNER_BOTTOM))
            {
                Appodeal.show(Appodeal.BANNER_BOTTOM);
            } else {
                Appodeal.cache(Appodeal.BANNER_BOTTOM);
            }

            // Example with ADInterval 4: calls one to four raise the counter to 4, and the fifth
            // call shows an interstitial if one is ready. If none is ready, the counter stays at
            // 4, so each later call tries again.
            if (deathsSinceLastAD >= ADInterval) {
                if (Appodeal.canShow(Appodeal.INTERSTITIAL)) {
                    // The counter, ad count and timer reset only when an interstitial is actually
                    // shown.
                    deathsSinceLastAD = 0;
                    ads += 1;
                    timeSinceLastAD = 0;
                    Appodeal.show(Appodeal.INTERSTITIAL);
                } else {
                    Appodeal.cache(Appodeal.INTERSTITIAL);
                }
            } else {
                deathsSinceLastAD += 1;
            }
        }

        void OnApplicationFocus(bool hasFocus)
        {
                if (hasFocus) {
                        // Resumes the ad SDK each time the app regains focus.
                        Appodeal.onResume();
                }
        }

        #region Interstitial callback handlers

        /// <summary>
        /// The interstitial and banner callbacks only write to the log and change no state.
        /// </summary>
        public void onInterstitialLoaded(bool isPrecache)
        {
                Debug.Log("Interstitial loaded precache(" + isPrecache + ")");
        }

        public void onInterstitialFailedToLoad()
        {
                Debug.Log("Interstitial failed to load");
        }

        public void onInterstitialShown()
        {
                Debug.Log("Interstitial shown");
        }

        public void onInterstitialClosed()
        {
                Debug.Log("Interstitial closed");
        }

        public void onInterstitialClicked()
        {
                Debug.Log("Interstitial clicked");
        }
        #endregion

        #region Banner callback handlers

        public void onBannerLoaded(bool isPrecache)
        {
                Debug.Log("Banner loaded precache(" + isPrecache + ")");
        }

        public void onBannerFailedToLoad()
        {
                Debug.Log("Banner failed to load");
        }

        public void onBannerShown()
        {
                Debug.Log("Banner shown");
        }

        public void onBannerClicked()
        {
                Debug.Log("Banner clicked");
        }

        #endregion

        /// <summary>
        /// Starting a level by index clears restartFromCheckpoint. RestartLevel instead reloads the
        /// active scene and leaves currentLevel and the checkpoint fields untouched.
        /// </summary>
        public void LoadLevelWithIndex(int index)
        {
            currentLevel = index;
            restartFromCheckpoint = false;
            SceneManager.LoadScene(SceneForLevel(index));
        }

        public void RestartLevel()
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// Index 4, the completed state, and any unknown index, including negatives, load the main
        /// menu.
        /// </summary>
        public string SceneForLevel(int index) {

            string scene = string.Empty;

            switch (index) {
                case 0: scene = "Level_1_1"; break;
                case 1: scene = "Level_1_2"; break;
                case 2: scene = "Level_2_1"; break;
                case 3: scene = "Level_2_2"; break;
                case 4: scene = "MainMenu"; break;
                default:
                    scene = "MainMenu";
                    break;
            }

            return scene;
        }

        public void RunNextLevel()
        {
            // The slot's unlocked level only ever rises, and progress is saved before the next
            // scene loads. Example: currentLevel 1 with slot level 3 keeps 3 and loads index 2.
            // Finishing index 3 stores 4 and loads the main menu. currentSlot must be set.
            int nextLevel = currentLevel + 1;
            if (currentSlot.level < nextLevel) {
                currentSlot.level = nextLevel;
            }
            SaveData();

            LoadLevelWithIndex(nextLevel);
        }

        public static bool IsLevelUnlocked(int levelIndex) {
            // Needs both instance and currentSlot. Every index up to and including the slot's
            // level counts as unlocked.
            return levelIndex <= GameState.instance.currentSlot.level;
        }

        public void OnApplicationPause(bool pauseStatus) {
            // On pause only, sends one event with the ad count, time since the last interstitial,
            // current level, deaths for the first four levels and the last death position. Nothing
            // is sent on resume.
            isPaused = pauseStatus;
            if (isPaused) {
                Debug.Log("Application paused");
                var eventName = "ApplicationPaused";
                var eventData = new Dictionary<string, object> {
                    {"ads", ads},
                    {"TimeSinceLastAD", timeSinceLastAD},
                    { "level", currentLevel},
                    { "L1_deaths", deaths[0] },
                    { "L2_deaths", deaths[1] },
                    { "L3_deaths", deaths[2] },
                    { "L4_deaths", deaths[3] },
                    { "LastDeathX", lastDeathX },
                    { "LastDeathY", lastDeathY }
                };
                Analytics.CustomEvent(eventName, eventData);
            }
        }
    }
}
