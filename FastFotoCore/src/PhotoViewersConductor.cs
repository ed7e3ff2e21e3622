/*
 * A static facade that forwards each photo viewer call to a single platform implementation
 * registered through Init. Init must run before any other static member, since every one
 * dereferences _instance. Init also subscribes to ScanJob.scanJobDoneEvent, so a finished scan
 * that reports at least one photo path launches a viewer through the parameterless overload.
 */
using FastFotoCore.ScanJob;

namespace FastFotoCore {
    public abstract class PhotoViewersConductor {
        private static PhotoViewersConductor _instance;

        protected abstract bool DoIsViewerInstalled ( string viewerName );

        protected abstract void DoLaunchPhotoViewer ( );

        protected abstract void DoLaunchPhotoViewer ( string photoViewerName );

        protected abstract void DoSetCurrentViewer ( string viewerName );

        protected abstract string DoGetCurrentViewerName ( );

        protected abstract string DoGetDefaultViewerName ( );

        protected PhotoViewersConductor ( ) {}


        /// <summary>
        /// Each call adds another handler, so calling Init twice launches the viewer twice per
        /// finished scan, while _instance keeps only the latest implementation.
        /// </summary>
        public static void Init ( PhotoViewersConductor implementation ) {
            _instance = implementation;

            ScanJob.ScanJob.scanJobDoneEvent += photoPaths => {
                if ( photoPaths.Count > 0 )
                    LaunchPhotoViewer ( );
            };
        }


        public static bool IsViewerInstalled ( string viewerName ) {
            return _instance.DoIsViewerInstalled( viewerName );
        }

        public static void LaunchPhotoViewer ( ) {
            _instance.DoLaunchPhotoViewer( );
        }

        public static void LaunchPhotoViewer ( string photoViewerName ) {
            _instance.DoLaunchPhotoViewer( photoViewerName );
        }

        public static void SetCurrentViewer ( string viewerName ) {
            _instance.DoSetCurrentViewer( viewerName );
        }

        public static string GetCurrentViewerName ( ) {
            return _instance.DoGetCurrentViewerName( );
        }

        public static string GetDefaultViewerName ( ) {
            return _instance.DoGetDefaultViewerName( );
        }
    }
}
