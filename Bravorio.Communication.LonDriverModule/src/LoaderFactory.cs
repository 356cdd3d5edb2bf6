/*
 * Chooses the loader class from the descriptor's object type and gives each new loader the next
 * download ident.
 */
namespace Bravorio.Communication.LonDriverModule
{
    using System.Collections.Generic;

    using Bravorio.Communication.Common;


    public class LoaderFactory
    {
        /// <summary>
        /// Shared by all loaders and increased after each creation, so successive loaders get 1, 2,
        /// 3 and so on, wrapping from 65535 to 0.
        /// </summary>
        public static ushort DownloadIdent = 1;

        public static BaseLonLoader CreateLoader(Dictionary<LonInterface, List<LonDevice>> downloadTargets, LoaderDescriptor descriptor)
        {
            BaseLonLoader loader = null;

            switch ((DownloadObjectType)descriptor.ObjectType)
            {
                case DownloadObjectType.BROADCAST:
                    loader = new BroadcastLoader(downloadTargets, descriptor, DownloadIdent);
                    break;
                case DownloadObjectType.NEURONROM:
                    loader = new LonRomLoader(downloadTargets, descriptor, DownloadIdent);
                    break;
                // Any object type other than the two above gets a NewLoader.
                default:
                    loader = new NewLoader(downloadTargets, descriptor, DownloadIdent);
                    break;
            }
            DownloadIdent++;

            return loader;
        }
    }
}
