namespace FenleTia.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("FenleTia.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap ic_video {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ic_video", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap ic_audio {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ic_audio", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap ic_bookdescription {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ic_bookdescription", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap ic_bin {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ic_bin", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap ic_bookshelf {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ic_bookshelf", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap ic_return_book {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ic_return_book", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap ic_flipbook {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ic_flipbook", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap ic_bookdetail {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ic_bookdetail", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap ic_stopp {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ic_stopp", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap ic_bookmark {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ic_bookmark", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap ic_fullscreen {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ic_fullscreen", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap ic_play {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ic_play", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap ic_download {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ic_download", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap ic_refresh {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ic_refresh", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap blank_thumbnails {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("blank_thumbnails", resourceCulture)));
            }
        }
    }
}
