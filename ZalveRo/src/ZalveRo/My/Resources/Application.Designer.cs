namespace ZalveRo.My.Resources
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// 应用程序的字符串资源（Application.resx）。
    /// </summary>
    internal class Application
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("ZalveRo.My.Resources.Application", typeof(Application).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        internal static string ProductName
        {
            get { return ResourceManager.GetString("ProductName", Culture); }
        }

        /// <summary>
        /// 隐藏的资源，不在此资源文件中。
        /// </summary>
        internal static string I
        {
            get { return ResourceManager.GetString("I", Culture); }
        }
    }
}
