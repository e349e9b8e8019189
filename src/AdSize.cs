/// <summary>
/// Ad size for Banners.
/// </summary>
public enum AdSize {
    /// <summary> 
    /// Ad with aspect ratio of 50:8 and width proportional to device.
    /// </summary>
    BANNER,
    /// <summary> 
    /// IAB defined MRECT display banner size.
    /// </summary>
    IAB_MRECT,
    /// <summary> 
    /// IAB defined full size banner.
    /// </summary>
    IAB_BANNER,
    /// <summary> 
    /// IAB defined leaderboard.
    /// </summary>
    IAB_LEADERBOARD,
    /// <summary> 
    /// Ad with aspect ratio of 50:8 and device-proportional width/height. 
    /// </summary> 
    SMART_BANNER
}
