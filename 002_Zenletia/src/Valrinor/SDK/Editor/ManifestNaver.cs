/*
 * Produces a constant manifest fragment that declares the Naver OAuth login activity with a
 * translucent no-title theme and its in-app browser activity labelled "OAuth2.0 In-app".
 * TransformText takes no inputs and returns the GenerationEnvironment text after a single write.
 */
namespace Valrinor.SDK.Editor
{
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class ManifestNaver : ManifestNaverBase
    {
#line hidden

	    public virtual string TransformText()
        {
            this.Write("\r\n<activity\r\n\tandroid:name=\"com.nhn.android.naverlogin.ui.OAuthLoginActivity\"\r\n\t" +
                    "android:theme=\"@android:style/Theme.Translucent.NoTitleBar\" />\r\n<activity\r\n\tandro" +
                    "id:name=\"com.nhn.android.naverlogin.ui.OAuthLoginInAppBrowserActivity\"\r\n\tandroid:l" +
                    "abel=\"OAuth2.0 In-app\" />\r\n\r\n<asdfasdf>asdfasdfasdfsd");
            return this.GenerationEnvironment.ToString();
        }
    }

#line default
#line hidden
}
