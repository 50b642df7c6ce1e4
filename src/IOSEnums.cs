/// <summary>
/// Declares iOS-side codes for matches, participants, photos, dialogs, date pickers, gallery
/// images, plist value types, in-app purchases and music playback. GK_CollectionType numbers GLOBAL
/// as 1 and FRIENDS as 0, the reverse of GPCollectionType, so collection types must be mapped by
/// name across platforms.
/// </summary>
public enum GK_CollectionType
{
    GLOBAL = 1,
    FRIENDS = 0
}

public enum GK_InviteRecipientResponse
{
    Accepted = 0,
    Declined = 1,
    Failed = 2,
    Incompatible = 3,
    UnableToConnect = 4,
    NoAnswer = 5
}

public enum GK_MatchSendDataMode
{
    RELIABLE = 0,
    UNRELIABLE = 1
}

public enum GK_MatchType
{
    TurnBased = 0,
    RealTime = 1
}

public enum GK_PhotoSize
{
    GKPhotoSizeSmall = 0,
    GKPhotoSizeNormal = 1
}

public enum GK_PlayerConnectionState
{
    Unknown = 0,
    Connected = 1,
    Disconnected = 2
}

public enum GK_TimeSpan
{
    ALL_TIME = 2,
    WEEK = 1,
    TODAY = 0
}

public enum GK_TurnBasedMatchStatus
{
    Unknown = 0,
    Open = 1,
    Ended = 2,
    Matching = 3
}

public enum GK_TurnBasedParticipantStatus
{
    Unknown = 0,
    Invited = 1,
    Declined = 2,
    Matching = 3,
    Active = 4,
    Done = 5
}

public enum IOSDateTimePickerMode
{
    /// <summary>
    /// Modes start at 1, so an unset field (0) matches no mode.
    /// </summary>
    Time = 1,
    Date = 2,
    DateAndTime = 3,
    CountdownTimer = 4
}

public enum IOSDialogResult
{
    /// <summary>
    /// Codes 0 to 4 match MNDialogResult and WP8DialogResult.
    /// </summary>
    YES = 0,
    NO = 1,
    RATED = 2,
    REMIND = 3,
    DECLINED = 4
}

public enum IOSGalleryLoadImageFormat
{
    PNG = 0,
    JPEG = 1
}

public enum ISD_PlistValueTypes
{
    String = 0,
    Integer = 1,
    Float = 2,
    Boolean = 3,
    Array = 4,
    Dictionary = 5
}

public enum ISN_Bool
{
    /// <summary>
    /// Yes is 0 and No is 1, so an unset field reads as Yes.
    /// </summary>
    Yes = 0,
    No = 1
}

public enum ISN_ImageSource
{
    Library = 0,
    Album = 1,
    Camera = 2
}

public enum ISN_InAppType
{
    Consumable = 0,
    NonConsumable = 1
}

public enum ISN_InterfaceIdiom
{
    Phone = 0,
    Pad = 1,
    /// <summary>
    /// Undefined is -1, so an unset field reads as Phone, not Undefined.
    /// </summary>
    Undefined = -1
}

public enum ISN_SoomlaAction
{
    UPDATE_STATUS = 0,
    UPDATE_STORY = 1,
    UPLOAD_IMAGE = 2,
    GET_CONTACTS = 3,
    GET_FEED = 4
}

public enum ISN_SoomlaEvent
{
    /// <summary>
    /// Events start at 1, so 0 names no event.
    /// </summary>
    STARTED = 1,
    FINISHED = 2,
    CANCELLED = 3,
    FAILED = 4
}

public enum InAppPurchaseState
{
    Purchased = 0,
    Failed = 1,
    Deferred = 2,
    Restored = 3
}

public enum MP_MusicPlaybackState
{
    Stopped = 0,
    Playing = 1,
    Paused = 2,
    MPMInterrupted = 3,
    SeekingForward = 4,
    SeekingBackward = 5
}

public enum MP_MusicRepeatMode
{
    Default = 0,
    None = 1,
    One = 2,
    All = 3
}

public enum MP_MusicShuffleMode
{
    Default = 0,
    Off = 1,
    Songs = 2,
    Albums = 3
}

public enum iAdGravity
{
    TOP = 0,
    BOTTOM = 1
}
