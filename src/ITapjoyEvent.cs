using System;

/// <summary>
/// Callback class that applications need to implement in order to receive 
/// events from Tapjoy
/// </summary>
public interface ITapjoyEvent {
    /// <summary>
    /// Notifies the application that the Tapjoy event request succeeded.
    /// </summary>
    /// <param name="tapjoyEvent"> the requested Tapjoy event.</param>
    /// <param name="contentIsAvailable"> true if the event is available for the user. False if the event url was opened, but the user doesn't qualify for the event.</param>
    void SendEventSucceeded(TapjoyEvent tapjoyEvent, bool contentIsAvailable);

    /// <summary>
    /// Notifies the application that the Tapjoy event request failed.
    /// </summary>
    /// <param name="tapjoyEvent"> the requested Tapjoy event.</param> 
    /// <param name="error"> the error description of the failure.</param>
    void SendEventFailed(TapjoyEvent tapjoyEvent, String error);

    //
    // Part of the contentIsReadyHandler.
    //
    /// <summary> 
    /// Notifies the application when the Tapjoy event content status
    /// changes.
    /// </summary>  
    /// <param name="tapjoyEvent"> the Tapjoy event that contains the status information.</param>
    /// <param name="status"> an integer value that represents the content status. A
    /// zero value indicates the content is ready to show; a nonzero
    /// value indicates an error occurred while retrieving the content.</param>
    void ContentIsReady(TapjoyEvent tapjoyEvent, int status);

    //
    // Part of the contentDidAppearHandler.
    //
    /// <summary> 
    /// Notifies the application that the Tapjoy event content was displayed.
    /// </summary>  
    /// <param name="tapjoyEvent"> the Tapjoy event that was displayed.</param>
    void ContentDidAppear(TapjoyEvent tapjoyEvent);

    //
    // Part of the contentDidDisappearHandler.
    //
    /// <summary> 
    /// Notifies the application that the Tapjoy event content was dismissed.
    /// </summary>  
    /// <param name="tapjoyEvent"> the Tapjoy event that was dismissed.</param>
    void ContentDidDisappear(TapjoyEvent tapjoyEvent);

    //
    // Part of the DidRequestAction.
    //
    /// <summary> 
    /// Notifies the application that the Tapjoy event requested an ad action.
    /// </summary>  
    /// <param name="tapjoyEvent"> the Tapjoy event that contains the content with the action.</param>
    /// <param name="tapjoyEventRequest"> the Tapjoy event action requested.</param>
    void DidRequestAction(TapjoyEvent tapjoyEvent, TapjoyEventRequest tapjoyEventRequest);
}
