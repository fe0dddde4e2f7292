// Stand-in for XNA's GamerServices (Xbox LIVE sign-in, presence, marketplace): a local gamer is signed in on
// every pad, the game always runs as the unpaid trial, and the marketplace buys nothing.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The component the game adds for gamer services; it does nothing here.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    /// <summary>
    /// The system guide: never shown.
    /// </summary>
    public static class Guide
    {
        /// <summary>
        /// True (unpaid) in every start. Only tests set it.
        /// </summary>
        public static bool IsTrialMode { get; set; } = true;

        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// There is no marketplace: nothing is bought.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>
        /// The local gamers are already signed in.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }
    }

    public enum GamerPresenceMode
    {
        None
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent
        {
            get { return true; }
        }
    }

    public class Gamer
    {
        private static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        /// <summary>
        /// The gamers signed in on this machine: one on each pad.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }
    }

    public class SignedInGamer : Gamer
    {
        private readonly GamerPrivileges privileges = new GamerPrivileges();
        private readonly GamerPresence presence = new GamerPresence();

        public GamerPrivileges Privileges
        {
            get { return privileges; }
        }

        public GamerPresence Presence
        {
            get { return presence; }
        }
    }

    public class SignedInGamerCollection
    {
        private readonly SignedInGamer[] gamers = { new SignedInGamer(), new SignedInGamer(), new SignedInGamer(), new SignedInGamer() };

        public SignedInGamer this[PlayerIndex index]
        {
            get { return gamers[(int)index]; }
        }
    }
}
