/*
 * Produces the same Google sign-in activity and Play services version entries as the plain Google
 * fragment, then adds the Play Games application id meta-data. TransformText takes no inputs and
 * returns the GenerationEnvironment text after one constant write.
 */
namespace Valrinor.SDK.Editor
{
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class ManifestGoogleGames : ManifestGoogleGamesBase
    {
#line hidden

	    public virtual string TransformText()
        {
            // The games APP_ID points at the google_app_id string resource, so that string has to
            // exist for the manifest to resolve.
            this.Write("\r\n<activity\r\n\tandroid:name=\"com.google.android.gms.auth.api.signin.internal.SignInHu" +
                    "bActivity\"\r\n\tandroid:configChanges=\"keyboard|keyboardHidden|screenLayout|scree" +
                    "nSize|orientation\"\r\n\tandroid:theme=\"@android:style/Theme.Translucent.NoTitleBar" +
                    "\" />\r\n<meta-data\r\n\tandroid:name=\"com.google.android.gms.version\"\r\n\tandroid:value" +
                    "=\"@integer/google_play_services_version\" />\r\n\r\n<meta-data\r\n\tandroid:name=\"com.google" +
                    ".android.gms.games.APP_ID\"\r\n    android:value=\"@string/google_app_id\" />\r\n");
            return this.GenerationEnvironment.ToString();
        }
    }

#line default
#line hidden
}
