/*
 * Option flags for fastJSON serialization, with their default values.
 */
namespace fastJSON
{
    public sealed class JSONParameters
    {
        public bool UseOptimizedDatasetSchema = true;

        public bool UseFastGuid = true;
        public bool SerializeNullValues = true;
        public bool UseUTCDateTime = true;
        public bool ShowReadOnlyProperties = false;
        public bool UsingGlobalTypes = true;

        public bool IgnoreCaseOnDeserialize = false;

        public bool EnableAnonymousTypes = false;
        public bool UseExtensions = true;
        public bool UseEscapedUnicode = true;

        public void FixValues()
        {
            // Global type names depend on extensions, so turning extensions off also forces
            // UsingGlobalTypes to false.
            if (this.UseExtensions == false)
            {
                this.UsingGlobalTypes = false;
            }
        }
    }
}
