using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace Lorlara
{
    /// <summary>
    /// Writes two BinaryFormatter files under persistentDataPath: core progress, and active designs
    /// with the queue.
    /// </summary>
    public class GamePersistence
    {
        /// <summary>
        /// Their folders must exist before writing. SaveFileExists creates them.
        /// </summary>
        private const string filename = "Core/game_progress.shpp";
        private const string activeFileName = "Active/active_game_progress.shpp";
        /// <summary>
        /// Part of every checksum. Changing it makes every existing save fail its check.
        /// </summary>
        private const string salt = "CHECKSUM_SALT_PLACEHOLDER";

        private string gameVersion = Application.version;
        private ProgressSave save;
        private ActiveProgressSave activeSave;
        private MD5 md5 = new MD5CryptoServiceProvider();
        private string filePath;
        private string activeFilePath;
        private bool gameLoadedCorrectly;

        public GamePersistence()
        {
            filePath = Application.persistentDataPath + "/" + filename;
            activeFilePath = Application.persistentDataPath + "/" + activeFileName;
        }

        public bool GameLoadedCorrectly { get { return gameLoadedCorrectly; } }

        public ProgressSave Save { get { return save; } }

        public ActiveProgressSave ActiveSave { get { return activeSave; } }

        /// <summary>
        /// Maps "major.minor.rev" to one number. For example, "1.6.6" gives 1006006 and "1" gives
        /// 1. Any other shape logs an error and returns 0. Minor or rev values above 999 spill into
        /// the next place.
        /// </summary>
        public int GetVersionAsInt(string version)
        {
            string[] parts = version.Split('.'); // 1.3.0
            int major;
            if (parts.Length == 1 && int.TryParse(parts[0], out major))
            {
                return major;
            }

            int minor;
            int rev;
            if (parts.Length == 3 && int.TryParse(parts[0], out major) && int.TryParse(parts[1], out minor) && int.TryParse(parts[2], out rev))
            {
                return major * 1000000 + minor * 1000 + rev;
            }

            Debug.LogError("'" + version + "' is not a valid Game Version");
            return 0;
        }

        public void StartNewSave()
        {
            save = new ProgressSave();
            activeSave = new ActiveProgressSave();
        }

        public void SaveGameData()
        {
            if (save == null)
            {
                Debug.LogWarning("Failed to save, Save file is null.");
                return;
            }

            // The version must be set before GenerateChecksum, because it picks the scheme from
            // save.version.
            save.time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            save.dateTime = DateTime.Now;
            save.version = gameVersion;
            save.checksum = GenerateChecksum(save);
            // Assigned after the checksum, so stats never take part in it.
            save.stats = GameStats.GetStatObject();

            BinaryFormatter formatter = new BinaryFormatter();
            // File.Create overwrites the file and throws if its folder is missing.
            FileStream file = File.Create(filePath);
            formatter.Serialize(file, save);
            file.Close();

            activeSave.checksum = GenerateChecksum(activeSave);
            formatter = new BinaryFormatter();
            file = File.Create(activeFilePath);
            formatter.Serialize(file, activeSave);
            file.Close();

            Debug.Log(string.Format("Game progress saved to disc at {0}.", save.time));
        }

        /// <summary>
        /// Both files must exist, because only SerializationException is caught. On failure, the
        /// current save comes back and GameLoadedCorrectly stays false.
        /// </summary>
        public ProgressSave LoadGameData()
        {
            if (save == null)
            {
                save = new ProgressSave();
            }

            BinaryFormatter formatter = new BinaryFormatter();
            // Limits which types a file may create. Anything else throws SerializationException.
            formatter.Binder = new SaveBinder();
            FileStream file = File.Open(filePath, FileMode.Open);
            ProgressSave progress;
            try
            {
                progress = (ProgressSave)formatter.Deserialize(file);
            }
            catch (SerializationException ex)
            {
                Debug.LogError("Game failed to load: " + ex.Message);
                // The finally block still closes the file before this return.
                return save;
            }
            finally
            {
                file.Close();
            }

            bool loadedActivesCorrectly = true;
            ActiveProgressSave activeProgress = new ActiveProgressSave();
            formatter = new BinaryFormatter();
            formatter.Binder = new SaveBinder();
            file = File.Open(activeFilePath, FileMode.Open);
            try
            {
                activeProgress = (ActiveProgressSave)formatter.Deserialize(file);
            }
            catch (System.Runtime.Serialization.SerializationException ex)
            {
                Debug.Log("Failed to deserialize: " + ex.Message);
                loadedActivesCorrectly = false;
            }
            finally
            {
                file.Close();
            }

            // An unreadable active file becomes an empty one, and loading the core save goes on.
            if (!loadedActivesCorrectly)
            {
                activeProgress = new ActiveProgressSave();
            }

            // Only the core checksum is tested. On a mismatch, neither save nor activeSave is
            // replaced.
            if (!PassedChecksum(progress))
            {
                Debug.LogError("Game failed to load: failed checksum, this implies some of the data has been edited.");
                return save;
            }

            Debug.Log(string.Format("Game progress loaded from disc from {0}.", progress.time));

            // Fields are assigned only after every check has passed.
            save = progress;
            activeSave = activeProgress;
            gameLoadedCorrectly = true;

            return save;
        }

        public bool SaveFileExists()
        {
            // Creating the folders here is what lets later File.Create calls succeed.
            Directory.CreateDirectory(Application.persistentDataPath + "/Core");
            Directory.CreateDirectory(Application.persistentDataPath + "/Active");
            return File.Exists(filePath);
        }

        // ********************************************** CHECKSUM STUFF

        private string GenerateChecksum(ProgressSave progress)
        {
            // The scheme follows the save's own version, so older files verify with the fields
            // they had. For example, 1.6.5 uses the 1.6.3 scheme. An unparseable version gives 0
            // and an empty checksum.
            int ver = GetVersionAsInt(progress.version);
            if (ver >= GetVersionAsInt("1.6.6"))
            {
                return GenerateCheckSumVersion_1_6_6(progress);
            }
            else if (ver >= GetVersionAsInt("1.6.3"))
            {
                return GenerateCheckSumVersion_1_6_3(progress);
            }
            else if (ver >= GetVersionAsInt("1"))
            {
                return GenerateCheckSumVersion_1(progress);
            }

            Debug.LogError(progress.version + " not valid Save Version");
            return string.Empty;
        }

        private string GenerateChecksum(ActiveProgressSave progress)
        {
            StringBuilder totalString = new StringBuilder();
            totalString.Append(progress.savedActiveDesigns);
            totalString.Append(salt);

            string combinedString = totalString.ToString();
            Byte[] originalBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(combinedString));

            return Encoding.UTF8.GetString(originalBytes);
        }

        private bool PassedChecksum(ProgressSave progress)
        {
            return (progress.checksum == GenerateChecksum(progress));
        }

        private bool PassedChecksum(ActiveProgressSave progress)
        {
            return (progress.checksum == GenerateChecksum(progress));
        }

        // ********************************************** WIPE SAVE
        public void WipePersistence()
        {
            Debug.Log("Game save file removed.");

            save = new ProgressSave();

            // Only the core file's existence is tested. File.Delete doesn't throw for a missing
            // active file.
            if (SaveFileExists())
            {
                File.Delete(filePath);
                File.Delete(activeFilePath);
            }
        }

        // ********************************************** PRIVATE

        private void EnsureSaveFileExists()
        {
            if (save == null)
            {
                if (SaveFileExists())
                {
                    LoadGameData();
                }
                else
                {
                    save = new ProgressSave();
                    activeSave = new ActiveProgressSave();
                }
            }
        }

        /// <summary>
        /// Field order and the salt's place are part of each scheme. Altering them fails saves
        /// written under that version.
        /// </summary>
        private string GenerateCheckSumVersion_1(ProgressSave progress)
        {
            Debug.Log("Check Sum 1");
            StringBuilder totalString = new StringBuilder();
            totalString.Append(progress.coins);
            totalString.Append(progress.version);
            totalString.Append(progress.buttons);
            totalString.Append(salt);
            totalString.Append(progress.exp);
            string combinedString = totalString.ToString();
            Byte[] originalBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(combinedString));

            return Encoding.UTF8.GetString(originalBytes);
        }

        private string GenerateCheckSumVersion_1_6_3(ProgressSave progress)
        {
            Debug.Log("Check Sum 1.6.3");
            StringBuilder totalString = new StringBuilder();
            // From 1.6.3 the coin total is read from longCoins.
            totalString.Append(progress.longCoins);
            totalString.Append(progress.version);
            totalString.Append(progress.buttons);
            totalString.Append(salt);
            totalString.Append(progress.exp);
            totalString.Append(progress.forceAllClothingUnlocks);
            string combinedString = totalString.ToString();
            Byte[] originalBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(combinedString));

            return Encoding.UTF8.GetString(originalBytes);
        }

        private string GenerateCheckSumVersion_1_6_6(ProgressSave progress)
        {
            Debug.Log("Check Sum 1.6.6");
            StringBuilder totalString = new StringBuilder();
            totalString.Append(progress.longCoins);
            totalString.Append(progress.version);
            totalString.Append(progress.buttons);
            totalString.Append(salt);
            totalString.Append(progress.exp);
            totalString.Append(progress.forceAllClothingUnlocks);
            // 1.6.6 adds hasRequestedNotificationAccess to the hash.
            totalString.Append(progress.hasRequestedNotificationAccess);
            string combinedString = totalString.ToString();
            Byte[] originalBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(combinedString));

            return Encoding.UTF8.GetString(originalBytes);
        }

        // Lets a save file hold only the types a save is made of: the game's own, their lists and dictionaries, and plain values.
        private class SaveBinder : SerializationBinder
        {
            /// <summary>
            /// Dictionary serializes its comparer, so the comparer's generic type must be allowed
            /// too.
            /// </summary>
            private static readonly Type[] collections = { typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>), Type.GetType("System.Collections.Generic.GenericEqualityComparer`1") };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Lookup uses the assembly-qualified name. A type that isn't found is rejected the
                // same way as a type that isn't allowed.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !Allowed(type))
                {
                    throw new SerializationException("'" + typeName + "' is not a save type");
                }
                return type;
            }

            private static bool Allowed(Type type)
            {
                if (type.IsGenericType)
                {
                    // Checked recursively. For example, List<string> and Dictionary<string,
                    // List<int>> pass, while a listed generic holding any other type fails.
                    return Array.IndexOf(collections, type.GetGenericTypeDefinition()) >= 0 && Array.TrueForAll(type.GetGenericArguments(), Allowed);
                }
                return type.IsPrimitive || type == typeof(string) || type.Assembly == typeof(ProgressSave).Assembly;
            }
        }
    }
}
