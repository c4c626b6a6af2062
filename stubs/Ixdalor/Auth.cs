// Stand-in for the Ixdalor SDK's Auth and People: sign-in answers at once for this device's one user (the verifier
// names that user, so the same device logs in as the same player, and another device, that is another data folder,
// as another player); the account upgrade answers as cancelled.
using System;
using System.Collections.Generic;
using System.IO;

namespace Ixdalor
{
    public static class Auth
    {
        public static List<string> Calls = new List<string>();

        public static void authorizeToken(string token, Action<SimpleAPIStatus, Error, string> callback)
        {
            Calls.Add("authorizeToken");
            callback(SimpleAPIStatus.SimpleAPIStatusSuccess, null, "verifier-" + People.DeviceUserId);
        }

        public static void executeUserUpgradeWithParams(List<string> keys, List<string> values, Action<CancelableAPIStatus, Error> callback)
        {
            Calls.Add("executeUserUpgradeWithParams");
            callback(CancelableAPIStatus.CancelableAPIStatusCancel, new Error(1, "Ixdalor.Auth", "The user cancelled the upgrade."));
        }
    }

    public static class People
    {
        // Made at the device's first sign-in and kept in its data folder, as PlayerPrefs are.
        public static string DeviceUserId
        {
            get
            {
                string file = Path.Combine(UnityEngine.Application.persistentDataPath, "IxdalorDeviceUser.txt");
                if (!File.Exists(file))
                    File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file);
            }
        }

        public static void getCurrentUser(Action<SimpleAPIStatus, Error, User> callback)
        {
            callback(SimpleAPIStatus.SimpleAPIStatusSuccess, null, new User { uid = DeviceUserId });
        }
    }
}
