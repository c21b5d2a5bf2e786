/*
 * Produces a constant manifest fragment for Kakao in-game features: a web-view activity that
 * follows the sensor orientation, a plus-friend activity fixed to portrait, and the Kakao app key
 * meta-data. TransformText takes no inputs and returns the GenerationEnvironment text.
 */
namespace Valrinor.SDK.Editor
{
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class ManifestKakao2 : ManifestKakao2Base
    {
#line hidden

	    public virtual string TransformText()
        {
            // Both activities list orientation, screenSize and keyboardHidden as handled changes,
            // so rotation does not restart them. The app key comes from the kakao_app_key string
            // resource.
            this.Write("\r\n<activity\r\n\tandroid:name=\"com.kakao.reach.ingame.ui.IngameWebViewActivity\"\r\n\t" +
                    "android:configChanges=\"orientation|screenSize|keyboardHidden\"\r\n\tandroid:screenOr" +
                    "ientation=\"sensor\" />\r\n<activity\r\n\tandroid:name=\"com.kakao.reach.ingame.ui.PlusF" +
                    "riendActivity\"\r\n\tandroid:configChanges=\"orientation|screenSize|keyboardHidden\"\r\n" +
                    "\tandroid:screenOrientation=\"portrait\" />\r\n<meta-data\r\n\tandroid:name=\"com.kakao.s" +
                    "dk.AppKey\"\r\n\tandroid:value=\"@string/kakao_app_key\" >\r\n</meta-data>");
            return this.GenerationEnvironment.ToString();
        }
    }

#line default
#line hidden
}
