// Stand-in for the sign-in and cloud save service (GooglePlayGames, its BasicApi and the engine's
// Social API), not rebuilt: signing in succeeds unless a test refuses it, reported scores keep the
// best per board, the leaderboard is logged, and a saved game is a file under persistentDataPath
// whose write time is its save time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public class LocalUser
    {
        /// <summary>Makes the next sign-ins fail; only tests set it.</summary>
        public static bool refuseSignIn;
        public bool authenticated;

        // The service answers on the next frame.
        public void Authenticate(Action<bool> callback) => EngineLoop.NextFrame(() => {
            authenticated = !refuseSignIn;
            Debug.Log("sign-in: " + (authenticated ? "signed in" : "refused"));
            callback(authenticated);
        });
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static readonly LocalUser localUser = new LocalUser();
        /// <summary>The best score of each board.</summary>
        public static readonly Dictionary<string, long> boards = new Dictionary<string, long>();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            boards[board] = Math.Max(score, boards.TryGetValue(board, out var best) ? best : 0);
            callback(true);
        }

        public static void ShowLeaderboardUI() =>
            Debug.Log("leaderboard: " + string.Join(", ", boards.OrderBy(p => p.Key).Select(p => p.Key + " " + p.Value)));
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        /// <summary>
        /// Nothing reads this flag here, so it turns no logging on or off as the plug-in's flag
        /// does.
        /// </summary>
        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance { get; private set; } = new PlayGamesPlatform();
        public ISavedGameClient SavedGame { get; } = new SavedGameFiles();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }

        /// <summary>
        /// Only hands back the instance; the plug-in's Activate also makes the platform
        /// Social.Active, which this Social class has no member for.
        /// </summary>
        public static PlayGamesPlatform Activate() => Instance;

        public void SignOut()
        {
            Social.localUser.authenticated = false;
            Debug.Log("sign-in: signed out");
        }

        class Metadata : ISavedGameMetadata
        {
            public string Filename { get; set; }
            public DateTime LastModifiedTimestamp { get; set; }
        }

        class SavedGameFiles : ISavedGameClient
        {
            static string PathOf(string filename) => Path.Combine(UnityEngine.Application.persistentDataPath, "cloud", filename);

            static SavedGameRequestStatus Status => Social.localUser.authenticated ? SavedGameRequestStatus.Success : SavedGameRequestStatus.AuthenticationError;

            /// <summary>
            /// The data source and conflict strategy are ignored: each name maps to one file, so
            /// there is never a conflict to resolve.
            /// </summary>
            public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
                Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                var file = new FileInfo(PathOf(filename));
                callback(Status, new Metadata { Filename = filename, LastModifiedTimestamp = file.Exists ? file.LastWriteTime : DateTime.MinValue });
            }

            public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
            {
                var path = PathOf(metadata.Filename);
                completedCallback(Status, Status == SavedGameRequestStatus.Success && File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
            }

            /// <summary>
            /// The metadata update is ignored, so no description or played time is stored, as the
            /// plug-in would store them.
            /// </summary>
            public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
                Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                if (Status == SavedGameRequestStatus.Success) {
                    Directory.CreateDirectory(Path.GetDirectoryName(PathOf(metadata.Filename)));
                    File.WriteAllBytes(PathOf(metadata.Filename), updatedBinaryData);
                    Debug.Log("cloud: saved " + metadata.Filename);
                }
                callback(Status, new Metadata { Filename = metadata.Filename, LastModifiedTimestamp = DateTime.Now });
            }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork }

    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames() => this;
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success = 1, AuthenticationError = -3 }

    public enum ConflictResolutionStrategy { UseLongestPlaytime }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
        DateTime LastModifiedTimestamp { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        public struct Builder
        {
            public SavedGameMetadataUpdate Build() => new SavedGameMetadataUpdate();
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }
}
