namespace Bravorio.Communication.Common
{
    /// <summary>
    /// State of a download job or of one of its targets. The driver, the loader GUI and its panel
    /// each use their own names for the same states; every group of aliases shares one value.
    /// </summary>
    public enum LoaderStatusType
    {
        Queued = 0,
        ReadyToLoad = Queued,
        Idle = Queued,

        Reading = 1,
        lsWaiting = Reading,
        Initializing = Reading,

        Connecting = 2,
        Initialisation = Connecting,
        lsInitializing = Connecting,
        SettingUpForDownload = Connecting,

        ReadyForDownloading = 3,
        lsWaitingForDownload = ReadyForDownloading,
        WaitingForMainLoader = ReadyForDownloading,

        Downloading = 4,
        FirmwareDownload = Downloading,
        lsDownloading = Downloading,
        LoadingInProgress = Downloading,

        AcceptingRecovery = 5,
        lsPullingBlocks = AcceptingRecovery,
        RepeatingFailedBlocks = AcceptingRecovery,

        Closing = 6,
        lsProgrammingFlash = Closing,
        ApplicationFlashing = Closing,

        Finished = 7,
        Done = Finished,
        Success = Finished,
        lsFinished = Finished,

        Failed = 8,
        ErrorWhileLoading = Failed,
        lsFailed = Failed,
        DownloadFailure = Failed,

        Aborted = 9,
        lsAborted = Aborted,
        AbortedDownload = Aborted,
        FailedDownloading = Aborted,

        FailedAttaching = 10,
        DownloadSucceededForDevice = 12,
        UnsupportedDownloadType = 13,
        Error = 14
    }

    /// <summary>
    /// What a download writes; LoaderFactory picks the loader by it and NewLoader sends it to the
    /// target.
    /// </summary>
    public enum DownloadObjectType
    {
        BROADCAST = 0,
        NEURONROM = 1,
        IOlight = 2,
        NortaRenDownload = 3,
        LocalNortaRenDownload = 4
    }

    public enum DownloadResourceType
    {
        File = 0,
        ResourceFileSystem = File
    }

    public enum CheckMethodType
    {
        IBM24 = 0,
        IBM32 = 1,
        LON16 = 2
    }

    public enum CompressionType
    {
        None = 0,
        BZip = 1
    }
}
