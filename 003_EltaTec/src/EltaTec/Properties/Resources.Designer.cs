namespace EltaTec.Properties {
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
                    resourceMan = new global::System.Resources.ResourceManager("EltaTec.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static System.Drawing.Bitmap bt_close_app {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("bt_close_app", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap bt_max {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("bt_max", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap bt_min {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("bt_min", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap ic_app_pc_icon {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ic_app_pc_icon", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap ic_status_online {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ic_status_online", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap ic_status_offline {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ic_status_offline", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap syteria_waiting_bar {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("syteria_waiting_bar", resourceCulture)));
            }
        }
    }
}
