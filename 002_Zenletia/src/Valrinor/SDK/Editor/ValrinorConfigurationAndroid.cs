namespace Valrinor.SDK.Editor
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class ValrinorConfigurationAndroid: ValrinorConfigurationAndroidBase
    {
        public ValrinorConfigurationAndroid()
        {
            config = new ValrinorConfigurationBase();
        }

        public ValrinorConfigurationBase config { get; set; }

        public virtual string TransformText()
        {
            this.Write("\r\n<configuartion-list>\r\n    <configuration key=\"appId\" value=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.config.appId));
            this.Write("\" />\r\n    <configuration key=\"appSecret\" value=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.config.appSecret));
            this.Write("\" />\r\n    <configuration key=\"appVersion\" value=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(config.appVersion));
            this.Write("\" />\r\n    <configuration key=\"market\" value=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(config.market));
            this.Write("\" />\r\n    <configuration key=\"debugLevel\" value=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(config.debugLevel));
            this.Write("\" />\r\n\t<configuration key=\"serverType\" value=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(config.serverType));
            this.Write("\" />\r\n\t<configuration key=\"useTermsUI\" value=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(config.useTermsUI));
            this.Write("\" />\r\n\t<configuration key=\"useGameFramework\" value=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(config.useGameFramework));
            this.Write("\" />\r\n\t<configuration key=\"httpTimeOutSec\" value=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(config.httpTimeOutSec));
            this.Write("\" />\r\n</configuartion-list>");
            return this.GenerationEnvironment.ToString();
        }
    }
}
