namespace RenbeRix.EWS
{
    /// <summary>
    /// Which element WriteResponse writes a MessageType as: MeetingRequest, MeetingCancellation,
    /// MeetingResponse, MeetingMessage; Unknown writes a plain Message.
    /// </summary>
    public enum EwsMessageTypeSubType
    {
        Unknown,
        MeetingRequest,
        MeetingCancellation,
        MeetingResponse,
        MeetingMessage
    }
}
