namespace WelreLio.Properties {
    /// <summary>
    ///   Mono's Binding updates a control from its data source only on an event named after the
    ///   property plus "Changed", not on PropertyChanged. These events let the dialogs' path labels
    ///   follow the folder settings they are bound to.
    /// </summary>
    internal sealed partial class Settings {
        
        public event global::System.EventHandler SavePathPicturesChanged;
        
        public event global::System.EventHandler SavePathVideosChanged;
        
        protected override void OnPropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e) {
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == "SavePathPictures" && SavePathPicturesChanged != null) SavePathPicturesChanged(this, global::System.EventArgs.Empty);
            if (e.PropertyName == "SavePathVideos" && SavePathVideosChanged != null) SavePathVideosChanged(this, global::System.EventArgs.Empty);
        }
    }
}
