namespace Valrinor.SDK.Editor {
[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class ManifestForKakao : ManifestForKakaoBase {
        public ManifestForKakao() {
        }
        public virtual string TransformText() {
            this.Write("\r\n<!-- For Kakao Auth START -->\r\n<intent-filter>\r\n<data android:scheme=\"#{clientId}\" />\r\n<action android:name=\"android.intent.action.VIEW\" />\r\n<category android:name=\"android.intent.category.BROWSABLE\" />\r\n<category android:name=\"android.intent.category.DEFAULT\" />\r\n</intent-filter>\r\n<!-- For Kakao Auth END -->");
            return this.GenerationEnvironment.ToString();
        }
        public string clientId { get; set; }
    }
}
