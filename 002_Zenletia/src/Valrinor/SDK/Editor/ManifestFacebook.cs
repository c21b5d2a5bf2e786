namespace Valrinor.SDK.Editor {
using System;

[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class ManifestFacebook : ManifestFacebookBase {
        public ManifestFacebook() {
        }
        public virtual string TransformText() {
            this.Write("\r\n<!--\r\n<activity\r\n\tandroid:name=\"com.facebook.FacebookActivity\"\r\n\tandroid:configChanges=\"keyboard|keyboardHidden|screenLayout|screenSize|orientation\"\r\n\tandroid:label=\"@string/app_name\"\r\n\tandroid:theme=\"@android:style/Theme.Translucent.NoTitleBar\" />\r\n<meta-data\r\n\tandroid:name=\"com.facebook.sdk.ApplicationId\"\r\n\tandroid:value=\"@string/facebook_app_id\" />\r\n-->");
            return this.GenerationEnvironment.ToString();
        }
    }
}
