// Stands in for the Native Plugins binding's game services (NPBinding.GameServices): the device's
// game-services sign-in. The host sets the device's state; unavailable by default.
using System;

public static class NPBinding
{
    public static readonly Services GameServices = new Services();

    /// <summary>
    /// Host only. available false: no game services. available with a null alias: no player is
    /// signed in on the device, so Authenticate fails. Otherwise Authenticate succeeds as that player.
    /// </summary>
    public static void SetDevice(bool available, string alias, string id)
    {
        GameServices.available = available;
        GameServices.LocalUser.deviceAlias = alias;
        GameServices.LocalUser.deviceId = id;
        GameServices.LocalUser.IsAuthenticated = false;
        GameServices.LocalUser.Alias = GameServices.LocalUser.Identifier = null;
    }

    public static void Reset() { SetDevice(false, null, null); }

    public class Services
    {
        internal bool available;
        public readonly User LocalUser = new User();
        public bool IsAvailable() { return available; }
    }

    public class User
    {
        internal string deviceAlias, deviceId;
        public bool IsAuthenticated { get; internal set; }
        public string Alias { get; internal set; }
        public string Identifier { get; internal set; }

        /// <summary>
        /// Answers at once: (true, null) as the device's player, or (false, error).
        /// </summary>
        public void Authenticate(Action<bool, string> onCompletion)
        {
            if (!GameServices.available || deviceAlias == null)
            {
                onCompletion(false, GameServices.available ? "No player is signed in on this device." : "Game services are unavailable.");
                return;
            }
            IsAuthenticated = true;
            Alias = deviceAlias;
            Identifier = deviceId;
            onCompletion(true, null);
        }
    }
}
