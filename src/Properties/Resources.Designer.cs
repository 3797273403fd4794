#pragma warning disable 1591

namespace RcAddInTriangleCS.Properties {
    
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RcAddInTriangleCS.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ApexAngleParameterDescription {
            get {
                return ResourceManager.GetString("ApexAngleParameterDescription", resourceCulture);
            }
        }
        
        internal static string ApexAngleParameterName {
            get {
                return ResourceManager.GetString("ApexAngleParameterName", resourceCulture);
            }
        }
        
        internal static string BaseAngleParameter1Description {
            get {
                return ResourceManager.GetString("BaseAngleParameter1Description", resourceCulture);
            }
        }
        
        internal static string BaseAngleParameter1Name {
            get {
                return ResourceManager.GetString("BaseAngleParameter1Name", resourceCulture);
            }
        }
        
        internal static string BaseAngleParameter2Description {
            get {
                return ResourceManager.GetString("BaseAngleParameter2Description", resourceCulture);
            }
        }
        
        internal static string BaseAngleParameter2Name {
            get {
                return ResourceManager.GetString("BaseAngleParameter2Name", resourceCulture);
            }
        }
        
        internal static string BaseAngleParameterDescription {
            get {
                return ResourceManager.GetString("BaseAngleParameterDescription", resourceCulture);
            }
        }
        
        internal static string BaseAngleParameterName {
            get {
                return ResourceManager.GetString("BaseAngleParameterName", resourceCulture);
            }
        }
        
        internal static string CommandName1 {
            get {
                return ResourceManager.GetString("CommandName1", resourceCulture);
            }
        }
        
        internal static string CommandName2 {
            get {
                return ResourceManager.GetString("CommandName2", resourceCulture);
            }
        }
        
        internal static string DirectionPointParameterDescription {
            get {
                return ResourceManager.GetString("DirectionPointParameterDescription", resourceCulture);
            }
        }
        
        internal static string DirectionPointParameterName {
            get {
                return ResourceManager.GetString("DirectionPointParameterName", resourceCulture);
            }
        }
        
        internal static string Length1ParameterName {
            get {
                return ResourceManager.GetString("Length1ParameterName", resourceCulture);
            }
        }
        
        internal static string Length2ParameterName {
            get {
                return ResourceManager.GetString("Length2ParameterName", resourceCulture);
            }
        }
        
        internal static string Length2SidesParameterDescription {
            get {
                return ResourceManager.GetString("Length2SidesParameterDescription", resourceCulture);
            }
        }
        
        internal static string Length2SidesParameterName {
            get {
                return ResourceManager.GetString("Length2SidesParameterName", resourceCulture);
            }
        }
        
        internal static string LengthParameterDescription {
            get {
                return ResourceManager.GetString("LengthParameterDescription", resourceCulture);
            }
        }
        
        internal static string MenuName {
            get {
                return ResourceManager.GetString("MenuName", resourceCulture);
            }
        }
        
        internal static string ProcessingTime {
            get {
                return ResourceManager.GetString("ProcessingTime", resourceCulture);
            }
        }
        
        internal static string ShapeParameterDescription {
            get {
                return ResourceManager.GetString("ShapeParameterDescription", resourceCulture);
            }
        }
        
        internal static string ShapeParameterName {
            get {
                return ResourceManager.GetString("ShapeParameterName", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
