/*
 * Holds one static instance of each service, built by Initialize and handed out by the getters.
 * Initialize works in phases: build the list, fill each [ServiceDependency] field, call every
 * Awake, then every Start, then onReady. Destroy runs each Destroy and sets every reference back
 * to null. Getters return null before Initialize and after Destroy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BrataRen.Framework.Services.Advertising;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Audio;
using BrataRen.Framework.Services.CrossPromo;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.Game;
using BrataRen.Framework.Services.SocialMedia;
using BrataRen.Framework.Services.User;
using UnityEngine;

namespace BrataRen.Framework.Services
{
    //
    //  Creates every service, fills their [ServiceDependency] fields, wakes and starts them, and
    //  hands them out.
    //
    public static class GameServices
    {
        /// <summary>
        /// Every service in creation order; FillDependencies takes the first match in this order.
        /// </summary>
        private static List<object> services = new List<object>();

        private static IPersistencyService db;
        private static IAnalyticsService analytics;
        private static StarService starService;
        private static ThemeService themeService;
        private static GameConfigService gameConfig;
        private static HighScoreService highScore;
        private static GameSettingsService gameSettings;
        private static ChallengeService challenge;
        private static IAdvertisingService advertising;
        private static AudioService audio;
        private static LeaderboardService leaderboard;
        private static CrossPromoService crossPromo;
        private static IGDPRClientService dataPolicy;

        public static void Initialize(Action onReady)
        {
            services = new List<object>
            {
                (db = new PersistencyService(new IDataStoreAdapter[] { new FileDataStoreAdapter() })),
                new UserService(),
                (analytics = new AnalyticsService()),
                (starService = new StarService()),
                (themeService = new ThemeService()),
                (gameConfig = new GameConfigService()),
                (highScore = new HighScoreService()),
                (gameSettings = new GameSettingsService()),
                (challenge = new ChallengeService()),
                (advertising = new MoPubAdapter()),
                (audio = new AudioService()),
                (leaderboard = new LeaderboardService()),
                (crossPromo = new CrossPromoService()),
                (dataPolicy = new GDPRClientService(deleteDataFromDevice))
            };

            // All dependencies are filled before any Awake, so Awake may use another service's
            // field regardless of list order.
            foreach (object service in services)
            {
                FillDependencies(service, services);
            }
            // All services wake before any starts.
            foreach (IService service in services.OfType<IService>())
            {
                service.Awake();
            }
            foreach (IService service in services.OfType<IService>())
            {
                service.Start();
            }
            // Called synchronously once every Start has returned.
            onReady();
        }

        // Destroy on every service (the DB writes itself to disk), then forget them.
        public static void Destroy()
        {
            foreach (IService service in services.OfType<IService>())
            {
                service.Destroy();
            }
            // A later Initialize builds fresh instances.
            services = new List<object>();
            db = null; analytics = null; starService = null; themeService = null; gameConfig = null; highScore = null;
            gameSettings = null; challenge = null; advertising = null; audio = null; leaderboard = null; crossPromo = null; dataPolicy = null;
        }

        //
        //  Sets each [ServiceDependency(typeof(I))] field of the service and its base classes, private
        //  and readonly ones too, to the first of the services that is an I.
        //
        internal static void FillDependencies(object i_service, IEnumerable<object> i_services)
        {
            // DeclaredOnly returns only the current type's fields, so the loop walks up the base
            // types to reach inherited private ones.
            for (Type t = i_service.GetType(); t != null; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ServiceDependencyAttribute dependency = field.GetCustomAttribute<ServiceDependencyAttribute>();
                    if (dependency != null)
                    {
                        // The first service of the needed type wins; if none matches, the field is
                        // set to null.
                        field.SetValue(i_service, i_services.FirstOrDefault(dependency.ServiceType.IsInstanceOfType));
                    }
                }
            }
        }

        // GDPR data deletion: the DB (and its file) and the GDPR text caches the game wrote.
        private static void deleteDataFromDevice()
        {
            // Runs through the static db, so it works only between Initialize and Destroy; it is
            // handed to GDPRClientService at construction.
            db.DeleteAll();
            // Removes every file whose name starts with "get-language-content-" in the persistent
            // data folder.
            foreach (string file in Directory.GetFiles(Application.persistentDataPath, "get-language-content-*"))
            {
                File.Delete(file);
            }
        }

        public static IPersistencyService GetDB() { return db; }

        public static IAnalyticsService GetAnalytics() { return analytics; }

        public static StarService GetStarService() { return starService; }

        public static ThemeService GetThemeService() { return themeService; }

        public static GameConfigService GetGameConfig() { return gameConfig; }

        public static HighScoreService GetHighScore() { return highScore; }

        public static GameSettingsService GetGameSettings() { return gameSettings; }

        public static ChallengeService GetChallenge() { return challenge; }

        public static IAdvertisingService GetAdvertising() { return advertising; }

        public static AudioService GetAudio() { return audio; }

        /// <summary>
        /// Returns the leaderboard service.
        /// </summary>
        public static LeaderboardService GetGameService() { return leaderboard; }

        public static CrossPromoService CrossPromo { get { return crossPromo; } }

        public static IGDPRClientService GetDataPolicy() { return dataPolicy; }
    }
}
