namespace WelreLio.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("WelreLio.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Drawing.Bitmap FolderPhotos {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("FolderPhotos")));
            }
        }
        
        internal static global::System.Drawing.Bitmap FolderVideos {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("FolderVideos")));
            }
        }
        
        internal static global::System.Drawing.Bitmap Photograph {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Photograph")));
            }
        }
        
        internal static global::System.Drawing.Bitmap Record {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Record")));
            }
        }
        
        internal static global::System.Drawing.Bitmap Stop {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Stop")));
            }
        }
        
        internal static global::System.IO.UnmanagedMemoryStream ShutterClick {
            get {
                return ResourceManager.GetStream("ShutterClick");
            }
        }
    }
}
