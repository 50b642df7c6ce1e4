/// <summary>
/// Lists dialog results and local multiplayer connection, data, peer, player and room states.
/// MNDialogResult shares codes 0 to 4 with the other dialog result sets and adds CLOSED at 5. Every
/// set here starts at 0, so an unset field takes its first member.
/// </summary>
public enum MNDialogResult
{
    YES = 0,
    NO = 1,
    RATED = 2,
    REMIND = 3,
    DECLINED = 4,
    CLOSED = 5
}

public enum MNT_ConnectionType
{
    Bluetooth = 0,
    WiFi = 1
}

public enum MNT_DataType
{
    Reliable = 0,
    Unreliable = 1
}

public enum MNT_PeerType
{
    NotDefined = 0,
    Client = 1,
    Server = 2
}

public enum MNT_PlayerState
{
    Connecting = 0,
    Connected = 1,
    Disconnected = 2
}

public enum MNT_RoomState
{
    EMPTY = 0,
    CREATED = 1,
    CONNECTED = 2,
    GAME_STARTED = 3,
    CLOSED = 4
}
