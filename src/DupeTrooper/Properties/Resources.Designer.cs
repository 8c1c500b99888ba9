namespace DupeTrooper.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DupeTrooper.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string OpenSessionTitle {
            get {
                return ResourceManager.GetString("OpenSessionTitle");
            }
        }
        
        internal static string SessionFileFilter {
            get {
                return ResourceManager.GetString("SessionFileFilter");
            }
        }
        
        internal static string SessionExtension {
            get {
                return ResourceManager.GetString("SessionExtension");
            }
        }
        
        internal static string FolderOpenCommand {
            get {
                return ResourceManager.GetString("FolderOpenCommand");
            }
        }
        
        internal static string Window1 {
            get {
                return ResourceManager.GetString("Window1");
            }
        }
        
        internal static string LicenseNfo {
            get {
                return ResourceManager.GetString("LicenseNfo");
            }
        }
        
        internal static string NoLicenseNfo {
            get {
                return ResourceManager.GetString("NoLicenseNfo");
            }
        }
    }
}
