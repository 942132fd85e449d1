namespace WelreLio.Properties {
    /// <summary>
    ///   The program's user settings; Save() keeps them for the next start.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("640, 480")]
        public global::System.Drawing.Size VideoSize {
            get {
                return ((global::System.Drawing.Size)(this["VideoSize"]));
            }
            set {
                this["VideoSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public int VideoFramesPerSecond {
            get {
                return ((int)(this["VideoFramesPerSecond"]));
            }
            set {
                this["VideoFramesPerSecond"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShutterSound {
            get {
                return ((bool)(this["ShutterSound"]));
            }
            set {
                this["ShutterSound"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Jpeg")]
        public global::System.Drawing.Imaging.ImageFormat PictureSaveFormat {
            get {
                return ((global::System.Drawing.Imaging.ImageFormat)(this["PictureSaveFormat"]));
            }
            set {
                this["PictureSaveFormat"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ImageFlipHorizontal {
            get {
                return ((bool)(this["ImageFlipHorizontal"]));
            }
            set {
                this["ImageFlipHorizontal"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ImageFlipVertical {
            get {
                return ((bool)(this["ImageFlipVertical"]));
            }
            set {
                this["ImageFlipVertical"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SavePathPictures {
            get {
                return ((string)(this["SavePathPictures"]));
            }
            set {
                this["SavePathPictures"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SavePathVideos {
            get {
                return ((string)(this["SavePathVideos"]));
            }
            set {
                this["SavePathVideos"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ConfirmVideoRecordStart {
            get {
                return ((bool)(this["ConfirmVideoRecordStart"]));
            }
            set {
                this["ConfirmVideoRecordStart"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public decimal MaxRecordingSeconds {
            get {
                return ((decimal)(this["MaxRecordingSeconds"]));
            }
            set {
                this["MaxRecordingSeconds"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CompressorVideo {
            get {
                return ((string)(this["CompressorVideo"]));
            }
            set {
                this["CompressorVideo"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CompressorAudio {
            get {
                return ((string)(this["CompressorAudio"]));
            }
            set {
                this["CompressorAudio"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string VideoDeviceName {
            get {
                return ((string)(this["VideoDeviceName"]));
            }
            set {
                this["VideoDeviceName"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AudioDeviceName {
            get {
                return ((string)(this["AudioDeviceName"]));
            }
            set {
                this["AudioDeviceName"] = value;
            }
        }
    }
}
