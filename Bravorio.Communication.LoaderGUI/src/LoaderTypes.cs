namespace Bravorio.Communication.LoaderGUI
{
    /// <summary>
    /// Download state of a device, family or interface node in the device tree.
    /// </summary>
    public enum NodeStatusType
    {
        nsIdle,
        nsSetUpDownload,
        nsWaitingForDownload,
        nsDownloading,
        nsRepeatingBlocks,
        nsProgrammingFlash,
        nsSuccessfull,
        nsFailed
    }

    /// <summary>
    /// State of the LON driver as its DriverStatus messages report it.
    /// </summary>
    public enum DriverStatusType
    {
        dsUnknown,
        dsInitializing,
        dsSearching,
        dsReady,
        dsDownloading
    }

    public enum DownloadDescriptorStatusType
    {
        ddsInitializing,
        ddsWaitingForOtherDownloads,
        ddsDownloading,
        ddsFinished
    }

    /// <summary>
    /// Which device property picks the application descriptor of a download object.
    /// </summary>
    public enum ApplicationFilterType
    {
        NoFilter = 0,
        None = NoFilter,
        ProgramName,
        VersionIsM,
        Language
    }
}
