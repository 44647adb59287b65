#pragma warning disable 1591

namespace quareTo.Droid {
    
    
    /// <summary>
    ///  AUTO-GENERATED Resource class. DO NOT EDIT.
    /// </summary>
    public partial class Resource {

        public partial class Style {
            
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
    }
}
#pragma warning restore 1591
