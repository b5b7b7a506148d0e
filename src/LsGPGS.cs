/*
 * Wraps Google Play Games sign-in, leaderboard scores, achievement progress and cloud saved games
 * behind one instance, which is exposed as Static when the component wakes. Awake sets Static and
 * calls Initialize, which makes Play Games the Social.Active platform with saved games enabled.
 * ReportScore and both achievement reports do nothing until a Login succeeds, because they check
 * isLogined. A successful login loads the achievement list, and the achievement reports use it to
 * skip ones already completed. Saved games run as callback chains: OpenGame opens and then reads,
 * SavedGame opens and then commits, and each chain ends in the callback stored when it started.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;  //for GPGS
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames.OurUtils;
using UnityEngine.SocialPlatforms;

public class LsGPGS : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before this component wakes and after
    /// it is destroyed.
    /// </summary>
    public static LsGPGS Static;
    /// <summary>
    /// Written by Initialize, LoginCallBack and Logout; the score and achievement reports return
    /// early while it is false.
    /// </summary>
    public bool isLogined { get; set; }
    
    const string constGamecenterLeaderboardId = "grp._best_score";
    /// <summary>
    /// Serves both as the default leaderboard for the leaderboard UI and as the target of
    /// ReportScore.
    /// </summary>
    const string constGoogleLeaderBoardId = "CggInsP2ykIQAhAB";


    /// <summary>
    /// Guards Initialize so the platform is configured and activated only once for this instance.
    /// </summary>
    bool initialized;
    /// <summary>
    /// Callback from the latest Login; a new Login replaces it, so only the last caller hears later
    /// results.
    /// </summary>
    System.Action<bool> loginCallback;
    /// <summary>
    /// Filled by AchievementCallback after a successful login. Until then it is empty, so
    /// IsValidAchievement returns false and no progress is sent.
    /// </summary>
    private List<IAchievement> listAchievement = new List<IAchievement>();
    byte[] arrayLoadData;
    /// <summary>
    /// Data passed to SavedGame, held until the open callback commits it; a second SavedGame made
    /// before the first open finishes replaces it.
    /// </summary>
    byte[] arraySaveData;
    /// <summary>
    /// Callback from SavedGame, called with true or false at the end of the open-then-commit chain.
    /// </summary>
    System.Action<bool> delegateCallbackOnSave;
    /// <summary>
    /// Callback from OpenGame; it receives the bytes that were read, or null when the open or the
    /// read fails.
    /// </summary>
    System.Action<byte[]> delegateCallbackOnOpen;
    /// <summary>
    /// realtimeSinceStartup at the last successful open for saving; it starts at zero, so the first
    /// save counts all the time since startup.
    /// </summary>
    float timePlayedSaved;

    //--------------------------------------------------------------------------
    // FIRST CALL FUNCTION

    public void Initialize()
    {
        // Repeat calls return at once, so the platform is activated only once for this instance.
        if(initialized == true)
        {
            return;
        }
        
        initialized = true;
        isLogined = false;

        // Saved games are enabled here so that OpenGame and SavedGame can use the SavedGame
        // client.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .EnableSavedGames()
            .Build();


        // InitializeInstance runs before Activate, and Activate makes Play Games the Social.Active
        // platform, which the cast to PlayGamesPlatform below relies on.
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();
        PlayGamesPlatform.DebugLogEnabled = true;

         ((PlayGamesPlatform)Social.Active).SetDefaultLeaderboardForUI(constGoogleLeaderBoardId);
    }
    
    //Login
    public void Login(System.Action<bool> inCallback)
    {
        // Stored before Authenticate is started, so a result that arrives at once reaches it too.
        loginCallback = inCallback;

        // When the user is already authenticated no request is made, so the result is given now.
        if (!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate(LoginCallBack);
        }
        else
        {
            LoginCallBack(true);
        }
    }
    // CallBack from Login
    public void LoginCallBack(bool success)
    {
        // The result is stored first, so the caller's callback and the later reports see the new
        // state.
        isLogined = success;

        // Null when LoginCallBack runs without an earlier Login, for example when it is called
        // directly.
        if (loginCallback != null)
        {
            loginCallback(isLogined);
        }

        if (success)
        {
            // Achievements load only on success, and AchievementCallback replaces the cached list
            // when the platform answers.
            Social.LoadAchievements(this.AchievementCallback);    
        }
    }
    //logout
    public void Logout()
    {
        // SignOut is called only for an authenticated user, but isLogined is cleared in every
        // case.
        if (Social.localUser.authenticated == true)
        {
            ((PlayGamesPlatform)Social.Active).SignOut();
        }
        isLogined = false;        
    }
    //Achievenment_callback
    public void AchievementCallback(IAchievement[] arrayAchievement)
    {
        
        // Clearing first makes each load replace the cache instead of adding to it.
        listAchievement.Clear();
        foreach (IAchievement achievement in arrayAchievement)
        {
            // An entry that compares equal to one already kept is skipped.
            if(listAchievement.Contains(achievement) == false)
            {
                listAchievement.Add(achievement);
            }
        }
    }
    // Profile Image
    public Texture2D GetProfileImage()
    {
        // The image is available only once the user is authenticated; otherwise callers get null
        // and must handle it.
        if (Social.localUser.authenticated)
        {
            return Social.localUser.image; 
        }

        return null;
    }
    // Profile Name
    public string GetProfileName()
    {
        // Same rule as GetProfileImage: null until the user is authenticated.
        if (Social.localUser.authenticated)
        {
            return Social.localUser.userName;
        }        
        return null;
    }

    //--------------------------------------------------------------------------

    public void ReportScore(int inScore)
    {
        // Skipped silently before login, and the result callback below only logs.
        if (isLogined == false)
        {
            return;
        }

        // The Google leaderboard id is used whatever the platform.
        string leaderBoardId = constGoogleLeaderBoardId;
        Social.ReportScore(inScore, leaderBoardId, (bool success) =>
        {
            if (success)
            {
                Debug.Log("ReportScore Success.. - " + inScore);
            }
            else
            {
                Debug.Log("ReportScore Fail..");
            }
        });
    }

    /// <summary>
    /// True only when the id is in the cached list and not yet completed. An id that is missing, or
    /// an empty list before the load, gives false, so no progress is sent for it.
    /// </summary>
    private bool IsValidAchievement(string achievementId)
    {
        bool ret = false;

        foreach (IAchievement achievement in listAchievement)
        {
            if (achievement.id == achievementId)
            {
                if (achievement.completed == false)
                {
                    return true;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Each block pairs an achievement with a stage target. Progress is inStage divided by the
    /// target, as a percentage capped at 100.
    /// </summary>
    public void ReportAchievementStage(int inStage)
    {
        if (isLogined == false)
        {
            return;
        }
        
        if(IsValidAchievement("CggInsP2ykIQAhAC") == true)
        {
            // The cast makes the division run in double, so inStage 7 gives 70.0 instead of the
            // integer result 0. With inStage 25 this target of 10 gives 250, capped to 100.
            double progress = (double)inStage / 10 * 100;
            // Only values above 100 are clamped; a negative inStage passes through unchanged.
            if (progress > 100.0)
            {
                progress = 100.0;
            }
            string achievementId = "CggInsP2ykIQAhAC";
            // The result is ignored, and a failed report is not retried here.
            Social.ReportProgress(achievementId, progress, (bool success) =>
            {
            });            
        }

        if (IsValidAchievement("CggInsP2ykIQAhAD") == true)
        {
            // Same rule with target 50: inStage 25 gives 50.
            double progress = (double)inStage / 50 * 100;
            if (progress > 100.0)
            {
                progress = 100.0;
            }
            string achievementId = "CggInsP2ykIQAhAD";
            Social.ReportProgress(achievementId, progress, (bool success) =>
            {
            });
        }

        if (IsValidAchievement("CggInsP2ykIQAhAE") == true)
        {
            // Target 100, so progress equals inStage up to the cap.
            double progress = (double)inStage / 100 * 100;
            if (progress > 100.0)
            {
                progress = 100.0;
            }
            string achievementId = "CggInsP2ykIQAhAE";
            Social.ReportProgress(achievementId, progress, (bool success) =>
            {
            });
        }

        if (IsValidAchievement("CggInsP2ykIQAhAF") == true)
        {
            double progress = (double)inStage / 200 * 100;
            if (progress > 100.0)
            {
                progress = 100.0;
            }
            string achievementId = "CggInsP2ykIQAhAF";
            Social.ReportProgress(achievementId, progress, (bool success) =>
            {
            });
        }

        if (IsValidAchievement("CggInsP2ykIQAhAG") == true)
        {
            // Target 300: inStage 150 gives 50.
            double progress = (double)inStage / 300 * 100;
            if (progress > 100.0)
            {
                progress = 100.0;
            }
            string achievementId = "CggInsP2ykIQAhAG";
            Social.ReportProgress(achievementId, progress, (bool success) =>
            {
            });
        }
        
        if (IsValidAchievement("CggInsP2ykIQAhAQ") == true)
        {
            double progress = (double)inStage / 400 * 100;
            if (progress > 100.0)
            {
                progress = 100.0;
            }
            string achievementId = "CggInsP2ykIQAhAQ";
            Social.ReportProgress(achievementId, progress, (bool success) =>
            {
            });
        }
        if (IsValidAchievement("CggInsP2ykIQAhAR") == true)
        {
            double progress = (double)inStage / 500 * 100;
            if (progress > 100.0)
            {
                progress = 100.0;
            }
            string achievementId = "CggInsP2ykIQAhAR";
            Social.ReportProgress(achievementId, progress, (bool success) =>
            {
            });
        }
        if (IsValidAchievement("CggInsP2ykIQAhAS") == true)
        {
            double progress = (double)inStage / 600 * 100;
            if (progress > 100.0)
            {
                progress = 100.0;
            }
            string achievementId = "CggInsP2ykIQAhAS";
            Social.ReportProgress(achievementId, progress, (bool success) =>
            {
            });
        }
        if (IsValidAchievement("CggInsP2ykIQAhAT") == true)
        {
            double progress = (double)inStage / 700 * 100;
            if (progress > 100.0)
            {
                progress = 100.0;
            }
            string achievementId = "CggInsP2ykIQAhAT";
            Social.ReportProgress(achievementId, progress, (bool success) =>
            {
            });
        }        
    }

    /// <summary>
    /// Same pattern as ReportAchievementStage, with level targets 10, 30, 50 and 99.
    /// </summary>
    public void ReportAchievementLevel(int inLevel)
    {
        if(isLogined == false)
        {
            return;
        }
        if(IsValidAchievement("CggInsP2ykIQAhAJ") == true)
        {
            double progress = (double)inLevel / 10 * 100;
            if (progress > 100.0)
            {
                progress = 100.0;
            }
            string achievementId = "CggInsP2ykIQAhAJ";
            Social.ReportProgress(achievementId, progress, (bool success) =>
            {
            });
        }
        if(IsValidAchievement("CggInsP2ykIQAhAK") == true)
        {
            double progress = (double)inLevel / 30 * 100;
            if (progress > 100.0)
            {
                progress = 100.0;
            }
            string achievementId = "CggInsP2ykIQAhAK";
            Social.ReportProgress(achievementId, progress, (bool success) =>
            {
            });
        }
        if (IsValidAchievement("CggInsP2ykIQAhAL") == true)
        {
            double progress = (double)inLevel / 50 * 100;
            if (progress > 100.0)
            {
                progress = 100.0;
            }
            string achievementId = "CggInsP2ykIQAhAL";
            Social.ReportProgress(achievementId, progress, (bool success) =>
            {
            });
        }
        if(IsValidAchievement("CggInsP2ykIQAhAM") == true)
        {
            // With target 99, inLevel 99 gives exactly 100.0 and any higher level is capped.
            double progress = (double)inLevel / 99 * 100;
            if (progress > 100.0)
            {
                progress = 100.0;
            }
            string achievementId = "CggInsP2ykIQAhAM";
            Social.ReportProgress(achievementId, progress, (bool success) =>
            {
            });
        }
    }
    
    /// <summary>
    /// Saved Game
    /// </summary>
    public void OpenGame(string filename, System.Action<byte[]> callback)
    {
        // Stored before the open starts, so a second OpenGame made before the first finishes sends
        // the first result to the newer callback.
        delegateCallbackOnOpen = callback;

        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        // Reads from cache or network and, on a conflict, keeps the copy with the longest
        // playtime; the chain continues in OnSavedGameOpenedToRead.
        PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpenedToRead);
    }

    public void SavedGame(string filename, byte[] arrayData, System.Action<bool> callback)
    {
        // Held in fields because the commit happens later, in OnSavedGameOpenedToSave.
        arraySaveData = arrayData;
        delegateCallbackOnSave = callback;

        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        // Same open settings as OpenGame, so the commit writes over whichever copy the conflict
        // rule kept.
        savedGameClient.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork,
         ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpenedToSave);
    }


    void OnSavedGameOpenedToSave(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            // The saved playtime plus the time played since the last save, so a later save always
            // has the longer playtime that the conflict rule keeps.
            SaveGame(game, arraySaveData, game.TotalTimePlayed + TimeSpan.FromSeconds(Time.realtimeSinceStartup - timePlayedSaved));
            // Example: stored playtime 600 s, timePlayedSaved 100 and now 160 commits 660 s.
            // Resetting to 160 here stops the next save from counting those 60 s again, and
            // because the reset happens only on success, time before a failed open still counts
            // next time.
            timePlayedSaved = Time.realtimeSinceStartup;
        }
        else
        {
            // A failed open ends the chain with false, and no commit is tried.
            delegateCallbackOnSave(false);
        }
    }

    /// <summary>
    /// Commits the data with the new playtime and a description stamped with local time;
    /// OnSavedGameWritten reports the outcome.
    /// </summary>
    void SaveGame(ISavedGameMetadata game, byte[] savedData, TimeSpan totalPlaytime)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

        SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
        builder = builder
            .WithUpdatedPlayedTime(totalPlaytime)
            .WithUpdatedDescription("Saved game at " + DateTime.Now);

        SavedGameMetadataUpdate updatedMetadata = builder.Build();

        savedGameClient.CommitUpdate(game, updatedMetadata, savedData, OnSavedGameWritten);
    }

    void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        // Any status other than Success is reported as false.
        delegateCallbackOnSave(status == SavedGameRequestStatus.Success);
    }

    void OnSavedGameOpenedToRead(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            // Reading is a second asynchronous step, and the callback fires from
            // OnSavedGameDataRead.
            LoadGameData(game);
        }
        else
        {
            // Null marks failure, so callers cannot tell a failed open from a failed read.
            delegateCallbackOnOpen(null);
        }
    }

    void LoadGameData(ISavedGameMetadata game)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.ReadBinaryData(game, OnSavedGameDataRead);
    }

    void OnSavedGameDataRead(SavedGameRequestStatus status, byte[] data)
    {
        // A failed read also gives null.
        delegateCallbackOnOpen(status == SavedGameRequestStatus.Success ? data : null);
    }

    void Awake()
    {
        // The last instance to wake becomes Static. Initialize runs here so the platform is active
        // before Start code elsewhere uses it.
        Static = this;
        Initialize();
    }

    void OnDestroy()
    {
        // Cleared without checking, even if another instance has since replaced Static.
        Static = null;
    }
} // the end of Class
