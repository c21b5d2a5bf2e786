namespace Valrinor.SDK.Editor
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class ManifestReachKakao : ManifestReachKakaoBase
    {
        public ManifestReachKakao()
        {
        }
        public virtual string TransformText()
        {
            this.Write("\r\n<!-- Reach Kakao Auth START -->\r\n<meta-data\r\n\tandroid:name=\"com.kakao.sdk.AppKey\"\r\n\tandroid:value=\"@string/kakao_app_key\" >\r\n</meta-data>\r\n<!-- IngameWebViewActivity 의 orientation 은 게임앱의 orientation 에 따르도록 수정가능합니다. -->\r\n\t <activity\r\n     android:name=\"com.kakao.reach.ingame.ui.IngameWebViewActivity\"\r\n     android:configChanges=\"orientation|screenSize|keyboardHidden\"\r\n     android:screenOrientation=\"sensor\" />\r\n <activity\r\n     android:name=\"com.kakao.reach.ingame.ui.PlusFriendActivity\"\r\n     android:configChanges=\"orientation|screenSize|keyboardHidden\"\r\n     android:screenOrientation=\"portrait\" />\r\n<!-- Reach Kakao Auth END -->");
            return this.GenerationEnvironment.ToString();
        }
    }
}
