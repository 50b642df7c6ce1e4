/// <summary>
/// Defines shared screen positions, collection and time-span choices, connection states, ad engine
/// options and turn-based match values. ScreenPosition runs row by row, so row = value / 3 and
/// column = value % 3; for example Right is 5, giving row 1 and column 2.
/// </summary>
public enum ScreenPosition
{
    UpperLeft = 0,
    UpperMiddle = 1,
    UpperRight = 2,
    Left = 3,
    Middle = 4,
    Right = 5,
    LowerLeft = 6,
    LowerMiddle = 7,
    LowerRight = 8
}

public enum UM_CollectionType
{
    /// <summary>
    /// GLOBAL 1 and FRIENDS 0 match GK_CollectionType, not GPCollectionType.
    /// </summary>
    GLOBAL = 1,
    FRIENDS = 0
}

public enum UM_ConnectionState
{
    UNDEFINED = 0,
    CONNECTING = 1,
    CONNECTED = 2,
    DISCONNECTED = 3
}

public enum UM_IOSAdEngineOprions
{
    iAdAppNetwork = 0,
    GoogleMobileAd = 1
}

public enum UM_TBM_MatchStatus
{
    Unknown = 0,
    Active = 1,
    Ended = 2,
    Matching = 3
}

public enum UM_TBM_Outcome
{
    None = 0,
    Won = 1,
    Lost = 2,
    Tied = 3,
    Disconnected = 4
}

public enum UM_TBM_ParticipantStatus
{
    Unknown = 0,
    Invited = 1,
    Declined = 2,
    /// <summary>
    /// Active is 4, leaving 3 unused, so every member shares its number with
    /// GK_TurnBasedParticipantStatus.
    /// </summary>
    Active = 4,
    Done = 5
}

public enum UM_TimeSpan
{
    ALL_TIME = 2,
    WEEK = 1,
    TODAY = 0
}

public enum UM_WP8AdEngineOprions
{
    GoogleMobileAd = 0
}
