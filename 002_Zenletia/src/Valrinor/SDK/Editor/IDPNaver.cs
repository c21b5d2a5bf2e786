namespace Valrinor.SDK.Editor {
[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class IDPNaver : IDPNaverBase {
        public IDPNaver() {
        }
        public virtual string TransformText() {
            this.Write("\r\n<resources>\r\n  <string name=\'naver_oauth_client_id\'>\r\n    ");
            this.Write(this.ToStringHelper.ToStringWithCulture(appKey));
            this.Write("\r\n  </string>\r\n  <string name=\'naver_oauth_client_secret\'>\r\n    ");
            this.Write(this.ToStringHelper.ToStringWithCulture(appSecret));
            this.Write("\r\n  </string>\r\n  <string name=\'naver_oauth_client_name\'>\r\n    ");
            this.Write(this.ToStringHelper.ToStringWithCulture(appTitle));
            this.Write("\r\n  </string>\r\n  <string name=\'naver_oauth_callback_intent\'>\r\n    ");
            this.Write(this.ToStringHelper.ToStringWithCulture(urlScheme));
            this.Write("\r\n  </string>\r\n</resources>\r\n");
            return this.GenerationEnvironment.ToString();
        }
        public string appKey { get; set; }
        public string appSecret { get; set; }
        public string appTitle { get; set; }
        public string urlScheme { get; set; }
    }
}
