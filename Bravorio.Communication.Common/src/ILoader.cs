using System;

namespace Bravorio.Communication.Common
{
    /// <summary>
    /// One download job of a driver: what it loads, its status and the calls that start and abort it.
    /// </summary>
    public interface ILoader
    {
        DownloadObjectType ObjectType { get; set; }

        ushort DownloadIdent { get; set; }

        string LoaderID { get; set; }

        string ResourceName { get; set; }

        DownloadResourceType ResourceType { get; set; }

        LoaderStatus LoaderStatus { get; }

        bool SendViaNeuronID { get; set; }

        event EventHandler<LoaderStatus> StatusChanged;

        void startLoad();

        void abortLoad();

        void Dispose();
    }
}
