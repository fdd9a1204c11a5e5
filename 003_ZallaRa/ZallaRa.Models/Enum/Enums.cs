namespace ZallaRa.Enum
{
    public enum NetworkConnectivity
    {
        Service
    }

    /// <summary>
    /// The buttons of a debug-mode error alert.
    /// </summary>
    public enum ErrorAlertType
    {
        Ok,
        ContinueStop
    }
}
