namespace Valrinor.SDK.Editor
{
    using System.Collections.Generic;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class ValrinorValues : ValrinorValuesBase
    {
        public ValrinorValues()
        {
        }

        public List<string> permissions { get; set; }

        public virtual string TransformText()
        {
            this.Write("\r\n<resources>\r\n<string-array name=\"valrinor_sdk_android_permissions\">\r\n<!-- ValrinorUserDefinedPermissions -->\r\n");
            foreach(string permission in permissions ) {
                this.Write("<item>android.permission.");
                this.Write(this.ToStringHelper.ToStringWithCulture(permission));
                this.Write("</item>\r\n");
            }
            this.Write("<!-- /ValrinorUserDefinedPermissions -->\r\n</string-array>\r\n</resources>");
            return this.GenerationEnvironment.ToString();
        }
    }
}
