using Vimeo;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// State shared by the scenes for the whole run: the logged-in user, the lists the server sent
/// (cached by the Api calls on success) and the player's choices between scenes.
/// </summary>
public static class RuntimeData
{
    /// <summary>
    /// The logged-in user with the token pair and profile; null before login and after logout.
    /// </summary>
    public static UserData user;

    public static Platforms RuntimePlatform = Application.platform.ToPlatforms();

    public static WELVOVEX.AppVersionInfo appVersion;

    /// <summary>
    /// Registration through an OAuth sign-in: the address comes from the provider.
    /// </summary>
    public static bool isOauthRegister;
    public static string OauthMail;

    /// <summary>
    /// true while the profile shows an active subscription.
    /// </summary>
    public static bool isPremium => user?.info?.subscription?.status == SubscriptionStatus.ACTIVE;

    public static bool isProRacing;
    public static int currentMode;

    /// <summary>
    /// Page size of the course lists; set before they are asked for.
    /// </summary>
    public static int courseCount;

    public static Bicycle[] bicycleStores;
    public static Avatar[] avatarStores;
    public static Helmet[] helmetStores;
    public static SpecialItem[] specialItems;
    public static Plan[] subscriptionPlans;
    public static RankingPoint[] rankingPoints;
    public static SoundAdmin[] soundAdmins;
    public static ListPlace listPlaces;
    public static Mail[] mails;

    /// <summary>
    /// Ids of the players who were ready in the share ride's lobby, host first.
    /// </summary>
    public static List<int> playerJoinRaceShareRide = new List<int>();
    public static float joinRoomTrackingTime;
    public static List<string> iconList = new List<string>();

    public static Course curentFocusCourse;
    public static Course[] eventInfos;
    public static Course[] registeredEvents;
    public static Course[] registeredRaces;

    /// <summary>
    /// The downloaded course data of the ride about to start.
    /// </summary>
    public static CourseInfo courseInfo;

    public static ShareRideCourse currentFocusShareRide;
    public static ShareRideCourse hostedShareRide;
    public static int currentSRIndex;

    /// <summary>
    /// The share-ride summary the free-ride map keeps (hosted and registered counts).
    /// </summary>
    public static ShareRideInfo shareRideInfo = new ShareRideInfo();

    /// <summary>
    /// The user's ride history, as the server sends it.
    /// </summary>
    public static ResultGame[] history;

    /// <summary>
    /// The ride a ghost replays (its avatar, bicycle, helmet and gender dress the ghost).
    /// </summary>
    public static ResultGame GhostInfo;

    public static friend[] friends;
    public static friendRequestInfo[] friendRequestInfos;
    public static friendInviteInfo[] friendInviteInfos;

    public static MissionPlayer[] dailyPlayerMissions;

    /// <summary>
    /// The challenge list (Api.Challenge.GetChallengeList caches it here).
    /// </summary>
    public static ListChallenges challenges;

    /// <summary>
    /// The archived live videos and their thumbnails, kept between visits of the live screen.
    /// </summary>
    public static List<VimeoVideo> ArchiveVideos = new List<VimeoVideo>();
    public static List<string> ArchiveThumbnail = new List<string>();

    /// <summary>
    /// The ghosts of the ride, ranked on the result screen.
    /// </summary>
    public static List<GhostInfo> ghostRankingList = new List<GhostInfo>();
}
