namespace tgus2docx.Properties
{
    /// <summary>
    /// Properties/Resources.resx を読むリソースクラス
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("tgus2docx.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap t_gauss_logo77x40
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("t_gauss_logo77x40"); }
        }
    }
}
