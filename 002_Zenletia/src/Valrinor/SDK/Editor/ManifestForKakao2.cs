namespace Valrinor.SDK.Editor {
[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class ManifestForKakao2 : ManifestForKakao2Base {
        public ManifestForKakao2() {
        }
        public virtual string TransformText() {
            this.Write("\r\n<!-- For Kakao2 Auth START -->\r\n<meta-data\r\n\tandroid:name=\"com.kakao.sdk.AppKey\"\r\n\tandroid:value=\"@string/kakao_app_key\" >\r\n</meta-data>\r\n\r\n<activity\r\n    android:name=\"com.kakao.auth.authorization.authcode.KakaoWebViewActivity\"\r\n    android:label=\"@string/com_kakao_login_button\"\r\n    android:launchMode=\"singleTop\"\r\n    android:windowSoftInputMode=\"adjustResize\" >\r\n    <intent-filter>\r\n        <action android:name=\"android.intent.action.MAIN\" />\r\n\r\n        <category android:name=\"android.intent.category.DEFAULT\" />\r\n    </intent-filter>\r\n</activity>\r\n<!-- For Kakao2 Auth END -->");
            return this.GenerationEnvironment.ToString();
        }
    }
}
