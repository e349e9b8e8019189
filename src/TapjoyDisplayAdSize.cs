using System.ComponentModel;

/// <summary>
/// Valid sizes for Tapjoy Display Ads.
/// </summary>
public enum TapjoyDisplayAdSize {
    /// <summary> 
    /// 320x50
    /// </summary>
    [Description("320x50")] 
    SIZE_320X50,
    /// <summary> 
    /// 640x100
    /// </summary>
    [Description("640x100")] 
    SIZE_640X100,
    /// <summary> 
    /// 768x90
    /// </summary>
    [Description("768x90")] 
    SIZE_768X90
}
