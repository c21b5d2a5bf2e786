/*
 * Produces an Android manifest fragment that declares the Google sign-in hub activity and the Play
 * services version meta-data. It has no inputs, so TransformText writes one constant string and
 * returns the GenerationEnvironment text.
 */
namespace Valrinor.SDK.Editor
{
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class ManifestGoogle : ManifestGoogleBase
    {
#line hidden

	    public virtual string TransformText()
        {
            // The version value is a resource reference, resolved from the app's integer resources
            // rather than written here.
            this.Write("\r\n<activity\r\n\tandroid:name=\"com.google.android.gms.auth.api.signin.internal.SignInHu" +
                    "bActivity\"\r\n\tandroid:configChanges=\"keyboard|keyboardHidden|screenLayout|scree" +
                    "nSize|orientation\"\r\n\tandroid:theme=\"@android:style/Theme.Translucent.NoTitleBar" +
                    "\" />\r\n<meta-data\r\n\tandroid:name=\"com.google.android.gms.version\"\r\n\tandroid:value" +
                    "=\"@integer/google_play_services_version\" />\r\n\r\n");
            return this.GenerationEnvironment.ToString();
        }
    }

#line default
#line hidden
}
