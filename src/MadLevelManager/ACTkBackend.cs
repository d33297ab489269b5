/*
 * Stores level-manager profiles through Anti-Cheat Toolkit's ObscuredPrefs, each profile kept as a
 * string under its name. Start copies the optional settings into ObscuredPrefs' shared static
 * state, so it should run before any load or save. Flush calls ObscuredPrefs.Save.
 */
using MadLevelManager.Backend;
using MadLevelManager;
using CodeStage.AntiCheat.ObscuredTypes;

namespace MadLevelManager 
{
    [HelpURL("http://blog.codestage.ru/unity-plugins/act/")]
    [DisplayedName("Anti-Cheat Toolkit")]
    public class ACTkBackend : IMadLevelProfileBackend
    {
        [Optional] public ObscuredPrefs.DeviceLockLevel lockToDevice;
        [Optional] public string customCryptoKey;
        [Optional] public string deviceId;

        public ACTkBackend()
        {
        }

        public void Start()
        {
            // A null or empty deviceId leaves the library's own device ID in place.
            if (!string.IsNullOrEmpty(deviceId))
            {
                ObscuredPrefs.DeviceID = deviceId;
            }
            // The crypto key is replaced only when a non-empty one is given.
            if (!string.IsNullOrEmpty(customCryptoKey))
            {
                ObscuredPrefs.SetNewCryptoKey(customCryptoKey);
            }
            // The lock level is always assigned, even at its default value.
            ObscuredPrefs.lockToDevice = lockToDevice;
        }
        
        public string LoadProfile(string profileName)
        {
            return ObscuredPrefs.GetString(profileName);
        }

        public void SaveProfile(string profileName, string value)
        {
            ObscuredPrefs.SetString(profileName, value);
        }

        public void Flush()
        {
            ObscuredPrefs.Save();
        }

        public bool CanWorkInEditMode()
        {
            return true;
        }
    }
}
