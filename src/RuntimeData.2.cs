using System.Collections.Generic;

/// <summary>
/// The part of RuntimeData that stands on the screens' and other features' types: the focused
/// course and share ride with the downloaded course data, the ride history, friends, missions,
/// challenges, ghosts and the live archive.
/// </summary>
public static partial class RuntimeData
{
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
    /// The ghosts of the ride, ranked on the result screen.
    /// </summary>
    public static List<GhostInfo> ghostRankingList = new List<GhostInfo>();

    /// <summary>
    /// The archived live videos and their thumbnails, kept between visits of the live screen.
    /// </summary>
    public static List<VimeoVideo> ArchiveVideos = new List<VimeoVideo>();
    public static List<string> ArchiveThumbnail = new List<string>();
}
