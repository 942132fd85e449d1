namespace WelreLio {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class StringsApp {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("WelreLio.StringsApp", typeof(StringsApp).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string Format_ResolutionEntry2 {
            get {
                return ResourceManager.GetString("Format_ResolutionEntry2");
            }
        }
        
        internal static string Format_ImageJPEG {
            get {
                return ResourceManager.GetString("Format_ImageJPEG");
            }
        }
        
        internal static string Format_ImagePNG {
            get {
                return ResourceManager.GetString("Format_ImagePNG");
            }
        }
        
        internal static string Format_ImageBMP {
            get {
                return ResourceManager.GetString("Format_ImageBMP");
            }
        }
        
        internal static string FolderBrowse_Pictures {
            get {
                return ResourceManager.GetString("FolderBrowse_Pictures");
            }
        }
        
        internal static string FolderBrowse_Videos {
            get {
                return ResourceManager.GetString("FolderBrowse_Videos");
            }
        }
        
        internal static string Dialog_VideoCompressorNone {
            get {
                return ResourceManager.GetString("Dialog_VideoCompressorNone");
            }
        }
        
        internal static string Dialog_AudioCompressorNone {
            get {
                return ResourceManager.GetString("Dialog_AudioCompressorNone");
            }
        }
        
        internal static string Video_StartCapture {
            get {
                return ResourceManager.GetString("Video_StartCapture");
            }
        }
    }
}
